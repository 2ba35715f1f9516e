/*
 * Lights a ring's segment groups as the player lands on them and reports when every group is lit.
 * CreateSegments must run before the rest: it splits the child SegmentInstance components into
 * equal runs of consecutive instances, and every other method works on those groups. Landing on
 * any instance lights its whole group and plays effects. A group marked HasBooster then starts a
 * coroutine that lights every remaining group; otherwise, unless suppressed, an incomplete ring
 * sends the player back to the start. TurnOnSegments pre-lights a random share of groups and
 * slides them in before releasing the player, and TurnOffSegments resets everything and stops
 * those coroutines.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using SolvaRia;
using Effects;
using Effects.Configs;
using Effects.Player.Utils;
using System.Ext.Collections.Pool;
using Effects.Player.Particle;
using Effects.Player;

using UnityEngine;

public class RingInstance : MonoBehaviour
{
    [SerializeField]
    private List<EffectConfig> m_winEffectSoundConfig;

    [SerializeField]
    private GameObject m_floor;

    [SerializeField]
    private List<Segment> m_segments = new List<Segment>();

    [SerializeField]
    private EffectConfig m_completeRingEffectConfig = new EffectConfig();

    [SerializeField]
    private EffectConfig m_completeRingWithBoosterEffectConfig = new EffectConfig();

    [SerializeField]
    private EffectConfig m_completeRingSoundEffectConfig = new EffectConfig();

    [SerializeField]
    private EffectConfig m_winEffectConfig = new EffectConfig();

    private SegmentInstance[] m_segmentInstances;

    private GameObject m_boosterInstance;


    /// <summary>
    /// Caches the child instances before Start uses them, and hides the floor until CreateSegments
    /// shows it.
    /// </summary>
    private void Awake()
    {
        m_segmentInstances = GetComponentsInChildren<SegmentInstance>();

        if (m_floor != null) {
            m_floor.GetComponent<MeshRenderer>().enabled = false;
        }
    }

    private void Start()
    {
        for (int i = 0; i < m_segmentInstances.Length; i++)
        {
            m_segmentInstances[i].IsTurnOn = false;
        }
    }

    public void CreateSegments(int amount)
    {
        // Integer division. For example, 24 instances and amount 5 give groups of 4, so 20
        // instances are grouped and the last 4 belong to no group.
        int segmentsPerPart = m_segmentInstances.Length / amount;
        // Replaces any groups set in the inspector, so calling it again rebuilds the ring from
        // scratch.
        m_segments.Clear();
        int segmentCount = 0;
        for (int i = 0; i < amount; i++)
        {
            m_segments.Add(new Segment());
            for (int j = 0; j < segmentsPerPart; j++)
            {
                m_segments[i].Segments.Add(m_segmentInstances[segmentCount]);
                segmentCount++;
            }
            m_segments[i].Turn(false);
        }

        m_floor.GetComponent<MeshRenderer>().enabled = true;
    }

    /// <summary>
    /// Finds the owning group by a linear scan. Passing turnOffPlayer true lights the group and
    /// plays its effects but skips the completion check and the reset to start.
    /// </summary>
    public void TurnOnSegment(SegmentInstance segmentInstance, bool turnOffPlayer = false)
    {
        for (int i = 0; i < m_segments.Count; i++)
        {
            if (m_segments[i].Segments.Contains(segmentInstance))
            {
                m_segments[i].Turn(true);
                foreach (SegmentInstance segment in m_segments[i].Segments) {
                    if (segment.gameObject.activeSelf) {
                        EffectApplier.PlaySegmentEffect(segment.PartEffectConfig, segment.gameObject);
                    }
                }

                // Hands off to the coroutine and returns, so this landing never resets the player
                // or removes the booster.
                if (m_segments[i].HasBooster)
                {
                    StartCoroutine(TurnOnAllSegments(true));
                    return;
                }
                if (turnOffPlayer == false)
                {
                    // An incomplete ring sends the player back and removes the booster with effect
                    // index 0 (not hit). A complete ring does nothing more here.
                    if (CheckForComplete() == false) {
                        GameManager.Instance.SetPlayerToStartPosition(0f);
                        DestroyBooster(false);
                    }
                }
            }
        }
    }

    private IEnumerator TurnOnAllSegments(bool booster) {
        // Waits one frame, so the remaining groups are lit only after the current TurnOnSegment
        // call has returned.
        yield return null;
        for (int i = 0; i < m_segments.Count; i++) {
            
            if (!m_segments[i].IsTurnOn) {
                // Already lit groups are skipped. Each unlit group goes through GameManager with
                // its first instance as the target, with true as the second argument and the
                // booster flag passed on.
                GameManager.Instance.TurnOnSegment(m_segments[i].Segments[0], true, booster);
            }            
        }
    }

    public void TurnOnSegments(float percent)
    {
        int ringSize = m_segments.Count;
        // Truncates toward zero. For example, 8 groups at 30 percent gives 2.4, so 2 groups are
        // lit; below 12.5 percent no group is lit.
        int turnOnSegmentsCount = (int)(ringSize * (percent / 100f));
        if (turnOnSegmentsCount != 0)
        {
            List<int> turnOnSegmentsIndex = new List<int>();
            for (int i = 0; i < turnOnSegmentsCount; i++)
            {
                // Draws again whenever an index repeats, so the list holds distinct group indices.
                int val = UnityEngine.Random.Range(0, ringSize);
                if (turnOnSegmentsIndex.Contains(val))
                {
                    i--;
                    continue;
                }
                turnOnSegmentsIndex.Add(val);
            }
            StartCoroutine(Docking(turnOnSegmentsIndex));
        }
        else
        {
            // Nothing to animate, so the player is released at once.
            GameManager.Instance.SetPlayerToStartPosition(0f);
        }
    }

    private IEnumerator Docking(List<int> list)
    {
        // z shrinks by deltaTime times Speed each frame. At Speed 10 and 60 fps that is about
        // 0.167 per frame, roughly 30 frames.
        float z = 5f;
        for (int i = 0; i < list.Count; i++)
        {
            m_segments[list[i]].Turn(true);
            m_segments[list[i]].MoveBack(z);
        }
        while (z > 0)
        {
            for (int i = 0; i < list.Count; i++)
            {
                m_segments[list[i]].MoveForward(z);
            }
            z -= (Time.deltaTime * GameManager.Instance.Speed);
            yield return null;
        }
        for (int i = 0; i < list.Count; i++)
        {
            // The last step usually leaves z below zero, so positions are snapped to exactly zero
            // after the loop.
            m_segments[list[i]].SetPosition(Vector3.zero);
        }

        yield return new WaitForEndOfFrame();
        GameManager.Instance.SetPlayerToStartPosition(0f);
    }

    public void CreateBooster(GameObject boosterPrefab)
    {
        // The booster only goes on an unlit group; a fully lit ring gets none and
        // m_boosterInstance is left unchanged.
        List<Segment> boosterSegments = m_segments.Where(s => s.IsTurnOn == false).ToList();
        if (boosterSegments.Count == 0) return;
        Segment segment = boosterSegments[UnityEngine.Random.Range(0, boosterSegments.Count)];
        // Takes the middle instance, for example index 2 of 4.
        Transform segmentInstance = segment.Segments[segment.Segments.Count / 2].transform;
        Vector3 spawnPosition = segmentInstance.GetComponent<MeshRenderer>().bounds.center;
        // Parented to the instance so it follows that segment's transform.
        m_boosterInstance = Instantiate(boosterPrefab, spawnPosition, Quaternion.identity, segmentInstance);
        m_boosterInstance.transform.localRotation = boosterPrefab.transform.localRotation;
        // The x part of this offset is overwritten on the next line, so only the y shift in local
        // space remains.
        m_boosterInstance.transform.localPosition += new Vector3(0.075f, -0.05f, 0);
        m_boosterInstance.transform.localPosition = new Vector3(0f, m_boosterInstance.transform.localPosition.y, m_boosterInstance.transform.localPosition.z);

        // This flag is what makes TurnOnSegment light the whole ring when this group is hit.
        segment.HasBooster = true;
    }

    /// <summary>
    /// Does nothing when no booster exists. isHitInBooster selects effect index 1, otherwise index
    /// 0, and every group's flag is cleared before the object is destroyed.
    /// </summary>
    public void DestroyBooster(bool isHitInBooster)
    {
        if (m_boosterInstance != null)
        {
            foreach (Segment segment in m_segments)
            {
                if (segment.HasBooster)
                {
                    segment.HasBooster = false;
                }
            }
            m_boosterInstance.GetComponent<Effects.Configs.EffectConfigComponent>().StopEffect();
            m_boosterInstance.GetComponent<EffectPlayerUtil>().PlayEffectInPos(isHitInBooster ? 1 : 0);
            Destroy(m_boosterInstance);
            m_boosterInstance = null;
        }
    }

    public void TurnOffSegments()
    {
        // Stops Docking and TurnOnAllSegments first, so they cannot light groups again after the
        // reset.
        StopAllCoroutines();
        for (int i = 0; i < m_segments.Count; i++)
        {
            m_segments[i].Turn(false);
            DestroyBooster(false);
        }
    }

    public bool CheckForComplete()
    {
        // With no groups this returns true.
        for (int i = 0; i < m_segments.Count; i++)
        {
            if (m_segments[i].IsTurnOn == false)
            {
                return false;
            }
        }

        return true;
    }

    public EffectConfig WinEffectConfig
    {
        get { return m_winEffectConfig; }
        set { m_winEffectConfig = value; }
    }

    public EffectConfig WinEffectSoundConfig
    {
        get {
            // An empty list gives null. Otherwise a random entry is returned, with its
            // ConfigParent set to this ring.
            if (m_winEffectSoundConfig.Count == 0)
                return null;
            EffectConfig item = m_winEffectSoundConfig[UnityEngine.Random.Range(0, m_winEffectSoundConfig.Count)];
            item.ConfigParent = transform;

            return item;
        }
    }

    public GameObject Floor {
        get { return m_floor; }
        set { m_floor = value; }
    }
    
    /// <summary>
    /// Plays either the booster or the plain completion particles, plus the sound. It then widens
    /// the particle shapes per ring, for example ringIndex 2 gives a scale of 2.
    /// </summary>
    public void PlayCompleteRingEffect(int ringIndex,GameManager.EffectsSize effectDoneRingSizes,float waveScaleSize,bool booster)
    {
        ParticlePlayerChilds generatedParticle = null;

        m_completeRingEffectConfig.ConfigParent = transform;
        m_completeRingWithBoosterEffectConfig.ConfigParent = transform;
        if (booster)
        {
            generatedParticle = m_completeRingWithBoosterEffectConfig.PlayEffect() as ParticlePlayerChilds;
        }
        else
        {
            generatedParticle = m_completeRingEffectConfig.PlayEffect() as ParticlePlayerChilds;
        }

        m_completeRingSoundEffectConfig.ConfigParent = transform;
        m_completeRingSoundEffectConfig.PlayEffectInPos();

        foreach (ParticleSystem element in generatedParticle.Particles)
        {
            // Particle modules are handles, so setting shape.scale applies directly to the system.
            ParticleSystem.ShapeModule shape = element.shape;

            float x = 1 + ringIndex * 0.5f;

            shape.scale = new Vector3(x, x, x);
        }

        // Only the third particle system gets the size override.
        ParticleSystem.MainModule main = generatedParticle.Particles[2].main;

        // MinMaxCurve is a struct, so it is copied, changed and assigned back for the change to
        // take effect.
        ParticleSystem.MinMaxCurve curve = main.startSizeX;
        curve.constant = effectDoneRingSizes.x;
        main.startSizeX = curve;

        curve = main.startSizeY;
        curve.constant = effectDoneRingSizes.y;
        main.startSizeY = curve;

        curve = main.startSizeZ;
        curve.constant = effectDoneRingSizes.z;
        main.startSizeZ = curve;
    }
}
