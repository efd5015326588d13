/*
 * Counts a game-over total score up from zero to the active mini game's score. The static
 * Calculate reaches the registered instance and reads the target from
 * InspectableObjectManager.ActiveInfo. It then sets the tally rate and leaves the component
 * disabled. When the animation-finished methods are invoked, they reveal the multiplier label and
 * then the total label, and TotalScore_AnimFinished enables the component. Update then adds to the
 * score each frame, writes the rounded value into the localised text, plays a paced tick sound and
 * disables itself at the target.
 */
using UnityEngine;

public sealed class GUIScorePanel : MonoBehaviour
{
    /// <summary>
    /// Placeholder in the localised total-score text that is replaced with the current number.
    /// </summary>
    private const string k_ValueReplaceString = "<value>";

	private const string k_GroupHeaderGUI = "GUI";
	private const string k_GroupHeaderAudio = "Audio";
	private const string k_GroupHeaderSettings = "Settings";

    #region Member Methods

    // GUI
    [Localize("GameOver")]
	[GroupHeader("GUI")]
    [SerializeField] private string m_GameScoreKey = "GameOver_GameScore";

	[SerializeField]
	[GroupHeader("GUI")]
	[Localize("GameOver")]
	private string m_MultiplierKey = "GameOver_Multiplier";

	[GroupHeader("GUI")]
    [SerializeField][Localize("GameOver")] private string m_TotalScoreKey = "GameOver_TotalScore";
    [Localize("GameOver")]
	[GroupHeader("GUI")]
    [SerializeField] private string m_TotalScoreLabelKey = "GameOver_TotalScoreLabel";
	[SerializeField]
	[GroupHeader("GUI")]
    private UILabel m_GameScoreLabel = null;
	[SerializeField]
	[GroupHeader("GUI")]
    private UILabel m_ScoreMultiplier = null;
	[GroupHeader("GUI")]
    [SerializeField] private UILabel m_TotalScore = null;
	[SerializeField]
	[GroupHeader("GUI")]
    private UILabel m_TotalScoreLabel = null;
	[SerializeField]
	[GroupHeader("GUI")]
	private DayBarController m_DayBarController = null;
    /// <summary>
    /// Localised strings cached by Awake; the total-score string is the template for the
    /// placeholder.
    /// </summary>
    private string m_Loc_GameScore = null;
    private string m_Loc_Multiplier = null;
    private string m_Loc_TotalScore = null;
    private string m_Loc_TotalScoreLabel = null;

    /// <summary>
    /// Points per second set by _Calculate, e.g. a score of 600 over 3 seconds gives 200.
    /// </summary>
    private float m_TallyRate = 0.0f;
    private int m_TargetTotalScore = 0;
    private float m_CurrentScore = 0.0f;

    [GroupHeader("Settings")]
    [SerializeField] private float m_TimeToTally = 3.0f;
    [GroupHeader("Settings")]
    [SerializeField] private float m_AudioTicksPerSecond = 24.0f;
    [SerializeField] [Tooltip("The SFX to play whenever the 'Score' value displayed changes")]
    [GroupHeader("Audio")]
    private AudioVariationAsset m_ScoreChangeSfx = null;
    /// <summary>
    /// Countdown to the next tick sound; _Calculate sets it to 0, so the first counting frame plays
    /// a tick.
    /// </summary>
    float m_TimeToTick = 0.0f;

    #endregion

    #region Member Properties

    private static GUIScorePanel s_Instance = null;
    public static GUIScorePanel Instance
    {
        get
        {
            return s_Instance;
        }
        // Assigning the instance also runs its Awake, which re-caches the localised text and
        // resets the labels.
        set
        {
            s_Instance = value;
            if (s_Instance != null)
                s_Instance.Awake();
        }
    }

    #endregion

    #region MonoBehaviour Overrides

