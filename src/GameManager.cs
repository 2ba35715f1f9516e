/*
 * Runs a level of a ring game. It builds the level from GameStatistics.Level and shows one ring at
 * a time around a central cylinder. The player, or an auto-player, shoots at the ring, and the
 * code reacts to each lit segment, each completed ring and each finished floor of four rings.
 * Shared state lives in m_currentRing (position in the level's ring list), m_ringNumber (which
 * pooled RingInstance shows it), m_currentFloor and m_activeTransforms, which the win and loss
 * effects walk. Start and SetStartRing must run before play. Lost, Restart and NextLevel reset
 * that state.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.UnityCode.Config_Scripts.Segment_Configs;
using Core.Utils;
using Effects;
using Effects.Configs;
using Effects.Player.Particle;
using Effects.Player.Utils;
using Facebook.Unity;
using GameAnalyticsSDK;
using TapticPlugin;
using UnityEngine;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Source for GetAutoLevel, which builds m_autoLevel from the current GameStatistics.Level.
    /// </summary>
    [SerializeField] private AutoLevelConfig m_autoLevelConfig;
    [SerializeField] private AutoRotator m_autoRotator;
    [SerializeField] private GameObject m_mainGameObject;
    [SerializeField] private GameObject m_playerObjectPrefab;
    [SerializeField] private Transform m_startPosition;
    [SerializeField] private UiController m_uiController;
    /// <summary>
    /// Pool of ring objects in banks of four: indexes 0-3 for most segment counts, 4-7 for Six and
    /// Twelve, 8-11 for Ten. m_ringNumber picks one slot, so the array needs all twelve entries.
    /// </summary>
    [SerializeField] private RingInstance[] m_rings;
    [SerializeField] private GameObject m_cilinder;
    [SerializeField] private GameObject m_whiteFloor;
    [SerializeField] private Color m_whiteFloorColor;
    [SerializeField] private ChangeColorBg m_textureColorChanger;

    [Header("WinEffect")]
    [SerializeField] private float m_timeDelayInterval;
    [SerializeField] private int m_countCubeMin;
    [SerializeField] private int m_countCubeMax;
    /// <summary>
    /// Effect played when a level is won, then faded by NextLevel.
    /// </summary>
    [SerializeField] private EffectConfigComponent m_winGlobalEffectComponent;
    /// <summary>
    /// Chooses which branch of PlayWinEffect runs.
    /// </summary>
    [SerializeField] private WinEffects m_winEffects;
    
    [Header("OtherEffects")]
    [SerializeField] private EffectConfig m_putDownSoundConfig;
    /// <summary>
    /// Jolt played on every lit segment (when m_joltRingsAnimPlay is set) and on a loss.
    /// </summary>
    [SerializeField] private Animation m_joltRingsAnim;
    [SerializeField] private Animation m_showCylAnim;
    /// <summary>
    /// Shared material whose _TintColor ShowDownRingFromAlpha fades, and which Start and
    /// SetObjectsToStartPosition reset to m_whiteFloorColor.
    /// </summary>
    [SerializeField] private Material m_ringDownMaterial;

    /// <summary>
    /// The level being played, replaced by GetAutoLevel. Every ring lookup indexes its Rings list
    /// with m_currentRing.
    /// </summary>
    [SerializeField] private Level m_autoLevel;
    [SerializeField] private bool m_saveData;
    [SerializeField] private float m_speedForDocking;

    [Header("Booster")]
    [SerializeField] private bool m_createBoostOnStartOfRing;
    [SerializeField] private GameObject m_boosterPrefab;

    [SerializeField] private PutDown m_putDown;
    [SerializeField] private ExcelReader m_excelReader;
    [SerializeField] private int m_currentLevel;
    [SerializeField] private GameObject m_gaPrefab;
    [SerializeField] private Material m_cilinderMaterial;
    [SerializeField] private Material[] m_ringsMaterials;
    [SerializeField] private bool m_isAutoPlayer;

    /// <summary>
    /// Slot 0 holds the cylinder, then the rings of the current floor in the order they appeared.
    /// PutDown makes sure a second slot exists. TurnOnSegment, PlayWinEffect and PlayLostEffect
    /// read this layout.
    /// </summary>
    public List<ActiveTransform> m_activeTransforms = new List<ActiveTransform>();

    /// <summary>
    /// Number of ColorConfig_N resources the level number is taken modulo, so it must not exceed
    /// the number of configs that exist.
    /// </summary>
    [SerializeField] private int m_colorConfigsCount = 20;

    private GameObject m_playerObject;
    /// <summary>
    /// True once SetPlayerPosition has placed the player. Shot clears it after a successful launch,
    /// which blocks a second shot until the player is placed again.
    /// </summary>
    private bool m_readyToShot;
    private Player m_player;
    /// <summary>
    /// Index into m_rings of the ring now shown: m_currentRing % 4, plus a bank offset chosen by
    /// segment count.
    /// </summary>
    private int m_ringNumber;
    private int m_currentFloor;
    /// <summary>
    /// Index into m_autoLevel.Rings. It equals Rings.Count once the last ring is done.
    /// </summary>
    private int m_currentRing;
    private Color m_currentColor;
    /// <summary>
    /// Palette position advanced by SetColorRings. Start and SetStartRing reset it to -1, so the
    /// first increment lands on 0.
    /// </summary>
    private int m_currentColorIndex;

    /// <summary>
    /// Per-position sizes for the ring-complete effect, indexed by CurrentRing % 4, so this and
    /// m_waveSizeList need at least four entries.
    /// </summary>
    [Header("EFFECTS")] [Header("DoneRingEffect")] [SerializeField]
    private List<EffectsSize> m_startSizes = new List<EffectsSize>();

    [SerializeField] private List<float> m_waveSizeList = new List<float>();
    [SerializeField] private bool m_joltRingsAnimPlay = true;
    /// <summary>
    /// Running delay shared by PlayWaveEffect and PlayUpEffect. PlayUpEffect starts from the value
    /// PlayWaveEffect left behind.
    /// </summary>
    private float m_allTimeDelay;
    private int m_floorCounter;
    /// <summary>
    /// Handle of MoveToStartPosition while it runs, so Shot can stop the player sliding in.
    /// </summary>
    private Coroutine m_moveCoroutine;
    /// <summary>
    /// Counts consecutive NextLevel calls. An interstitial is shown once this reaches two and an ad
    /// is ready.
    /// </summary>
    private int m_winsInRow;
    /// <summary>
    /// Counts consecutive Restart calls, used the same way for interstitials.
    /// </summary>
    private int m_lossesInRow;
    [SerializeField] private GameObject m_fonEffects;
    [SerializeField] private GameObject m_bgPlane;
    [SerializeField] private MeshRenderer[] m_outlines;
    [SerializeField] private Slider m_colorSlider;
    /// <summary>
    /// Chooses between the level-based palette and the slider palette in SetColorRings.
    /// </summary>
    private bool m_isRandomColor = false;
    private int m_sliderValue;
    /// <summary>
    /// Reused buffer holding the lower and upper background colors passed to m_textureColorChanger.
    /// </summary>
    Color[] m_currBackColors = new Color[2];


    [System.Serializable]
    public class EffectsSize
    {
        [SerializeField] public float x;
        [SerializeField] public float y;
        [SerializeField] public float z;
    }

    public bool MusicEnabled
    {
        get { return m_musicEnabled; }
        // Setting the value pushes it to EffectManager and stores 1 or 0 in PlayerPrefs, so
        // EffectManager must already exist when it is assigned.
        set
        {
            m_musicEnabled = value;
            EffectManager.Instance.SetEffectsState(EffectType.Music, m_musicEnabled);
            PlayerPrefs.SetInt("MusicEnabled", MusicEnabled ? 1 : 0);
        }
    }

    public bool SoundEnabled
    {
        get { return m_soundEnabled; }
        set
        {
            m_soundEnabled = value;
            EffectManager.Instance.SetEffectsState(EffectType.Audio, m_soundEnabled);
            PlayerPrefs.SetInt("SoundEnabled", SoundEnabled ? 1 : 0);
        }
    }

    public bool VibroEnabled
    {
        get { return m_vibroEnabled; }
        set
        {
            m_vibroEnabled = value;
            // Only persisted. The vibration calls read the flag directly before each TapticManager
            // call.
            PlayerPrefs.SetInt("VibroEnabled", VibroEnabled ? 1 : 0);
        }
    }

    public int CurrentRing
    {
        get { return m_currentRing; }
    }

    public int TotalRings
    {
        // Reads the current m_autoLevel, so the value changes after GetAutoLevel builds a new
        // level.
        get { return m_autoLevel.Rings.Count; }
    }

    public Color CurrentColor
    {
        get { return m_currentColor; }
    }

    public float Speed
    {
        get { return m_speedForDocking; }
    }

    public int ColorConfigCount
    {
        get { return m_colorConfigsCount; }
    }

    public int CurrentColorIndex
    {
        get { return m_currentColorIndex; }
    }

    public ExcelReader ExcelReader
    {
        get { return m_excelReader; }
    }

    public int CurrentFloor
    {
        get { return m_currentFloor; }
    }

    public bool IsGameStart { get; set; }

    private bool m_musicEnabled = true;
    private bool m_soundEnabled = true;
    private bool m_vibroEnabled = true;

    public EffectConfig PutDownSoundConfig
    {
        get { return m_putDownSoundConfig; }
        set { m_putDownSoundConfig = value; }
    }

    public Material CylinderMaterial
    {
        get { return m_cilinderMaterial; }
    }

    public Material[] RingsMaterials
    {
        get { return m_ringsMaterials; }
    }

    enum WinEffects
    {
        OldEffect,
        UpEffect,
        ParticleEffect
    }
    /// <summary>
    /// Singleton set by the first GameManager to wake. Other code reaches settings such as
    /// VibroEnabled through it.
    /// </summary>
    public static GameManager Instance { get; private set; }

    void Awake()
    {
        // The first instance becomes the singleton. A later one destroys its own GameObject.
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }

        // Must come before the settings below, because their setters call EffectManager.Instance.
        EffectManager.InitInstance();
        Application.targetFrameRate = 60;

        // Restores the saved settings through the property setters, which also apply them to
        // EffectManager and write them back. A missing key defaults to enabled.
        MusicEnabled = PlayerPrefs.GetInt("MusicEnabled", 1) == 1;
        SoundEnabled = PlayerPrefs.GetInt("SoundEnabled", 1) == 1;
        VibroEnabled = PlayerPrefs.GetInt("VibroEnabled", 1) == 1;
        IsGameStart = false;
        m_uiController.UpdateShowLogo(true);


        // Initializes the Facebook SDK and GameAnalytics. The GameAnalytics object is kept across
        // scene loads.
        FB.Init(null, null);
        var ga = Instantiate(m_gaPrefab);
        ga.name = "GameAnalytics";
        DontDestroyOnLoad(ga.gameObject);

        GameAnalytics.Initialize();
        GameAnalytics.SetFacebookId(FB.AppId);


        AppsFlyer.setAppsFlyerKey("YOUR_APPSFLYER_DEV_KEY");
        AppsFlyer.setAppID("YOUR_APP_ID");
        AppsFlyer.init("YOUR_APPSFLYER_DEV_KEY", "AppsFlyerTrackerCallbacks");
    }

    private void AppsFlyerTrackerCallbacks()
    {
        Debug.Log("AppsFlyerTrackerCallbacks");
    }

    private void OnDisable()
    {
        // Releases the EffectManager created in Awake.
        EffectManager.FreeInstance();
    }

    /// <summary>
    /// Runs as a coroutine: it sets up the player and the first ring state, waits 0.3 s on the
    /// preload screen, then builds the playable start ring and switches to the menu.
    /// </summary>
    IEnumerator Start()
    {
        // The player is created at the start point, facing the main object, and stays hidden until
        // SetPlayerPosition activates it.
        m_playerObject = Instantiate(m_playerObjectPrefab, m_startPosition.position,
            Quaternion.LookRotation(m_mainGameObject.transform.position - m_startPosition.position));

        m_player = m_playerObject.GetComponent<Player>();
        m_player.StartPos = m_startPosition.position;

        m_playerObject.gameObject.SetActive(false);

        m_readyToShot = false;
        m_currentRing = 0;
        m_ringNumber = 0;
        m_currentFloor = 0;
        m_floorCounter = 0;

        // The win streak multiplier restarts at 1 for a new session.
        GameStatistics.WinSession = 1;
        GetAutoLevel();
        // Same bank selection as TurnOnNextRing. For example, ring 0 with Ten segments gives 0 + 8
        // = slot 8.
        if (m_autoLevel.Rings[m_currentRing].SegmentsCount == SegmentsCount.Six ||
            m_autoLevel.Rings[m_currentRing].SegmentsCount == SegmentsCount.Twelve)
        {
            m_ringNumber += 4;
        }
        else if (m_autoLevel.Rings[m_currentRing].SegmentsCount == SegmentsCount.Ten)
        {
            m_ringNumber += 8;
        }

        m_uiController.ChangeState(UiState.Preload);
        // -1 so that SetColorRings(true) gives the cylinder palette color 0 and the ring color 1.
        m_currentColorIndex = -1;
        SetColorToMaterials();
        SetColorRings(true);
        SetColorBackgrounds(0, -1);
        m_autoRotator.StartRotation(GetAutoEffects(), GetAutoSpeed());
        m_ringDownMaterial.SetColor("_TintColor", m_whiteFloorColor);

        yield return new WaitForSeconds(0.3f);

        m_uiController.ChangeState(UiState.Menu);
        // Rebuilds the start ring and m_activeTransforms for real play.
        SetStartRing();
        m_whiteFloor.GetComponent<MeshRenderer>().enabled = false;
    }

    private void Update()
    {
        // A click or touch over UI blocks both manual and automatic shots for that frame.
        if (IsSomeInputUnderUi())
        {
            return;
        }

        // A manual shot needs a placed, visible player.
        if (Input.GetMouseButtonDown(0) && m_readyToShot && m_playerObject.activeInHierarchy)
        {
            Shot();
        }
        else if (m_readyToShot && m_playerObject.activeInHierarchy && m_isAutoPlayer && m_uiController.State == UiState.Game)
        {
            // The player's speed is forced every frame while auto-play is on.
            m_player.Speed = 100;

            RaycastHit hit;

            // Casts a 0.1-radius sphere along the player's facing. Near the hit point (0.25
            // radius), it shoots only if no lit SegmentInstance is found, so it never fires into
            // an already-lit segment.
            if (Physics.SphereCast(m_playerObject.transform.position, 0.1f, m_playerObject.transform.forward,
                out hit))
            {
                var colliders = Physics.OverlapSphere(hit.point, 0.25f);
                bool isNextSegmentActive = false;

                foreach (var c in colliders)
                {
                    if (c.transform.GetComponent<SegmentInstance>() && c.transform.GetComponent<SegmentInstance>().IsTurnOn)
                    {
                        isNextSegmentActive = true;
                    }
                }

                if (!isNextSegmentActive)
                {
                    Shot();
                }   
            }
        }
    }

    /// <summary>
    /// Hides the game-start flag while the reward offer is shown. PlayWithSave resumes play or ends
    /// the run with Lost.
    /// </summary>
    public void ShowRewardPopup()
    {
        m_uiController.ShowRewardMenu();
        IsGameStart = false;
    }

    public void PlayWithSave(bool isSaveProgress)
    {
        // Continuing after a save clears both ad counters and brings the player back immediately.
        if (isSaveProgress)
        {
            m_lossesInRow = 0;
            m_winsInRow = 0;
            m_uiController.ReturnToGame();
            IsGameStart = true;
            SetPlayerToStartPosition(0f);

        }
        else
        {
            Lost();
        }
    }

    /// <summary>
    /// Declining the reward counts as a loss and then a restart, which also advances m_lossesInRow.
    /// </summary>
    public void SkipRewardVideo()
    {
        Lost();
        Restart();
    }

    /// <summary>
    /// Returns true when a new click, or any active touch, is over a UI element of the current
    /// EventSystem.
    /// </summary>
    private bool IsSomeInputUnderUi()
    {
        if (Input.GetMouseButtonDown(0))
        {
            if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
            {
                return true;
            }
        }

        for (int touchIndex = 0; touchIndex < Input.touchCount; touchIndex++)
        {
            if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(Input.GetTouch(touchIndex).fingerId))
            {
                return true;
            }
        }

        return false;
    }

    private void AddPoints()
    {
        // Each lit segment is worth the current win streak. After two straight wins WinSession is
        // 3, so each segment adds 3.
        GameStatistics.Score += GameStatistics.WinSession;
    }

    /// <summary>
    /// Called for each segment the player lights. It lights the segment on the shown ring. If that
    /// completes the ring, it plays the completion effect, fades the ground ring and moves on with
    /// TurnOnNextRing. It always awards points.
    /// </summary>
    public void TurnOnSegment(SegmentInstance segmentInstance, bool booster, bool turnOffPlayer = false)
    {
        m_rings[m_ringNumber].TurnOnSegment(segmentInstance, turnOffPlayer);

        if (m_joltRingsAnimPlay)
        {
            m_joltRingsAnim.Stop();
            m_joltRingsAnim.Play(m_joltRingsAnim.clip.name);
        }

        if (m_rings[m_ringNumber].CheckForComplete())
        {
            var effectSize = CurrentRing % 4;
            // Slot 0 is the cylinder, so ring k of a floor sits at index k + 1. CurrentRing still
            // names the just-completed ring here, because TurnOnNextRing has not run yet.
            var completedRing = m_activeTransforms[0].transforms[CurrentRing % 4 + 1].GetComponent<RingInstance>();
            completedRing.PlayCompleteRingEffect(effectSize, m_startSizes[effectSize], m_waveSizeList[effectSize], booster);
            completedRing.DestroyBooster(booster);


            // Only on the first floor does the ground ring fade to m_whiteFloorColor. Higher
            // floors fade it to transparent.
            var whiteFloorCurrentColor = CurrentFloor > 0 ? new Color(1, 1, 1, 0) : m_whiteFloorColor;
            StartCoroutine(ShowDownRingFromAlpha(0.5f, 0f, new Color(1f, 1f, 1f, 0f), whiteFloorCurrentColor));

            TurnOnNextRing();

            // Runs after TurnOnNextRing, so m_currentRing and m_ringNumber already refer to the
            // next ring. The booster goes on that ring's pooled slot.
            if (!m_createBoostOnStartOfRing && m_currentRing < m_autoLevel.Rings.Count)
            {
                var nextRing = m_currentRing < m_autoLevel.Rings.Count
                    ? m_currentRing
                    : m_autoLevel.Rings.Count - 1;

                if (m_autoLevel.Rings[nextRing].HasBooster)
                {
                    m_rings[m_ringNumber].CreateBooster(m_boosterPrefab);
                }
            }        
        }
        AddPoints();
    }

    /// <summary>
    /// Clears the segments of every pooled ring and deactivates it.
    /// </summary>
    private void TurnOffRings()
    {
        for (int i = 0; i < m_rings.Length; ++i)
        {
            m_rings[i].TurnOffSegments();
            m_rings[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Advances to the next ring. It continues on the same floor, starts PutDown for a new floor,
    /// or starts the win sequence after the last ring. It returns false only in the win case.
    /// </summary>
    private bool TurnOnNextRing()
    {
        m_autoRotator.StopRotation();

        var returnValue = true;
        m_currentRing++;
        if (m_currentRing < m_autoLevel.Rings.Count)
        {
            // Bank offsets are multiples of four, so m_ringNumber % 4 always equals m_currentRing
            // % 4. The floor test below relies on this. For example, ring 6 with Twelve segments
            // is 6 % 4 + 4 = slot 6.
            m_ringNumber = m_currentRing % 4;

            if (m_autoLevel.Rings[m_currentRing].SegmentsCount == SegmentsCount.Six ||
                m_autoLevel.Rings[m_currentRing].SegmentsCount == SegmentsCount.Twelve)
            {
                m_ringNumber += 4;
            }
            else if (m_autoLevel.Rings[m_currentRing].SegmentsCount == SegmentsCount.Ten)
            {
                m_ringNumber += 8;
            }
        }

        // Four rings per floor: rings 0-3 are floor 0, rings 4-7 are floor 1.
        m_currentFloor = m_currentRing / 4;

        var whiteFloorPosition = m_whiteFloor.transform.position;
        // On floor one and above, the white floor and every ring floor are raised to y = 0.002.
        whiteFloorPosition.y = CurrentFloor >= 1 ? 0.002f : 0f;

        m_whiteFloor.transform.position = whiteFloorPosition;

        foreach (var ring in m_rings)
        {
            var t = ring.Floor.transform.position;
            t.y = CurrentFloor >= 1 ? 0.002f : 0f;
            ring.Floor.transform.position = t;
        }

        ActionManager.OnRingChange();

        // Not the first ring of a floor: the new ring is shown on the same floor and added after
        // the previous rings in slot 0.
        if (m_currentRing < m_autoLevel.Rings.Count && m_ringNumber % 4 != 0)
        {
            if (Instance.VibroEnabled)
            {
                TapticManager.Notification(NotificationFeedback.Success);
            }

            m_autoRotator.StartRotation(GetAutoEffects(), GetAutoSpeed());

            m_rings[m_ringNumber].gameObject.SetActive(true);
            m_activeTransforms[0].transforms.Add(m_rings[m_ringNumber].transform);
            // Segments are created before SetColorRings, which colors only the current ring's
            // SegmentInstance renderers.
            m_rings[m_ringNumber].CreateSegments((int) m_autoLevel.Rings[m_currentRing].SegmentsCount);
            SetColorRings(false);
            m_rings[m_ringNumber].TurnOffSegments();
            m_rings[m_ringNumber].TurnOnSegments(GetPercent());

            if (m_createBoostOnStartOfRing && m_autoLevel.Rings[m_currentRing].HasBooster)
            {
                m_rings[m_ringNumber].CreateBooster(m_boosterPrefab);
            }
        }
        else if (m_currentRing < m_autoLevel.Rings.Count && m_ringNumber % 4 == 0)
        {
            m_floorCounter++;
            StartCoroutine(PutDown());
        }
        else
        {
            StartCoroutine(PlayWinEffect());
            Win();
            returnValue = false;
        }

        return returnValue;
    }

    /// <summary>
    /// Lowers the finished floor through the PutDown component, then shows the new floor's first
    /// ring. Slot 0 is reset to the cylinder plus that ring.
    /// </summary>
    private IEnumerator PutDown()
    {
        // Makes sure a second ActiveTransform slot exists from the second floor on.
        if (m_activeTransforms.Count < 2)
        {
            m_activeTransforms.Add(new ActiveTransform());
        }

        // Started on m_putDown, so that inner coroutine belongs to it rather than to this object.
        yield return m_putDown.StartCoroutine(m_putDown.MoveRingsDown());
        StartCoroutine(ShowDownRingFromAlpha(0.5f, 0f, new Color(1f, 1f, 1f, 0f), new Color(1f, 1f, 1f, 0f)));

        m_autoRotator.StartRotation(GetAutoEffects(), GetAutoSpeed());
        m_rings[m_ringNumber].gameObject.SetActive(true);

        m_activeTransforms[0].transforms.Clear();
        m_activeTransforms[0].transforms.Add(m_cilinder.transform);
        m_activeTransforms[0].transforms.Add(m_rings[m_ringNumber].transform);

        m_rings[m_ringNumber].CreateSegments((int) m_autoLevel.Rings[m_currentRing].SegmentsCount);
        // Passing true also recolors the cylinder, using two palette steps.
        SetColorRings(true);
        m_rings[m_ringNumber].TurnOffSegments();
        m_rings[m_ringNumber].TurnOnSegments(GetPercent());

        if (m_createBoostOnStartOfRing && m_autoLevel.Rings[m_currentRing].HasBooster)
        {
            m_rings[m_ringNumber].CreateBooster(m_boosterPrefab);
        }
    }

    /// <summary>
    /// Pulses a medium haptic every 0.1 s for about 1.5 s, about 15 pulses, checking the setting
    /// each time.
    /// </summary>
    private IEnumerator WinVibrate()
    {
        var time = 0f;
        while (time < 1.5f)
        {
            if (Instance.VibroEnabled)
            {
                TapticManager.Impact(ImpactFeedback.Medium);
            }
            yield return new WaitForSeconds(0.1f);
            time += 0.1f;
        }
    }

    /// <summary>
    /// Share of segments to light, taken from the current ring's complexity settings. Requires
    /// m_currentRing &lt; Rings.Count.
    /// </summary>
    private float GetPercent()
    {
        return m_autoLevel.Rings[m_currentRing].SectionsComplexity.Percent;
    }

    /// <summary>
    /// Resets the scene to the level's current ring, normally ring 0. It reports the level start,
    /// rebuilds m_activeTransforms with one slot, and shows only the current pooled ring, built,
    /// colored and partly lit.
    /// </summary>
    private void SetStartRing()
    {
        GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start, "Level " + GameStatistics.Level);
        // Banner ads begin at level 2.
        if (GameStatistics.Level >= 2)
        {
            AdsController.Instance.ShowBanner();
        }

        m_activeTransforms.Add(new ActiveTransform());
        m_activeTransforms = new List<ActiveTransform>();
        m_activeTransforms.Add(new ActiveTransform());
        m_activeTransforms[0].transforms = new List<Transform>();
        m_putDown.CleanRings();

        m_floorCounter = 0;
        // Uses m_ringNumber from before the recomputation below, so the booster of the previously
        // shown ring is removed.
        m_rings[m_ringNumber].DestroyBooster(false);
        m_ringNumber = m_currentRing % 4;

        if (m_autoLevel.Rings[m_currentRing].SegmentsCount == SegmentsCount.Six ||
            m_autoLevel.Rings[m_currentRing].SegmentsCount == SegmentsCount.Twelve)
        {
            m_ringNumber += 4;
        }
        else if (m_autoLevel.Rings[m_currentRing].SegmentsCount == SegmentsCount.Ten)
        {
            m_ringNumber += 8;
        }

        m_currentFloor = m_currentRing / 4;
        // Segments are built before TurnOffRings, which then clears and hides every ring.
        // TurnOnSegments relights the current one afterwards.
        CreateSegments();

        TurnOffRings();

        m_currentColorIndex = -1;
        SetColorToMaterials();
        SetColorRings(true);
        m_rings[m_ringNumber].gameObject.SetActive(true);
        m_activeTransforms[0].transforms.Add(m_cilinder.transform);
        m_activeTransforms[0].transforms.Add(m_rings[m_ringNumber].transform);

        m_rings[m_ringNumber].TurnOnSegments(GetPercent());

        if (m_createBoostOnStartOfRing && m_autoLevel.Rings[m_currentRing].HasBooster)
        {
            m_rings[m_ringNumber].CreateBooster(m_boosterPrefab);
        }
    }

    private void CreateSegments()
    {
        // Builds as many segments as the current ring's SegmentsCount enum value.
        m_rings[m_ringNumber].CreateSegments((int) m_autoLevel.Rings[m_currentRing].SegmentsCount);
    }

    /// <summary>
    /// Launches the player if Player.Go accepts. A launch stops any running slide to the start
    /// position and blocks another shot until the player is placed again.
    /// </summary>
    public void Shot()
    {
        if (m_player.Go())
        {
            m_readyToShot = false;

            if (m_moveCoroutine != null)
            {
                StopCoroutine(m_moveCoroutine);
                m_moveCoroutine = null;
            }
        }
    }

    /// <summary>
    /// Reports completion, advances the stored level and the streak multiplier, and stops rotation
    /// after one second.
    /// </summary>
    private void Win()
    {
        GameAnalytics.NewProgressionEvent(GAProgressionStatus.Complete, "Level " + GameStatistics.Level);
        GameStatistics.Level++;
        GameStatistics.WinSession++;

        StartCoroutine(SetWin());
    }

    IEnumerator SetWin()
    {
        yield return new WaitForSeconds(1f);
        m_autoRotator.StopRotation();
    }

    /// <summary>
    /// Ends the run. It reports the failure, resets the streak to 1, halts rotation and every
    /// coroutine on this object, then plays the break-apart effect.
    /// </summary>
    public void Lost()
    {
        GameAnalytics.NewProgressionEvent(GAProgressionStatus.Fail, "Level " + GameStatistics.Level);
        m_rings[m_ringNumber].DestroyBooster(false);
        GameStatistics.WinSession = 1;
        if (m_joltRingsAnimPlay)
        {
            m_joltRingsAnim.Play(m_joltRingsAnim.clip.name);
        }

        m_autoRotator.StopRotation();
        // The cylinder is made active so PlayLostEffect can animate it as part of slot 0.
        m_cilinder.SetActive(true);

        StopAllCoroutines();

        PlayLostEffect();
    }

    /// <summary>
    /// Puts every pooled ring and every PutDown solid ring back at local zero and unit scale, drops
    /// all floors to y = 0, and restores the ground ring tint.
    /// </summary>
    private void SetObjectsToStartPosition()
    {
        foreach (var t in m_rings)
        {
            t.gameObject.transform.localPosition = Vector3.zero;
            t.gameObject.transform.localScale = Vector3.one;

            var tPos = t.Floor.transform.position;
            tPos.y = 0f;
            t.Floor.transform.position = tPos;
        }

        foreach (var t in m_putDown.SolidRingsTemp)
        {
            t.gameObject.transform.localPosition = Vector3.zero;
            t.gameObject.transform.localScale = Vector3.one;
        }

        var whiteFloorPosition = m_whiteFloor.transform.position;
        whiteFloorPosition.y = 0f;
        m_whiteFloor.transform.position = whiteFloorPosition;

        m_ringDownMaterial.SetColor("_TintColor", this.m_whiteFloorColor);
    }

    /// <summary>
    /// Leaves the menu for the first game. A player already placed is launched right away.
    /// </summary>
    public void StartPlay()
    {
        m_uiController.ChangeState(UiState.Game);

        m_cilinder.SetActive(true);
        SetObjectsToStartPosition();

        if (m_readyToShot && m_playerObject.activeInHierarchy)
        {
            Shot();
        }

        m_uiController.UpdateShowLogo(false);
    }

    public void PlayAgain()
    {
        m_uiController.ChangeState(UiState.Game);

        m_cilinder.SetActive(true);

        if (m_readyToShot && m_playerObject.activeInHierarchy)
        {
            Shot();
        }
    }

    /// <summary>
    /// Replays the same level: m_autoLevel is kept and only m_currentRing is rewound. An
    /// interstitial is shown from the second restart in a row, once one is ready. If none is ready,
    /// the counter keeps growing.
    /// </summary>
    public void Restart()
    {

        if (++m_lossesInRow >= 2)
        {
            if (AdsController.Instance.IsInterstitialReady())
            {
                m_lossesInRow = 0;
                AdsController.Instance.ShowInterstitialAd();
            }
        }

        StopAllCoroutines();

        // Must be 0 before SetStartRing, which builds from m_currentRing.
        m_currentRing = 0;

        SetStartRing();
        m_autoRotator.StartRotation(GetAutoEffects(), GetAutoSpeed());
        m_uiController.ChangeState(UiState.PlayAgain);
        SetObjectsToStartPosition();
        ShowCylinder();

        m_uiController.UpdateShowLogo(false);
    }

    /// <summary>
    /// Loads the level for the now-current GameStatistics.Level, which Win has already advanced. It
    /// shows an interstitial from the second call in a row when one is ready.
    /// </summary>
    public void NextLevel()
    {
        if (++m_winsInRow >= 2)
        {
            if (AdsController.Instance.IsInterstitialReady())
            {
                m_winsInRow = 0;
                AdsController.Instance.ShowInterstitialAd();
            }
        }

        StopAllCoroutines();

        // Caps the score multiplier at 5 at the start of each new level.
        if (GameStatistics.WinSession > 5)
        {
            GameStatistics.WinSession = 5;
        }

        m_currentRing = 0;
        GetAutoLevel();

        m_uiController.ChangeState(UiState.Game);

        SetObjectsToStartPosition();
        SetStartRing();

        m_autoRotator.StartRotation(GetAutoEffects(), GetAutoSpeed());

        ShowCylinder();
        SetColorBackgrounds(0.1f, -1);

        this.m_winGlobalEffectComponent.FadeEffect();

        m_uiController.UpdateShowLogo(false);
    }

    /// <summary>
    /// Activates the player and slides it in. The delay argument is passed on to SetPlayerPosition.
    /// </summary>
    public void SetPlayerToStartPosition(float delayTime)
    {
        StartCoroutine(SetPlayerPosition(delayTime));
    }

    private IEnumerator SetPlayerPosition(float delay)
    {
        m_playerObject.SetActive(true);
        // The player starts 2 units behind the start point, so MoveToStartPosition slides it
        // forward.
        m_playerObject.transform.position = m_startPosition.position + Vector3.back * 2;
        if (m_currentRing < m_autoLevel.Rings.Count)
        {
            // Narrows the player for rings with more segments: 1 wide up to Eight, 0.9 for Ten,
            // 0.8 for Twelve and Sixteen, 0.4 for ThirtyTwo.
            switch (m_autoLevel.Rings[m_currentRing].SegmentsCount)
            {
                case SegmentsCount.Two:
                    m_playerObject.transform.localScale = new Vector3(1f, 1.625287f, 1f);
                    break;

                case SegmentsCount.Four:
                    m_playerObject.transform.localScale = new Vector3(1f, 1.625287f, 1f);
                    break;

                case SegmentsCount.Six:
                    m_playerObject.transform.localScale = new Vector3(1f, 1.625287f, 1f);
                    break;

                case SegmentsCount.Eight:
                    m_playerObject.transform.localScale = new Vector3(1f, 1.625287f, 1f);
                    break;

                case SegmentsCount.Ten:
                    m_playerObject.transform.localScale = new Vector3(0.9f, 1.625287f, 1f);
                    break;

                case SegmentsCount.Twelve:
                    m_playerObject.transform.localScale = new Vector3(0.8f, 1.625287f, 1f);
                    break;

                case SegmentsCount.Sixteen:
                    m_playerObject.transform.localScale = new Vector3(0.8f, 1.625287f, 1f);
                    break;

                case SegmentsCount.ThirtyTwo:
                    m_playerObject.transform.localScale = new Vector3(0.4f, 1.625287f, 1f);
                    break;
            }
        }
        
        // Shooting is allowed during the slide. Shot then stops the slide through m_moveCoroutine.
        m_readyToShot = true;
        yield return m_moveCoroutine = StartCoroutine(MoveToStartPosition());
        m_moveCoroutine = null;
    }

    /// <summary>
    /// Moves at 32 units per second until within 0.01 of the start point. The 2-unit slide takes
    /// about 0.06 s. It then marks the game as started.
    /// </summary>
    IEnumerator MoveToStartPosition()
    {
        while (Vector3.Distance(m_playerObject.transform.position, m_startPosition.position) > 0.01f)
        {
            m_playerObject.transform.position = Vector3.MoveTowards(m_playerObject.transform.position,
                m_startPosition.position, Time.deltaTime * 32);
            yield return null;
        }

        if (!IsGameStart)
        {
            IsGameStart = true;
        }
    }

    /// <summary>
    /// Waits delayWait seconds if positive, then fades the ground ring's _TintColor toward `to`
    /// over `delay` seconds. Because `from` is overwritten each frame, every step closes a growing
    /// share of what remains.
    /// </summary>
    public IEnumerator ShowDownRingFromAlpha(float delay, float delayWait, Color from, Color to)
    {
        if (delayWait > 0)
        {
            yield return new WaitForSeconds(delayWait);
        }
        var elapsedTime = 0f;
        while (elapsedTime < delay)
        {
            from = Color.Lerp(from, to, elapsedTime / delay);
            m_ringDownMaterial.SetColor("_TintColor", from);
            elapsedTime += Time.deltaTime;
            yield return null;
        }
    }

    /// <summary>
    /// After 0.25 s it plays the global win effect, runs the configured ring animation and then
    /// switches the UI to Win. ParticleEffect switches immediately, and an unknown value throws.
    /// </summary>
    private IEnumerator PlayWinEffect()
    {
        yield return new WaitForSeconds(0.25f);

        m_winGlobalEffectComponent.PlayInParent();

        switch (m_winEffects)
        {
            case WinEffects.OldEffect:
                var levelDelay = 0f;
                // Later slots start first. Each earlier slot waits 1.5 intervals more. Within a
                // slot, time = interval × (4 - j), so with an interval of 0.1 the ring at index 4
                // falls at once and the cylinder at index 0 after 0.4 s.
                for (int i = m_activeTransforms.Count - 1; i >= 0; i--)
                {
                    for (var j = m_activeTransforms[i].transforms.Count - 1; j >= 0; j--)
                    {
                        var time = m_timeDelayInterval * (4 - j);
                        StartCoroutine(PlayHideAnim(m_activeTransforms[i].transforms[j].gameObject, time, levelDelay, i));
                    }

                    levelDelay += m_timeDelayInterval * 1.5f;
                }

                StartCoroutine(ShowDownRingFromAlpha(0.5f, 0, m_whiteFloorColor, new Color(1f, 1f, 1f, 0f)));

                yield return
                    StartCoroutine(ShowDownRingFromAlpha(0.5f, 0, m_whiteFloorColor, new Color(1f, 1f, 1f, 0f)));
                break;
            case WinEffects.UpEffect:
                PlayWaveEffect();
                PlayUpEffect();
                yield return
                    StartCoroutine(ShowDownRingFromAlpha(0.5f, 0, m_whiteFloorColor, new Color(1f, 1f, 1f, 0f)));
                break;
            case WinEffects.ParticleEffect:
                break;
            default:
                throw new System.ArgumentOutOfRangeException();
        }

        m_uiController.ChangeState(UiState.Win);
    }

    /// <summary>
    /// Waits both delays, plays the object's first effect if it has an EffectPlayerUtil, then plays
    /// a generated fall clip. The object must have an Animation component.
    /// </summary>
    private IEnumerator PlayHideAnim(GameObject ring, float delay, float floorDelay, int level)
    {
        yield return new WaitForSeconds(delay);
        yield return new WaitForSeconds(floorDelay);
        if (ring.GetComponent<EffectPlayerUtil>() != null)
        {
            ring.GetComponent<EffectPlayerUtil>().PlayEffectInPos(0);
        }

        var anim = ring.GetComponent<Animation>();
        anim.Play(CreateFallAnim(ring, level).name);
    }

    /// <summary>
    /// Builds a legacy clip, as the Animation component needs, that moves the object's local y from
    /// -level to -15 - level over 0.7 s. The clip is added to the object's Animation.
    /// </summary>
    private AnimationClip CreateFallAnim(GameObject ring, int level)
    {
        var anim = ring.GetComponent<Animation>();
        AnimationCurve curvePosition;

        var clip = new AnimationClip
        {
            legacy = true
        };


        var keysPosition = new Keyframe[2];
        keysPosition[0] = new Keyframe(0f, -1 * level);
        keysPosition[1] = new Keyframe(0.7f, -15 + -1 * level);

        curvePosition = new AnimationCurve(keysPosition);

        clip.SetCurve("", typeof(Transform), "localPosition.y", curvePosition);

        anim.AddClip(clip, clip.name);
        return clip;
    }

    /// <summary>
    /// Starts a dip animation on every active pooled ring, PutDown solid ring and stored ring with
    /// index i, staggered by half an interval per index from 0.2 s. The cylinder starts at once.
    /// m_rings and every ListTempRings entry need at least SolidRingsTemp.Length rings.
    /// </summary>
    private void PlayWaveEffect()
    {
        m_allTimeDelay = 0.2f;
        for (var i = 0; i < m_putDown.SolidRingsTemp.Length; i++)
        {
            if (m_rings[i].gameObject.activeSelf)
            {
                StartCoroutine(PlayWaveAnim(m_rings[i].gameObject, m_allTimeDelay, 0));
            }
            if (m_putDown.SolidRingsTemp[i].gameObject.activeSelf)
            {
                StartCoroutine(PlayWaveAnim(m_putDown.SolidRingsTemp[i].gameObject, m_allTimeDelay, 1));
            }

            for (int level = m_putDown.ListTempRings.Count - 1; level >= 0; level--)
            {
                if (m_putDown.ListTempRings[level].Rings[i].gameObject.activeSelf)
                {
                    // Stored floors get deeper base levels: with two stored floors, entry 1 uses
                    // level 2 and entry 0 uses level 3.
                    StartCoroutine(PlayWaveAnim(m_putDown.ListTempRings[level].Rings[i].gameObject, m_allTimeDelay, m_putDown.ListTempRings.Count - level + 1));
                }
            }

            m_allTimeDelay += m_timeDelayInterval / 2f;
        }

        StartCoroutine(PlayWaveAnim(m_cilinder, 0f, 0));
    }

    /// <summary>
    /// Must follow PlayWaveEffect, since it starts from half of the delay that method accumulated.
    /// It lifts the same objects 10 units, adding per-tier delays, and the cylinder goes last.
    /// </summary>
    private void PlayUpEffect()
    {
        m_allTimeDelay = m_allTimeDelay / 2;
        var levelDelay = 0.05f;
        for (var i = 0; i < m_putDown.SolidRingsTemp.Length; i++)
        {
            if (m_rings[i].gameObject.activeSelf)
            {
                StartCoroutine(PlayUpAnim(m_rings[i].gameObject, m_allTimeDelay, levelDelay, 0));
            }
            if (m_putDown.SolidRingsTemp[i].gameObject.activeSelf)
            {
                StartCoroutine(PlayUpAnim(m_putDown.SolidRingsTemp[i].gameObject, m_allTimeDelay, levelDelay * 2, 1));
            }

            for (var level = 0; level < m_putDown.ListTempRings.Count; level++)
            {
                if (m_putDown.ListTempRings[level].Rings[i].gameObject.activeSelf)
                {
                    Debug.Log("level = " + (level + 2));
                    // Stored floor k uses base level k + 2 and extra delay 0.05 × (k + 3).
                    StartCoroutine(PlayUpAnim(m_putDown.ListTempRings[level].Rings[i].gameObject, m_allTimeDelay, levelDelay * (level + 3), level + 2));
                }
            }

            m_allTimeDelay += m_timeDelayInterval / 2f;
        }
        StartCoroutine(PlayUpAnim(m_cilinder, m_allTimeDelay, 0f, 0));
    }

    /// <summary>
    /// After the delay, plays effect 0 and a generated dip clip. The object needs both
    /// EffectPlayerUtil and Animation.
    /// </summary>
    private IEnumerator PlayWaveAnim(GameObject ring, float delay, int level)
    {
        yield return new WaitForSeconds(delay);
        ring.GetComponent<EffectPlayerUtil>().PlayEffectInPos(0);
        var anim = ring.GetComponent<Animation>();
        anim.Play(CreateWaveAnim(ring, level).name);
    }

    private IEnumerator PlayUpAnim(GameObject ring, float delay, float levelDelay, int level)
    {
        yield return new WaitForSeconds(delay);
        yield return new WaitForSeconds(levelDelay);
        ring.GetComponent<EffectPlayerUtil>().PlayEffectInPos(0);
        var anim = ring.GetComponent<Animation>();
        anim.Play(CreateUpAnim(ring, level).name);

    }

    /// <summary>
    /// A 0.2 s clip that drops local y by 1 below -level and returns. The scale curves hold 0.999
    /// on all axes for 0.3 s.
    /// </summary>
    private AnimationClip CreateWaveAnim(GameObject ring, int level)
    {
        var anim = ring.GetComponent<Animation>();
        AnimationCurve curvePosition;
        AnimationCurve curveScale;

        var clip = new AnimationClip
        {
            legacy = true
        };


        var keysPosition = new Keyframe[3];
        keysPosition[0] = new Keyframe(0f, -1 * level);
        keysPosition[1] = new Keyframe(0.1f, -1f + -1 * level);
        keysPosition[2] = new Keyframe(0.2f, -1 * level);

        curvePosition = new AnimationCurve(keysPosition);

        clip.SetCurve("", typeof(Transform), "localPosition.y", curvePosition);

        var keysScale = new Keyframe[3];
        keysScale[0] = new Keyframe(0f, 0.999f);
        keysScale[1] = new Keyframe(0.15f, 0.999f);
        keysScale[2] = new Keyframe(0.3f, 0.999f);

        curveScale = new AnimationCurve(keysScale);

        clip.SetCurve("", typeof(Transform), "localScale.x", curveScale);
        clip.SetCurve("", typeof(Transform), "localScale.y", curveScale);
        clip.SetCurve("", typeof(Transform), "localScale.z", curveScale);

        anim.AddClip(clip, clip.name);
        return clip;
    }

    /// <summary>
    /// A 0.4 s clip raising local y from -level to 10 - level, with scale held at 0.999 for 0.2 s.
    /// </summary>
    private AnimationClip CreateUpAnim(GameObject ring, int level)
    {
        var anim = ring.GetComponent<Animation>();
        AnimationCurve curvePosition;
        AnimationCurve curveScale;

        var clip = new AnimationClip
        {
            legacy = true
        };


        var keysPosition = new Keyframe[2];
        keysPosition[0] = new Keyframe(0f, -1 * level);
        keysPosition[1] = new Keyframe(0.4f, 10 + -1 * level);

        curvePosition = new AnimationCurve(keysPosition);

        clip.SetCurve("", typeof(Transform), "localPosition.y", curvePosition);

        var keysScale = new Keyframe[2];
        keysScale[0] = new Keyframe(0f, 0.999f);
        keysScale[1] = new Keyframe(0.2f, 0.999f);

        curveScale = new AnimationCurve(keysScale);

        clip.SetCurve("", typeof(Transform), "localScale.x", curveScale);
        clip.SetCurve("", typeof(Transform), "localScale.y", curveScale);
        clip.SetCurve("", typeof(Transform), "localScale.z", curveScale);

        anim.AddClip(clip, clip.name);
        return clip;
    }

    /// <summary>
    /// Reactivates and plays the cylinder intro, clears the ground ring tint, then fades it in to
    /// m_whiteFloorColor after 0.3 s.
    /// </summary>
    private void ShowCylinder()
    {
        m_cilinder.SetActive(true);
        m_showCylAnim.Play(m_showCylAnim.clip.name);
        m_ringDownMaterial.SetColor("_TintColor", new Color(1f, 1f, 1f, 0f));
        StartCoroutine(ShowDownRingFromAlpha(0.5f, 0.3f, new Color(1f, 1f, 1f, 0f), m_whiteFloorColor));
    }

    /// <summary>
    /// Copies palette colors into the shared ring materials by index. With -1 the palette is Level
    /// % m_colorConfigsCount, so level 23 with 20 configs loads ColorConfig_3. The palette needs at
    /// least as many colors as m_ringsMaterials has entries.
    /// </summary>
    private void SetColorToMaterials(int colorIndex = -1)
    {
        var currentLevelColorIndex = colorIndex == -1 ? GameStatistics.Level % m_colorConfigsCount : colorIndex;
        var config = Resources.Load<ColorsConfig>("Configs/Colors/ColorConfig_" + currentLevelColorIndex);

        for (var i = 0; i < m_ringsMaterials.Length; ++i)
        {
            m_ringsMaterials[i].color = config.RingColorsList.m_ringColors[i];
        }
    }

    /// <summary>
    /// Moves one palette step per call, two when the cylinder is included, and applies that step's
    /// material to the player and to the current ring's segments. Indexes wrap by palette size, so
    /// m_ringsMaterials needs at least that many entries.
    /// </summary>
    public void SetColorRings(bool withCylinder)
    {
        // In slider mode the config comes from m_sliderValue (0 until ChangeColor runs), not from
        // the level.
        var index = m_isRandomColor ? GameStatistics.Level % m_colorConfigsCount : m_sliderValue;

        var config = Resources.Load<ColorsConfig>("Configs/Colors/ColorConfig_" + index);

        m_currentColorIndex++;
        if (withCylinder)
        {
            // After a reset to -1, the cylinder takes palette entry 0 and the ring entry 1. The
            // next ring without the cylinder takes 2, and so on.
            var cylinderColor = config.RingColorsList.m_ringColors[m_currentColorIndex % config.RingColorsList.m_ringColors.Count];
            m_cilinderMaterial.color = cylinderColor;
            m_cilinder.GetComponent<MeshRenderer>().material = m_ringsMaterials[m_currentColorIndex % config.RingColorsList.m_ringColors.Count];
            m_currentColorIndex++;
        }

        var ringsColor = config.RingColorsList.m_ringColors[m_currentColorIndex % config.RingColorsList.m_ringColors.Count];

        m_playerObject.GetComponentInChildren<MeshRenderer>().material = m_ringsMaterials[m_currentColorIndex % config.RingColorsList.m_ringColors.Count];

        // Only renderers carrying a SegmentInstance are recolored, so m_ringNumber must already
        // point at the ring just built.
        var segments = m_rings[m_ringNumber].GetComponentsInChildren<MeshRenderer>();
        foreach (var seg in segments)
        {
            if (seg.gameObject.GetComponent<SegmentInstance>() != null)
            {
                seg.material = m_ringsMaterials[m_currentColorIndex % config.RingColorsList.m_ringColors.Count];
            }
        }
    }

    /// <summary>
    /// Loads the palette for the level, or the given index, and blends the background to its lower
    /// and upper colors over changeTime seconds.
    /// </summary>
    public void SetColorBackgrounds(float changeTime, int colorIndex = -1)
    {
        var index = colorIndex == -1 ? GameStatistics.Level % m_colorConfigsCount : colorIndex;
        var colorConfig = Resources.Load<ColorsConfig>("Configs/Colors/ColorConfig_" + index);

        m_currBackColors[0] = colorConfig.BackGroundColors.DownColorBack;
        m_currBackColors[1] = colorConfig.BackGroundColors.UpColorBack;
        m_textureColorChanger.ChangeTo(m_currBackColors, changeTime);
    }

    /// <summary>
    /// Breaks apart everything in m_activeTransforms. Within a slot every object starts together;
    /// each further slot starts two intervals later, from 0.05 s. It then fades the ground ring and
    /// shows the Lost UI.
    /// </summary>
    private void PlayLostEffect()
    {
        StopAllCoroutines();
        var floorDelay = 0.05f;
        foreach (var activeTransform in m_activeTransforms)
        {
            for (var j = activeTransform.transforms.Count - 1; j >= 0; j--)
            {
                StartCoroutine(LostEffect(floorDelay, activeTransform.transforms[j].gameObject, j));
            }

            floorDelay += m_timeDelayInterval * 2;
        }

        StartCoroutine(ShowDownRingFromAlpha(0.5f, 0, m_whiteFloorColor, new Color(1f, 1f, 1f, 0f)));

        m_uiController.ChangeState(UiState.Lost);
    }

    /// <summary>
    /// Reads the object's material and color before waiting. It plays the ring's own effect, or
    /// effect 1 of an EffectPlayerUtil, then tints and sizes its particles by index and hides the
    /// object.
    /// </summary>
    public IEnumerator LostEffect(float floorDelay, GameObject objectDestr, int index)
    {
        var ringMaterial = objectDestr.GetComponentInChildren<MeshRenderer>().sharedMaterial;
        var ringColor = ringMaterial.color;

        yield return new WaitForSeconds(floorDelay);

        ParticlePlayerChilds winEffect = null;
        if (objectDestr.GetComponent<RingInstance>() != null)
        {
            var ringInstance = objectDestr.GetComponent<RingInstance>();
            // The effect is parented to the ring so it plays at the ring's position.
            ringInstance.WinEffectConfig.ConfigParent = objectDestr.transform;
            winEffect = ringInstance.WinEffectConfig.PlayEffectInPos() as ParticlePlayerChilds;

            if (Instance.SoundEnabled && ringInstance.WinEffectSoundConfig != null)
            {
                ringInstance.WinEffectSoundConfig.PlayEffectInPos();
            }
        }

        else if (objectDestr.GetComponent<EffectPlayerUtil>() != null)
        {
            winEffect =
                objectDestr.gameObject.GetComponent<EffectPlayerUtil>().PlayEffectInPos(1) as ParticlePlayerChilds;
        }

        if (Instance.VibroEnabled)
        {
            TapticManager.Impact(ImpactFeedback.Medium);
        }

        foreach (var p in winEffect.Particles)
        {
            var shape = p.shape;
            // Later objects burst larger and denser. Shape scale is 1 + 0.5 × index, and the cube
            // count uses integer division: with min 10 and max 25, index 3 gives 10 + 3 × 2 = 16.
            var val = 1 + index * 0.5f;
            shape.scale = new Vector3(val, val, val);
            var main = p.main;
            // The particles take the ring's RGB but keep their own start alpha.
            var color = new Vector4(ringColor.r, ringColor.g, ringColor.b, main.startColor.color.a);
            main.startColor = (Color) color;

            p.emission.SetBursts(new ParticleSystem.Burst[]
            {
                new ParticleSystem.Burst(0,
                    m_countCubeMin + index * (m_countCubeMax / m_countCubeMin))
            });
        }

        winEffect.Particles[0].GetComponent<ParticleSystemRenderer>().material = ringMaterial;

        objectDestr.gameObject.SetActive(false);
        yield return null;
    }

    /// <summary>
    /// Rotation settings for the current ring. Requires m_currentRing &lt; Rings.Count.
    /// </summary>
    private List<AutoEffectConfig> GetAutoEffects()
    {
        return m_autoLevel.Rings[m_currentRing].RotationComplexity.Rotations;
    }

    private int GetAutoSpeed()
    {
        return m_autoLevel.Rings[m_currentRing].Speed;
    }

    /// <summary>
    /// Replaces m_autoLevel with the level generated for GameStatistics.Level.
    /// </summary>
    private void GetAutoLevel()
    {
        var autoLevel = new AutoLevelSet(GameStatistics.Level, m_autoLevelConfig);
        m_autoLevel = autoLevel.SetLevel();
    }

    /// <summary>
    /// The slider value is truncated to a palette index. Materials and background change at once,
    /// and later SetColorRings calls use it.
    /// </summary>
    public void ChangeColor(float value)
    {
        m_sliderValue = (int) value;
        SetColorToMaterials((int)value);
        SetColorBackgrounds(0, (int) value);
    }

    /// <summary>
    /// Ignores text that is not a non-negative integer. Otherwise it jumps to that level through
    /// NextLevel, which also counts toward m_winsInRow.
    /// </summary>
    public void ChangeLevel(string text)
    {
        if (!int.TryParse(text, out var level) || level < 0)
        {
            return;
        }
        GameStatistics.Level = level;
        NextLevel();
    }

    public void SwitchOutline(bool isOn)
    {
        for (var i = 0; i < m_outlines.Length; ++i)
        {
            m_outlines[i].enabled = isOn;
        }
    }

    public void SwitchAutoPlayer(bool isOn)
    {
        m_isAutoPlayer = isOn;
    }

    public void SwitchBgAndEffects(bool isOn)
    {
        m_fonEffects.SetActive(isOn);
        m_bgPlane.GetComponent<MeshRenderer>().enabled = isOn;
    }

    /// <summary>
    /// Turning random color on disables the color slider, and turning it off enables it again.
    /// </summary>
    public void RandomColor(bool isOn)
    {
        m_colorSlider.GetComponent<GameColorChange>().SetActiveSlider(!isOn);
        m_isRandomColor = isOn;
    }

    [System.Serializable]
    public class ActiveTransform
    {
        public List<Transform> transforms = new List<Transform>();
    }
}
