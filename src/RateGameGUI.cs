using UnityEngine;
using System.Collections;

public class RateGameGUI : MonoBehaviour
{
    [SerializeField]
    TrackingInfo m_RateGameTracker;

    private bool m_ShouldShowGUI;

    [SerializeField]
    private float m_ShowAfterXMinutes = 30f;

    [SerializeField]
    [Tooltip("The child with all the gui elements. This will be deactivated until it's wanted")]
    private GameObject m_GuiObject;

    private bool m_Started;

    #region MonoBehaviour Overrides

    void Awake()
    {
        if (m_GuiObject != null)
        {
            m_GuiObject.SetActive(false);
        }

        m_ShouldShowGUI = false;
    }

    void Start()
    {
        CharacterChooser.Instance.OnLeftCharacterChooser += EnteredWorld;
    }

    /// <summary>
    /// Unsubscribes itself after the first call, so the check runs once per entry into the world.
    /// </summary>
    private void EnteredWorld()
    {
        bool hasRatedTheGame = false;
        if (m_RateGameTracker != null)
        {
            TrackedData metric = PlayerStats.Instance.GetTrackedData(m_RateGameTracker);
            if (metric != null)
            {
                // Only allow showing UI if the type is considered unset
                hasRatedTheGame = metric.value > 0;
            }
        }

        // Any tracked value above zero counts as already rated. The object then removes itself and
        // no subscriptions are left behind.
        if (hasRatedTheGame)
        {
            // Since the player has already rated the game we don't need to do anything
            Destroy(gameObject);
        }
        else
        {
            //Wait until the player has played for a bit before showing the rate me GUI
            if (TutorialContext.Instance.State == TutorialContext.ETutorialState.BearFound)
            {
                StartCoroutine(BeginCountdownToRate());
            }
            else
            {
                TutorialContext.Instance.OnTutorialComplete += BeginCountdownToRateNoReturnType;
            }

            // The prompt can also appear later when the active info changes, once the countdown
            // has set the flag.
            InspectableObjectManager.OnActiveInfoChanged += EvaluateShouldShow;
        }

        CharacterChooser.Instance.OnLeftCharacterChooser -= EnteredWorld;
        m_Started = true;
    }

    /// <summary>
    /// Waits for the specified amount of time, then sets a flag that the GUI should be shown at the next available oppertunity.
    /// </summary>
    /// <returns></returns>
    private IEnumerator BeginCountdownToRate()
    {
        // The setting is in minutes, e.g. the default of 30 waits 1800 seconds. WaitForSeconds
        // uses scaled time, so pausing the game through timeScale stretches the wait.
        yield return new WaitForSeconds( m_ShowAfterXMinutes * 60f );

        m_ShouldShowGUI = true;

        EvaluateShouldShow();
    }

    private void BeginCountdownToRateNoReturnType()
    {
        StartCoroutine(BeginCountdownToRate());
    }

    /// <summary>
    /// Evaluates if the RateGame gui should be shown. We only want to show it when the player is picking a location to go to.
    /// </summary>
    private void EvaluateShouldShow()
    {
        if (!m_ShouldShowGUI)
        {
            return;
        }

        // Shows the prompt only while the active GUI group is the roaming one. Otherwise it waits
        // for the next active info change.
        if (GUIController.instance.activeIsRoaming && m_GuiObject != null )
        {
            m_GuiObject.SetActive(true);
        }
    }

    /// <summary>
    /// Closes down and destroys the RateGameGUI 
    /// </summary>
    private void Close()
    {

        if (TutorialContext.Instance != null)
        {
            TutorialContext.Instance.OnTutorialComplete -= BeginCountdownToRateNoReturnType;
        }
        InspectableObjectManager.OnActiveInfoChanged -= EvaluateShouldShow;

        Destroy(gameObject);
    }
    #endregion

    /// <summary>
    /// Shows the native rate App ui. Triggered by a message send from a UI button.
    /// </summary>
    private void MESSAGE_ShowRateApp()
    {
        GameServiceManager.Instance().ShowRateAppUI();
        if (m_RateGameTracker != null)
        {
            PlayerStats.Instance.IncreaseTrackableValue(m_RateGameTracker, 1);
        }

        Close();
    }

    /// <summary>
    /// Closes the RateGameGUI. Triggered by a message send from a UI button.
    /// </summary>
    private void MESSAGE_Close()
    {
        Close();
    }

}