    void Awake()
    {
        // Each Awake claims the static slot, so the most recently awakened panel is the one
        // Calculate drives.
        s_Instance = this;

        // Cache localised text
        m_Loc_GameScore = Localization.Localize(m_GameScoreKey);
        m_Loc_Multiplier = Localization.Localize(m_MultiplierKey);
        m_Loc_TotalScore = Localization.Localize(m_TotalScoreKey);
        m_Loc_TotalScoreLabel = Localization.Localize(m_TotalScoreLabelKey);

        if (m_TotalScoreLabel != null)
            m_TotalScoreLabel.text = m_Loc_TotalScoreLabel;
        if (m_TotalScore != null)
            m_TotalScore.text = Mathf.RoundToInt(0.0f).ToString();

    }
    void Update()
    {
        m_CurrentScore += Time.deltaTime * m_TallyRate;
        // Clamping to the target and disabling ends the count; a target of 0 ends it on the first
        // frame.
        if (m_CurrentScore >= m_TargetTotalScore)
        {
            m_CurrentScore = m_TargetTotalScore;
            this.enabled = false;
        }

        // Requires m_TotalScore to be assigned whenever the component is enabled.
        m_TotalScore.text = m_Loc_TotalScore.Replace(k_ValueReplaceString, Mathf.RoundToInt(m_CurrentScore).ToString());
        if (m_ScoreChangeSfx)
        {
            // A rate of zero plays the sound on every frame instead of spacing it out.
            if (m_AudioTicksPerSecond == 0.0f)
            {
                m_ScoreChangeSfx.Play();
            }
            else
            {
                m_TimeToTick -= Time.deltaTime;
                if (m_TimeToTick <= 0.0f)
                {
                    // At 24 ticks per second a tick plays about every 0.042 seconds, and frames in
                    // between only count down.
                    m_TimeToTick = 1.0f / m_AudioTicksPerSecond;
                    m_ScoreChangeSfx.Play();
                }
            }
        }
    }

    #endregion

    #region Public Methods

    private void _Calculate()
    {
        MiniGameInfo gameInfo = null;
        // Proceeds only when the cast of the active info yields a MiniGameInfo.
        if (gameInfo = InspectableObjectManager.ActiveInfo as MiniGameInfo)
        {
            m_CurrentScore = 0.0f;
            m_TargetTotalScore = gameInfo.Score;

            if (m_TotalScore != null)
                m_TotalScore.text = m_Loc_TotalScore.Replace(k_ValueReplaceString, m_CurrentScore.ToString());

            // The int target divided by the float time gives a float rate: 600 / 3 = 200.
            m_TallyRate = m_TargetTotalScore / m_TimeToTally;

            m_TimeToTick = 0.0f;
            // The count stays paused until TotalScore_AnimFinished enables the component.
            this.enabled = false;
        }
    }

    public static void Calculate()
    {
        // Does nothing without a registered instance or active info.
        if (s_Instance == null)
            return;

        if (InspectableObjectManager.ActiveInfo == null)
            return;

        s_Instance._Calculate();
    }

    /// <summary>
    /// Restarts the game-score label's tweens, if it has a TweenReset, and refreshes the day bar's
    /// happiness.
    /// </summary>
    void InPlace_AnimFinished()
    {
        if (m_GameScoreLabel != null)
        {
            var tweenReset = m_GameScoreLabel.GetComponent(typeof(TweenReset)) as TweenReset;
            if (tweenReset)
            {
                tweenReset.ResetTweens();
            }
        }
        if (m_DayBarController != null)
        {
            m_DayBarController.UpdateHappiness();
        }
    }

    void GameScore_AnimFinished()
    {
          
        // Each finished animation reveals the next label in the chain.
        if (m_ScoreMultiplier != null)
            m_ScoreMultiplier.gameObject.SetActive(true);
    }

    void Multiplier_AnimFinished()
    {
        if (m_TotalScore != null)
            m_TotalScore.gameObject.SetActive(true);
    }

    void TotalScore_AnimFinished()
    {
        // Enabling lets Update start the count-up.
        this.enabled = true;
    }

    #endregion
}
