/*
 * Moves a piece forward until it reaches whatever a thin sphere cast hits, drawing a fading line
 * back to a start position set by other code. Go starts the cast and the move coroutine, and
 * OnTriggerEnter ends the move when the piece touches a SegmentInstance. An unlit segment is
 * turned on with a haptic and a random tap sound. An already lit segment plays a destroy effect
 * colored like the piece, then either shows the reward popup or ends the game, depending on
 * whether a reward ad is ready. m_isOff makes sure only the first segment touched after a move
 * starts is handled.
 */
using Effects.Configs;
using System.Collections;
using System.Collections.Generic;
using TapticPlugin;
using UnityEngine;

public class Player : MonoBehaviour {

    /// <summary>
    /// Distance per second passed to MoveTowards; other code sets it through Speed.
    /// </summary>
    [SerializeField] private float m_speed;
    public float Speed { set => m_speed = value; }
    [SerializeField] private Effects.Configs.EffectConfig m_destroyEffectConfig;
    [SerializeField] private Effects.Configs.EffectConfig m_destroyEffectSoundConfig;
    [SerializeField] private Effects.Configs.EffectConfig m_soundTapEffectConfig; // Contains tap sound
    /// <summary>
    /// Must hold at least one entry, because a successful hit indexes this list with a random index
    /// in 0..Count-1.
    /// </summary>
    [SerializeField] private List<Effects.Configs.EffectConfig> m_soundSetEffectConfigs; // Contains different tap sounds
    
    [SerializeField] LineRenderer m_line;

    /// <summary>
    /// Handle of the running Move coroutine, so a new cast can stop the previous move first.
    /// </summary>
    private Coroutine m_moveCoroutine;

    /// <summary>
    /// Set by the first handled segment hit and cleared each time Move starts, so later triggers
    /// during the same move are ignored.
    /// </summary>
    private bool m_isOff;

    private Vector3 m_startPos;

    public Vector3 StartPos { set => m_startPos = value; }

    /// <summary>
    /// Calling Go again while moving restarts the move toward the new hit point. A cast with radius
    /// 0.1 and no distance limit that hits nothing returns false and leaves the piece where it is.
    /// </summary>
    private bool CheckCollider() {
        if (m_moveCoroutine != null) {
            StopCoroutine(m_moveCoroutine);
            m_moveCoroutine = null;
        }
        RaycastHit hit;
        bool isCollided = Physics.SphereCast(transform.position, 0.1f, transform.forward, out hit);
        if (!isCollided) {
            return false;
        }
        m_moveCoroutine = StartCoroutine(Move(hit.point));
        return true;
    }

    public bool Go() {
        return CheckCollider();
    }

    /// <summary>
    /// Each frame moves at most deltaTime * m_speed; for example, speed 12 at 60 fps steps 0.2.
    /// MoveTowards lands exactly on the point on its last step, which ends the loop.
    /// </summary>
    private IEnumerator Move(Vector3 point) {
        m_line.enabled = true;
        m_isOff = false;
        while (transform.position != point) {
            transform.position = Vector3.MoveTowards(transform.position, point, Time.deltaTime * m_speed);
            // Line point 0 follows the piece, raised 0.01 and pulled back 0.25 on z. Point 1 stays
            // at the start position, also raised 0.01.
            m_line.SetPosition(0, transform.position + new Vector3(0,0.01f, -.25f));
            m_line.SetPosition(1, m_startPos + new Vector3(0, 0.01f, 0));
            yield return null;
        }
    }
    

    /// <summary>
    /// The line is hidden on every trigger, including colliders that are not segments.
    /// </summary>
    private void OnTriggerEnter(Collider other) {
        m_line.enabled = false;
        SegmentInstance spot = other.GetComponent<SegmentInstance>();
        if (spot != null && !m_isOff) {
            m_isOff = true;
            gameObject.SetActive(false);
            if (m_moveCoroutine != null) {
                StopCoroutine(m_moveCoroutine);
            }
            // Hitting a segment that is already on is the losing case.
            if (spot.IsTurnOn) {
                PlayDestroyEffect();
                if (!AdsController.Instance.IsRewardReady()) {
                    GameManager.Instance.Lost();
                }
                else {
                    GameManager.Instance.ShowRewardPopup();
                }
                if (GameManager.Instance.VibroEnabled) TapticManager.Notification(NotificationFeedback.Error);
            }
            else {
                GameManager.Instance.TurnOnSegment(spot, false, false);
                if (GameManager.Instance.VibroEnabled) TapticManager.Impact(ImpactFeedback.Medium);
                // The integer Random.Range excludes its upper bound, so every index of the list
                // can be chosen.
                int tapInd = UnityEngine.Random.Range(0, m_soundSetEffectConfigs.Count);
                m_soundSetEffectConfigs[tapInd].PlayEffectInPos();
            }
        }
    }

    /// <summary>
    /// The line gets a white gradient whose alpha goes from 0.2 at point 0 (the piece) to 0 at
    /// point 1 (the start).
    /// </summary>
    private void OnEnable() {
        Gradient gradient = m_line.colorGradient;
        gradient.mode = GradientMode.Fixed;
        Color startColor = GetComponentInChildren<MeshRenderer>().sharedMaterial.color;
        Gradient newGradient = new Gradient();
        newGradient.SetKeys(new GradientColorKey[] { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) },
                     new GradientAlphaKey[] { new GradientAlphaKey(0.2f, 0f), new GradientAlphaKey(0.0f, 1f) });
        gradient = newGradient;
        m_line.colorGradient = gradient;
    }

    //EffectMethods
    private void PlayDestroyEffect() {
        //Get global SFX
        m_destroyEffectSoundConfig.PlayEffectInPos();
        //PlayGameObjectEffect and get local configs
        Material material = GetComponentInChildren<MeshRenderer>().sharedMaterial;
        // The result is used as ParticlePlayerChilds, and its first renderer takes the piece's
        // material.
        Effects.Player.Particle.ParticlePlayerChilds effect = m_destroyEffectConfig.PlayEffectInPos() as Effects.Player.Particle.ParticlePlayerChilds;
        effect.ParticleSystemRenderers[0].material = material;

        // Each particle keeps its own start alpha and takes the material's RGB; for example,
        // material (1,0,0) with alpha 0.5 gives (1,0,0,0.5).
        foreach (ParticleSystem particle in effect.Particles) {
            var main = particle.main;
            Color newColor = material.color;
            Color targetColor = new Vector4(newColor.r, newColor.g,
                newColor.b, main.startColor.color.a);
            main.startColor = targetColor;
        }
    }
}
