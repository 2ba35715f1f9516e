/*
 * Drives the game's screen overlay through a small state machine. ChangeState resets shared
 * widgets, rebuilds the progress display chosen by m_progressType, then sets the texts and the tap
 * handler for the new state; CallDelegate runs that handler only once the game has started. Ring
 * progress is split into chunks of up to four rings, and m_countList holds their sizes for both
 * the rectangle and the numbered-ring displays. The ActionManager score and ring events are
 * subscribed in Start and released in OnDestroy, and a five-second reward countdown ends in the
 * PlayAgain state unless the ad is chosen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Effects.Configs;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public enum UiState
{
    Preload,
    Menu,
    Game,
    Lost,
    Win,
    PlayAgain
}

public class UiController : MonoBehaviour
{
    /// <summary>
    /// Current screen state; written only by ChangeState and read through State.
    /// </summary>
    private UiState m_uiState;
    [SerializeField] private Color m_newRecordColor = Color.white;
    [SerializeField] private Color m_bestColor = Color.white;
    
    [SerializeField] private Text m_buttonText;
    
    [SerializeField] private Button m_screenButton;
    [SerializeField] private Color m_screenButtonColor;

    [SerializeField] private GameObject m_completedText;
    [SerializeField] private GameObject m_logo;
    [SerializeField] private GameObject m_topInfo;
    [Header("TopInfo")]
    [SerializeField] private GameObject m_miltiplier;
    [SerializeField] private Text m_scoreText;
    [SerializeField] private Text m_levelText;
    /// <summary>
    /// Evaluated at the chunk count minus one to give every progress rectangle the same width, so
    /// fewer or more chunks can be sized differently.
    /// </summary>
    [SerializeField] private AnimationCurve m_sizeChanging = new AnimationCurve();
    [Header("SettingsButton")]
    [SerializeField] private Animation m_animation;
    [SerializeField] private GameObject m_settingsButton;
    [SerializeField] private GameObject m_settingButtons;

    [Header("Best/NewRecord")]
    [SerializeField] private Text m_bestScoreText;
    [SerializeField] private Animation m_newRecordAnim;
    [SerializeField] private EffectConfig m_bestEffectConfig;
    [SerializeField] private GameObject m_copyTextEffect;
    
    [Header("PROGRESS")]
    [Header("Rings")]
    [SerializeField] private GameObject m_ringsCount;
    [SerializeField] private GameObject m_ringPassProto;
    [SerializeField] private GameObject m_ringNextProto;
    [SerializeField] private GameObject m_ringCurrProto;
    
    [Header("Rectangles")]
    [SerializeField] private GameObject m_progresScroll;
    [SerializeField] private GameObject m_progressProto;
    
    [Header("RingsWithNumbers")]
    [SerializeField] private ProgressElement m_progressElementProto;

    [SerializeField] private GameObject m_rewardMenu;
    [SerializeField] private Image m_rewardTreeImage;
    [SerializeField] private Text m_rewardTreeText;
    
    [SerializeField] private Progress m_progressType = Progress.Rectangles;
    
    private GameObject m_currRing;

    private delegate void ButtonLogic();

    private List<GameObject> m_passRingsList = new List<GameObject>();
    private List<GameObject> m_nextRingsList = new List<GameObject>();
    private List<GameObject> m_progressList = new List<GameObject>();
    private List<GameObject> m_progressRingsList = new List<GameObject>();
    /// <summary>
    /// Ring count per chunk of up to four, rebuilt by SetProgress or SetRingsWithNumbers and
    /// indexed like m_progressList and m_progressRingsList; for example 10 total rings gives [4, 4,
    /// 2].
    /// </summary>
    private List<int> m_countList = new List<int>();
    
    /// <summary>
    /// Starts as a no-op so a tap does nothing before a state assigns a handler; the Preload and
    /// Game states do not reassign it, so the previous handler stays.
    /// </summary>
    private ButtonLogic m_buttonLogic = () => { return; };
    private bool m_openSettings;
    private static ButtonLogic bc;
    private Coroutine m_timerCor;
    public UiState State => m_uiState;
    public GameObject Setting => m_settingsButton;
    public GameObject Settings => m_settingButtons;

    /// <summary>
    /// These event subscriptions must stay paired with the removals in OnDestroy, otherwise the
    /// events keep calling into a destroyed component.
    /// </summary>
    private void Start()
    {
        ActionManager.OnScoreUpdate += UpdateScoreText;
        ActionManager.OnRingChange += UpdateRingText;
        UpdateMultiplier();
    }

    private void OnDestroy()
    {
        ActionManager.OnRingChange -= UpdateRingText;
        ActionManager.OnScoreUpdate -= UpdateScoreText;
    }

    /// <summary>
    /// A score above the best is copied into GameStatistics.BestScore before the application exits.
    /// </summary>
    private void OnApplicationQuit()
    {
        CheckForNewRecord();
    }

    /// <summary>
    /// Refreshes the multiplier text and then hides it, and shows the new-record state without
    /// zeroing the score (needReset is false).
    /// </summary>
    public void ShowRewardMenu()
    {
        m_rewardMenu.SetActive(true);
        // The handle is kept so ShowRewardVideo and SkipRewardVideo can stop the countdown.
        m_timerCor = StartCoroutine(Timer());
        UpdateMultiplier();
        m_miltiplier.SetActive(false);
        CheckNewRecord(false);
    }

    /// <summary>
    /// Counts five seconds down by frame time; the fill goes from 1 to 0 and the label shows the
    /// truncated seconds, so 4.3 shows "4". Reaching zero acts like pressing skip.
    /// </summary>
    private IEnumerator Timer()
    {
        var timer = 5f;
        
        while (timer > 0)
        {
            timer -= Time.deltaTime;
            m_rewardTreeImage.fillAmount = timer / 5;
            m_rewardTreeText.text = ((int)timer).ToString();
            yield return null;
        }
        
        SkipRewardVideo();
    }

    public void ShowRewardVideo()
    {
        // The countdown is stopped first so it cannot call SkipRewardVideo while the ad is
        // playing; this relies on ShowRewardMenu having set m_timerCor.
        StopCoroutine(m_timerCor);
        AdsController.Instance.ShowRewardAd();
        m_bestScoreText.text = string.Empty;
        m_rewardMenu.SetActive(false);
    }
    
    public void SkipRewardVideo()
    {
        m_rewardMenu.SetActive(false);
        StopCoroutine(m_timerCor);
        GameManager.Instance.SkipRewardVideo();
        ChangeState(UiState.PlayAgain);
    }
    
    public void ReturnToGame()
    {
        m_scoreText.gameObject.SetActive(true);
    }

    /// <summary>
    /// Taps are ignored until GameManager reports the game as started.
    /// </summary>
    public void CallDelegate()
    {
        if (GameManager.Instance.IsGameStart)
        {
            m_buttonLogic();
        }
    }

    /// <summary>
    /// The logo and the top info bar are shown one at a time, never together.
    /// </summary>
    public void UpdateShowLogo(bool value)
    {   
        m_logo.SetActive(value);
        m_topInfo.SetActive(!value);
    }

    /// <summary>
    /// The shared reset runs for every state, Game included: the screen button is made transparent
    /// and hidden only during Game, and Lost and Win later give it m_screenButtonColor.
    /// </summary>
    public void ChangeState(UiState state)
    {
        m_uiState = state;
        // The level is stored zero-based, so it is shown plus one.
        m_levelText.text = "LEVEL " + (GameStatistics.Level + 1);
        m_completedText.SetActive(false);
        m_scoreText.text = GameStatistics.Score.ToString();
        m_screenButton.GetComponent<Image>().color = new Vector4(0, 0, 0, 0);
        m_screenButton.gameObject.SetActive(state != UiState.Game);
        m_miltiplier.SetActive(false);
        
        // Hidden for every display mode; only the Rectangles case turns it back on.
        m_progresScroll.SetActive(false);
        
        switch (m_progressType)
        {
            // Rings mode has no separate build step; UpdateRingText destroys and recreates all
            // rings directly.
            case Progress.Rings:
                UpdateRingText();
                break;
            case Progress.Rectangles:
                m_progresScroll.SetActive(true);
                SetProgress();
                break;
            case Progress.RingsWithNumbers:
                SetRingsWithNumbers();
                break;
            default: throw new ArgumentOutOfRangeException();
        }

        switch (m_uiState)
        {
            case UiState.Preload:
                SetSettingsToDefaultView(true);
                m_buttonText.text = "TAP TO START";
                m_bestScoreText.text = "BEST " + GameStatistics.BestScore;
                m_bestScoreText.color = m_bestColor;
                break;

            case UiState.Menu:
                // Only the handler changes, so texts from the previous state stay on screen.
                m_buttonLogic = GameManager.Instance.StartPlay;
                break;

            case UiState.Game:
                SetSettingsToDefaultView(false);
                m_bestScoreText.text = string.Empty;
                UpdateMultiplier();
                break;

            case UiState.Lost:
                m_screenButton.GetComponent<Image>().color = m_screenButtonColor;
                m_buttonLogic = GameManager.Instance.Restart;
                m_buttonText.text = "TAP TO RESTART";
                UpdateMultiplier();
                m_miltiplier.SetActive(false);
                // Zeroes the score only after a new record has been stored, and the score label
                // then shows BestScore instead.
                CheckNewRecord(true);
                break;

            case UiState.Win:
                m_buttonLogic = GameManager.Instance.NextLevel;
                m_buttonText.text = "TAP TO NEXT LEVEL";
                m_completedText.SetActive(true);
                m_screenButton.GetComponent<Image>().color = m_screenButtonColor;
                // Stores a higher best score without the new-record text or effects and without
                // zeroing the score.
                CheckForNewRecord();
                break;
            
            case UiState.PlayAgain:
                GameStatistics.Score = 0;
                SetSettingsToDefaultView(true);
                m_buttonLogic = GameManager.Instance.PlayAgain;
                m_buttonText.text = string.Empty;
                m_bestScoreText.text = "BEST " + GameStatistics.BestScore;
                m_bestScoreText.color = m_bestColor;
                break;
        }
    }

    /// <summary>
    /// On a new record the score label shows BestScore, which CheckForNewRecord has just set to the
    /// score, and the animation and effect play; otherwise the record text is cleared and the
    /// animated scale and copy effect are reset.
    /// </summary>
    private void CheckNewRecord(bool needReset)
    {
        if (CheckForNewRecord())
        {
            if (needReset)
            {
                // Runs after CheckForNewRecord, so the best score already holds this value before
                // it is zeroed.
                GameStatistics.Score = 0;
            }
            
            m_bestScoreText.text = "NEW RECORD";
            m_bestScoreText.color = m_newRecordColor;
            
            m_scoreText.text = GameStatistics.BestScore.ToString();
            m_newRecordAnim.Play(m_newRecordAnim.clip.name);
            
            m_bestEffectConfig.PlayEffect();
        }
        else
        {
            m_bestScoreText.text = string.Empty;
            m_bestScoreText.color = m_bestColor;
            m_newRecordAnim.gameObject.transform.localScale = Vector3.one;
            m_copyTextEffect.SetActive(false);
        }
    }

    private void UpdateScoreText()
    {
        m_scoreText.text = GameStatistics.Score.ToString();
    }

    /// <summary>
    /// Also the OnRingChange handler; it refreshes whichever display ChangeState built, and an
    /// unknown mode throws.
    /// </summary>
    public void UpdateRingText()
    {
        switch (m_progressType)
        {
            case Progress.Rings:
                RingsShow();
                break;
            case Progress.Rectangles:
                ProgressUpdate();
                break;
            case Progress.RingsWithNumbers:
                UpdateRingsWithNumbers(GameManager.Instance.CurrentRing, false);
                break;
            default: throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Maps a ring number to a chunk and the rings passed in it: ring 6 gives index 5/4 = 1 and
    /// passed 5%4+1 = 2; ring 0 gives index 0 and passed 0, because C# division and remainder
    /// truncate toward zero. When updateNextProgress is set, the next chunk is redrawn with
    /// origRingNumber%4 passed rings.
    /// </summary>
    private void UpdateRingsWithNumbers(int origRingNumber, bool updateNextProgress)
    {
        int index = (origRingNumber - 1) / 4;
        int ringsPassed = (origRingNumber - 1) % 4;
        ringsPassed++;

        if (updateNextProgress)
        {
            index++;
            ringsPassed = origRingNumber % 4;
        }
        
        // Only this chunk is rebuilt; the other chunks keep their rings.
        var element = m_progressRingsList[index].GetComponent<ProgressElement>();
        
        foreach (var ring in element.NextRings)
        {
            Destroy(ring);
        }
        foreach (var ring in element.PrevRings)
        {
            Destroy(ring);
        }
        
        element.NextRings.Clear();
        element.PrevRings.Clear();

        if (element.CurrentRing != null)
        {
            Destroy(element.CurrentRing);
        }
        
        element.CurrentRing = null;
        // Full opacity marks the chunk as reached; SetRingsWithNumbers dims every chunk but the
        // first to 0.5.
        var col = element.TextFloor.color;
        col.a = 1f;
        element.TextFloor.color = col;
            
        var count = m_countList[index];
        
        // count starts at the chunk size and loses one for each passed or current ring, and the
        // rest become next rings: a chunk of 4 with 2 passed gives 2 passed, 1 current and 1 next.
        for (var i = 0; i < ringsPassed; i++)
        {
            count--;
            element.PrevRings.Add(Instantiate(m_ringPassProto, element.transform));
        }
        
        // When every ring in the chunk is passed, no current ring is drawn.
        if (ringsPassed < m_countList[index])
        {
            count--;
            element.CurrentRing = Instantiate(m_ringCurrProto, element.transform);
        }

        for (var i = 0; i < count; i++)
        {
            element.NextRings.Add(Instantiate(m_ringNextProto, element.transform));
        }

        // A full chunk also redraws the following chunk, if there is one, with its first ring
        // current. This recurses at most once, because a remainder of 4 can never equal 4.
        if (ringsPassed == 4 && m_progressRingsList.Count > index + 1)
        {
            UpdateRingsWithNumbers(origRingNumber, true);
        }
    }

    /// <summary>
    /// Destroys and recreates the numbered chunks from TotalRings at their starting view: the first
    /// ring current and every other ring next.
    /// </summary>
    private void SetRingsWithNumbers()
    {
        foreach (var go in m_progressRingsList)
        {
            Destroy(go);
        }

        m_progressRingsList.Clear();
        m_countList.Clear();
        
        var totalRings = GameManager.Instance.TotalRings;
        var count = totalRings / 4;
        for (var i = 0; i < count; i++)
        {
            if (count != 0)
            {
               m_countList.Add(4);      
            }
        }
        
        // The remainder becomes a last, shorter chunk: 10 rings give [4, 4, 2], 8 give [4, 4], and
        // 0 gives no chunks.
        if (totalRings % 4 != 0)
        {
            m_countList.Add(totalRings % 4);
        }
        
        for (var i = 0; i < m_countList.Count; i++)
        {
            var go = Instantiate(m_progressElementProto.gameObject, m_ringsCount.transform);
            var progressEl = go.GetComponent<ProgressElement>();
            
            var col = progressEl.TextFloor.color;
            // Only the first chunk's number starts fully opaque.
            col.a = i == 0 ? 1f : 0.5f;
            progressEl.TextFloor.text = (i + 1).ToString();
            progressEl.TextFloor.color = col;
            
            m_progressRingsList.Add(go);
            
            for (var j = 0; j < m_countList[i]; j++)
            {

                if (i == 0 && j == 0)
                {
                    progressEl.CurrentRing = Instantiate(m_ringCurrProto, progressEl.transform);
                }
                else
                {
                    progressEl.NextRings.Add(Instantiate(m_ringNextProto, progressEl.transform));
                }
            }
        }
    }
    
    /// <summary>
    /// Fills the current chunk's bar as rings within the chunk divided by chunk size. With 10 total
    /// rings, ring 10 gives index 2, position (9%4)+1 = 2 and fill 2/2 = 1. Earlier bars are not
    /// touched and keep the fill set while they were current, such as 4/4 at ring 4.
    /// </summary>
    private void ProgressUpdate()
    {
        var currRing = GameManager.Instance.CurrentRing;
        var index = (currRing - 1) / 4;
        currRing = (currRing - 1) % 4;
        currRing++;
        
        // Each bar prototype needs a child named "Value" with an Image.
        var progrElement = m_progressList[index].transform.Find("Value");
        progrElement.GetComponent<Image>().fillAmount = (float)currRing / m_countList[index];
    }

    private void SetProgress()
    {
        foreach (var go in m_progressList)
        {
            Destroy(go);
        }

        m_progressList.Clear();
        m_countList.Clear();
        
        var totalRings = GameManager.Instance.TotalRings;
        var count = totalRings / 4;
        for (var i = 0; i < count; i++)
        {
            if (count != 0)
            {
                m_countList.Add(4);      
            }
        }
        
        if (totalRings % 4 != 0)
        {
            m_countList.Add(totalRings % 4);
        }
        
        for (var i = 0; i < m_countList.Count; i++)
        {
            var go = Instantiate(m_progressProto, m_progresScroll.transform);
            var progrValue = go.transform.Find("Value");
            progrValue.GetComponent<Image>().fillAmount = 0;

            // Each bar is sized from the curve at the chunk count minus one, with a height of 50;
            // 3 chunks read the curve at 2.
            go.GetComponent<RectTransform>().sizeDelta = new Vector2(m_sizeChanging.Evaluate(m_countList.Count - 1), 50);
            
            m_progressList.Add(go);
        }
    }

    /// <summary>
    /// Redraws all rings: CurrentRing passed rings, one current ring while rings remain, and
    /// TotalRings - CurrentRing - 1 next rings. With 5 total and 2 current, that is 2 passed, 1
    /// current and 2 next; at 5 current the loop bound is negative, so no next rings are drawn.
    /// </summary>
    private void RingsShow()
    {
        foreach (var o in m_nextRingsList)
        {
            Destroy(o);
        }
        
        foreach (var o in m_passRingsList)
        {
            Destroy(o);
        }

        Destroy(m_currRing);
        
        m_nextRingsList.Clear();
        m_passRingsList.Clear();
        
        for (var i = 0; i < GameManager.Instance.CurrentRing; i++)
        {
            m_passRingsList.Add(Instantiate(m_ringPassProto, m_ringsCount.transform));
        }

        if (GameManager.Instance.CurrentRing < GameManager.Instance.TotalRings)
        {
            m_currRing = Instantiate(m_ringCurrProto, m_ringsCount.transform);
        }
        
        for (var i = 0; i <= GameManager.Instance.TotalRings - (GameManager.Instance.CurrentRing + 2); i++)
        {
            m_nextRingsList.Add(Instantiate(m_ringNextProto, m_ringsCount.transform));
        }
    }

    /// <summary>
    /// Shown only when WinSession is above 1; the animation replays only when the text changes, as
    /// from "x2" to "x3".
    /// </summary>
    private void UpdateMultiplier()
    {
        m_miltiplier.SetActive(GameStatistics.WinSession > 1);
        if (m_miltiplier.GetComponent<Text>().text != "x" + GameStatistics.WinSession)
        {
            
            m_miltiplier.GetComponent<Text>().text = "x" + GameStatistics.WinSession;
            var animation = m_miltiplier.GetComponent<Animation>();
            animation.Play(animation.clip.name);
        }
    }

    /// <summary>
    /// Besides reporting the result, it writes the new best; a score only equal to the best is not
    /// a record.
    /// </summary>
    private bool CheckForNewRecord()
    {
        if (GameStatistics.BestScore < GameStatistics.Score)
        {
            GameStatistics.BestScore = GameStatistics.Score;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Alternates between the show and hide clips, which must exist on m_animation under these
    /// names.
    /// </summary>
    public void OnChangeShowingStateClick()
    {
        var animName = m_openSettings ? "HideSettingButtons" : "ShowSettingButtons";
        m_animation.Play(animName);
        m_openSettings = !m_openSettings;
    }

    /// <summary>
    /// Resets the settings panel to its collapsed look with an opaque button, spacing -400 and
    /// alpha 0, and clears m_openSettings so the next click plays the show animation.
    /// </summary>
    private void SetSettingsToDefaultView(bool value)
    {
        m_settingsButton.SetActive(value);
        var col = m_settingsButton.GetComponent<Image>().color;
        col.a = 1;
        m_settingsButton.GetComponent<Image>().color = col;
        m_settingButtons.GetComponent<VerticalLayoutGroup>().spacing = -400;
        m_settingButtons.GetComponent<CanvasGroup>().alpha = 0;
        m_openSettings = false;
    }

    /// <summary>
    /// Selects the progress display; the switches in ChangeState and UpdateRingText throw for any
    /// value outside these three.
    /// </summary>
    private enum Progress
    {
        Rings,
        Rectangles,
        RingsWithNumbers
    }
}
