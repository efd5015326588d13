/*
 * Runs a tutorial in four stages that controls which inspections are allowed, which camera targets
 * and GUI groups are used, and which dialogue pop-ups play. The stage is saved in PlayerPrefs
 * under "TutorialState": Awake reads it back, Start checks whether full happiness unlocks the
 * cave, and inspecting the cave, dropping the scarf or debug messages move it on through SetState.
 * Other systems ask GetCameraTargetOverride, GetGUIGroupOverride and AllowInspection before
 * acting, and in BearFound most answers pass their input through unchanged. One pop-up sequence at
 * a time is held in m_CurrentPopUpSequence, ticked from Update and advanced by the dialogue stop
 * messages.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TutorialContext : MonoBehaviour
{
    private const string k_GroupHeaderCamTarget = "Camera Target";
    private const string k_GroupHeaderGUI = "GUI";

    /// <summary>
    /// Cached instance that the Instance getter fills the first time it is read.
    /// </summary>
    private static TutorialContext m_Instance = null;

    /// <summary>
    /// Stages in order of progress; the stored int is the enum value, so reordering members changes
    /// what saved data means.
    /// </summary>
    public enum ETutorialState
    {
        Active,
        UnlockCave,
        CaveUnlocked,
        BearFound
    }
    /// <summary>
    /// Starts as Active until Awake loads the saved stage.
    /// </summary>
    ETutorialState m_eState = ETutorialState.Active;

    #region Camera Target
    [GroupHeader(k_GroupHeaderCamTarget)]
    public CameraTarget m_CaveCameraTarget = null;
    [GroupHeader(k_GroupHeaderCamTarget)]
    public CameraTarget m_GiveScarfCameraTarget = null;
    [GroupHeader(k_GroupHeaderCamTarget)]
    public CameraTarget m_InCaveCameraTarget = null;

    [GroupHeader(k_GroupHeaderCamTarget)]
    public List<CameraTargetOverride> m_CameraTargetOverrides = new List<CameraTargetOverride>();
    #endregion

    [GroupHeader(k_GroupHeaderGUI)]
    public AudioClip m_TutorialMusic;
    /// <summary>
    /// Group names refused by AllowInspection in every stage except BearFound, which returns before
    /// this list is checked.
    /// </summary>
    public List<String> m_DisabledInspections = new List<String>();
    [GroupHeader(k_GroupHeaderGUI)]
    public List<GUIGroupOverride> m_GUIGroupOverrides = new List<GUIGroupOverride>();
    
    // Pop Ups
    #region Pop Ups
    public enum ETutorialDialogueEvent
    {
        Welcome = 		0,
        Navigation,
        CaveLocked,
        TickleLocked,
        CombLocked,
        ChaseLocked,
        BatheLocked,
        DressUpLocked,
        PawFound,
        Count
    }

    /// <summary>
    /// Loose pop-ups, matched either by m_InteractionName in AllowInspection or by m_Type PawFound
    /// in OnProgressChanged.
    /// </summary>
    public List<DialoguePopUp> m_DialoguePopUps = new List<DialoguePopUp>();
    [GroupHeader(k_GroupHeaderGUI)]
    public DialoguePopUpSequence m_ChaseUnlockedSequence = null;

    [GroupHeader(k_GroupHeaderGUI)]
    public DialoguePopUpSequence m_WelcomeTutorialSequence = null;
    [GroupHeader(k_GroupHeaderGUI)]
    public DialoguePopUpSequence m_BearRevealSequence = null;
    [GroupHeader(k_GroupHeaderGUI)]
    public DialoguePopUpSequence m_GiveBearScarfSequence = null;
    [GroupHeader(k_GroupHeaderGUI)]
    public DialoguePopUpSequence m_HubActivityTutorialSequence = null;
    #endregion

    [GroupHeader(k_GroupHeaderGUI)]
    public UILabel m_TutorialProgressLabel = null;
    [GroupHeader(k_GroupHeaderGUI)]
    public TutorialEndGameInfo m_EndGameMessage;

    [GroupHeader(k_GroupHeaderGUI)]
    public string m_BearFoundGUIGroup;

    public DragableObject m_ScarfObject = null;
    public GameObject m_BackpackObject = null;

    /// <summary>
    /// The loose pop-up player started last; it is stopped before another starts so that only one
    /// speaks at a time.
    /// </summary>
    DialoguePlayer m_LastPlayed = null;

    public AudioClip m_CaveIntroMusic = null;
    /// <summary>
    /// Lets StopCaveMusic fade back to the main music only after PlayCaveMusic actually started the
    /// cave intro.
    /// </summary>
    bool m_PlayingCaveIntroMusic = false;
    DialoguePopUpSequence m_CurrentPopUpSequence = null;

	CameraTargetController m_CameraTargetController = null;
	
	/// <summary>
	/// Paws needed: the denominator of the progress label and the base for the remaining count in
	/// the CaveLocked dialogue key.
	/// </summary>
	int m_TutorialTokenRequirement = 0;

    /// <summary>
    /// Removing before adding means a handler subscribed twice is still held once, so
    /// TriggerFoundBear calls it a single time.
    /// </summary>
    public event Action OnTutorialComplete
    {
        add
        {
            m_OnTutorialComplete -= value;
            m_OnTutorialComplete += value;
        }

        remove
        {
            m_OnTutorialComplete -= value;
        }
    }
    private Action m_OnTutorialComplete = null;

    public ETutorialState State
    {
        get { return m_eState; }
    }

    /// <summary>
    /// Finds an existing component in the scene, and if there is none adds one to the main camera's
    /// GameObject, so Camera.main must exist on first access.
    /// </summary>
    public static TutorialContext Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = GameObject.FindObjectOfType(typeof(TutorialContext)) as TutorialContext;

                if (m_Instance == null)
                {
                    m_Instance = Camera.main.gameObject.AddComponent<TutorialContext>();
                }
            }

            return m_Instance;
        }
    }

    // Use this for initialization
    void Awake()
    {
        // Kept for the start-target comparison in GetCameraTargetOverride and for queuing the
        // in-cave target in TutorialCaveBackToHub.
        m_CameraTargetController = Camera.main.GetComponent<CameraTargetController>();
        GetState();

        // A saved CaveUnlocked is loaded as UnlockCave, so after a restart the player has to
        // inspect Chore_Cave again to reach CaveUnlocked, which the bear reveal requires.
        if (m_eState == ETutorialState.CaveUnlocked)
        {
            SetState(ETutorialState.UnlockCave);
        }

		switch (m_eState)
		{
		case ETutorialState.Active:
			Debug.Log("ETutorialState : Active");
			break;
		case ETutorialState.UnlockCave:
			Debug.Log("ETutorialState : UnlockCave");
			break;
		case ETutorialState.CaveUnlocked:
			Debug.Log("ETutorialState : CaveUnlocked");
			break;
		case ETutorialState.BearFound:
			Debug.Log("ETutorialState : BearFound");
			break;
		}
    }

    void Start()
    {
        // Runs after Awake has loaded the stage, so the unlock check sees the saved stage as well
        // as the current happiness.
        CheckForCaveUnlock();
    }

    /// <summary>
    /// BearFound returns the target as it is. In UnlockCave with a secondary pet, every target
    /// except the controller's start target is redirected to the cave target. Otherwise the first
    /// list entry whose m_Target matches wins, and a null m_Override keeps the original target.
    /// </summary>
    public CameraTarget GetCameraTargetOverride(CameraTarget p_Target)
    {
        switch (m_eState)
        {
            case ETutorialState.BearFound:
                return p_Target;
            case ETutorialState.UnlockCave:
                if (PetManager.HasSecondaryPet && p_Target != m_CameraTargetController.m_StartTarget)
                {
                    return m_CaveCameraTarget;
                }
                break;
        }

        for (int i = 0; i < m_CameraTargetOverrides.Count; i++)
        {
            if (m_CameraTargetOverrides[i].m_Target == p_Target)
            {
                return m_CameraTargetOverrides[i].m_Override != null ? m_CameraTargetOverrides[i].m_Override : p_Target;
            }
        }

        return p_Target;
    }

    /// <summary>
    /// Returns the group as it is in BearFound. In UnlockCave or CaveUnlocked "Roaming" becomes
    /// "TutorialCaveFound", before BearFound "LocationCave" becomes "Empty", and other names use
    /// the first matching list entry. Example: in Active, "Roaming" skips the stage rules and falls
    /// to the list, coming back unchanged if nothing matches.
    /// </summary>
    public string GetGUIGroupOverride(string p_Group)
    {
        if (m_eState == ETutorialState.BearFound)
            return p_Group;

        if (m_eState == ETutorialState.CaveUnlocked || m_eState == ETutorialState.UnlockCave)
        {
            if (p_Group == "Roaming")
                return "TutorialCaveFound";
        }

        if (m_eState != ETutorialState.BearFound)
        {
            if (p_Group == "LocationCave")
                return "Empty";
        }

        for (int i = 0; i < m_GUIGroupOverrides.Count; i++)
        {
            if (m_GUIGroupOverrides[i].m_Group == p_Group)
            {
                return m_GUIGroupOverrides[i].m_Override != null ? m_GUIGroupOverrides[i].m_Override : p_Group;
            }
        }

        return p_Group;
    }

    int GetNumPawsFound()
    {
        return 0;
    }

    /// <summary>
    /// Checks run in order: an active group with m_LockOutInspection refuses in every stage;
    /// BearFound allows everything else; Chore_Cave is allowed in both cave stages; then the pop-up
    /// takeover lock, the disabled-group list, and finally any pop-up matching the interaction,
    /// which plays and refuses the inspection.
    /// </summary>
    public bool AllowInspection(string p_GroupName, string p_InteractionName)
    {
        if (GUIController.ActiveGroup != null && GUIController.ActiveGroup.m_LockOutInspection)
            return false;

        switch (m_eState)
        {
            case ETutorialState.BearFound:
                return true;
            case ETutorialState.CaveUnlocked:
                if (p_InteractionName == "Chore_Cave")
                {
                    return true;
                }
                break;
            case ETutorialState.UnlockCave:
                if (p_InteractionName == "Chore_Cave")
                {
                    // Inspecting the cave is the only path in this class from UnlockCave to
                    // CaveUnlocked, and the inspection is allowed at the same time.
                    SetState(ETutorialState.CaveUnlocked);
                    return true;
                }
                break;
        }

        // Refuses input while a pop-up sequence holds the PopUpTakeOver group.
        if (LockOutInput())
            return false;

        bool allowInspection = true;

        for (int i = 0; i < m_DisabledInspections.Count; i++)
        {
            if (p_GroupName == m_DisabledInspections[i])
            {
                allowInspection = false;
                break;
            }
        }

        if (!String.IsNullOrEmpty(p_InteractionName))
        {
            // The loop does not break, so every matching pop-up plays in turn, each stopping the
            // one before; the last match ends up as m_LastPlayed.
            for (int i = 0; i < m_DialoguePopUps.Count; i++)
            {
                if (m_DialoguePopUps[i].m_InteractionName == p_InteractionName)
                {
                    allowInspection = false;

                    DialoguePopUp popUp = m_DialoguePopUps[i];

                    if (popUp.m_UIElement != null)
                    {
                        if (m_LastPlayed != null)
                        {
                            m_LastPlayed.Stop(false);
                        }

                        String key = popUp.m_Dialogue.m_DialogueKey;

                        if (popUp.m_Type == ETutorialDialogueEvent.CaveLocked)
                        {
                            // CaveLocked pop-ups use the number of paws still missing: a
                            // requirement of 5 with 2 found gives the key "Tut_Find3Paws".
                            key = String.Format("Tut_Find{0}Paws", m_TutorialTokenRequirement - GetNumPawsFound());
                        }
                        
                        popUp.m_UIElement.Play(popUp.m_Dialogue, key);
                        m_LastPlayed = popUp.m_UIElement;
                    }
                }
            }
        }

        return allowInspection;
    }

    /// <summary>
    /// Ticks the running sequence and drops it once it has finished by itself, for example when its
    /// last timed pop-up runs out and PlayNext stops it.
    /// </summary>
    void Update()
    {
        if (m_CurrentPopUpSequence != null)
        {
            m_CurrentPopUpSequence.Update();

            if (!m_CurrentPopUpSequence.Playing)
            {
                m_CurrentPopUpSequence = null;
            }
        }
    }

    bool GetAllPawsFound()
    {
        return false;
    }

    /// <summary>
    /// Full happiness while Active, or a stage already at UnlockCave or CaveUnlocked, sets
    /// UnlockCave (so CaveUnlocked drops back) and hides both scarf and backpack. Every other case,
    /// BearFound included, hides the scarf and shows the backpack.
    /// </summary>
    public void CheckForCaveUnlock()
    {
        if ((State == ETutorialState.Active && PlayerStats.Instance.ActualHappiness >= PlayerStats.Instance.m_MaxHappiness) ||
            (State == ETutorialState.UnlockCave || State == ETutorialState.CaveUnlocked))
        {
            SetState(ETutorialState.UnlockCave);
            ShowCaveScarf(false);
            ShowCaveBackpack(false);
        }
        else
        {
            ShowCaveScarf(false);
            ShowCaveBackpack(true);
        }
    }

    /// <summary>
    /// Has no effect once BearFound. It refreshes the "found/required" label, and when at least one
    /// paw is found and a secondary pet exists it plays the PawFound pop-up with a key such as
    /// "Tut_Found2Paws".
    /// </summary>
    public void OnProgressChanged()
    {
        if (m_eState == ETutorialState.BearFound)
            return;

        int pawCount = GetNumPawsFound();

        if (m_TutorialProgressLabel != null)
        {
            m_TutorialProgressLabel.text = String.Format("{0}/{1}", pawCount, m_TutorialTokenRequirement);
        }

        if (pawCount > 0)
        {
            if (PetManager.HasSecondaryPet)
            {
                for (int i = 0; i < m_DialoguePopUps.Count;i++)
                {
                    if (m_DialoguePopUps[i].m_Type == ETutorialDialogueEvent.PawFound)
                    {
                        DialoguePopUp popUp = m_DialoguePopUps[i];

                        if (popUp.m_UIElement != null)
                        {
                            if (m_LastPlayed != null)
                            {
                                m_LastPlayed.Stop(false);
                            }

                            String key = String.Format("Tut_Found{0}Paws", pawCount);
                            popUp.m_UIElement.Play(popUp.m_Dialogue, key);
                            m_LastPlayed = popUp.m_UIElement;
                        }
                        // Only the first PawFound entry is used, even when its UI element is null.
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// A missing key or a stored Active goes through SetState, which writes the key and refreshes
    /// the label. Any other stored value is cast back to the enum without being written again.
    /// </summary>
    void GetState()
    {
        if (!PlayerPrefs.HasKey("TutorialState") || PlayerPrefs.GetInt("TutorialState") == (int)ETutorialState.Active)
        {
            SetState(ETutorialState.Active);
        }
        else
        {
            m_eState = (ETutorialState)PlayerPrefs.GetInt("TutorialState");
        }
    }

    /// <summary>
    /// Every stage change is also written to PlayerPrefs under "TutorialState", where GetState
    /// reads it on the next Awake.
    /// </summary>
    void SetState(ETutorialState p_eState)
    {
        m_eState = p_eState;
        PlayerPrefs.SetInt("TutorialState", (int)p_eState);

		if (m_eState != ETutorialState.BearFound)
		{
            if (m_TutorialProgressLabel != null && m_eState != ETutorialState.BearFound)
            {
                m_TutorialProgressLabel.text = String.Format("{0}/{1}", GetNumPawsFound(), m_TutorialTokenRequirement);
            }
        }
    }

    /// <summary>
    /// Resets both inputs of CheckForCaveUnlock, the happiness stat and the stored stage.
    /// </summary>
    public void Reset()
    {
        PlayerStats.Instance.ResetHappiness();
        SetState(ETutorialState.Active);
    }

    /// <summary>
    /// Debug hooks reached by message name; like Reset, they change the stored stage and stats.
    /// </summary>
    void MESSAGE_ResetTutorial()
    {
        Debug.Log("Resetting Tutorial - please restart the game");
        Reset();
    }

    void MESSAGE_SkipTutorial()
    {
        Debug.Log("Skipping tutorial - please restart the game");
        SetState(ETutorialState.BearFound);
        TriggerFoundBear();
    }

    void MESSAGE_GivePoints()
    {
        Debug.Log("Awarding 1000 points!");
        GameCredit.Instance.ChangeInGameCredit(1000);
    }

    /// <summary>
    /// Hiding first resets the draggable scarf. The component flag, the GameObject and its
    /// activation volume then all follow p_Visible together.
    /// </summary>
    public void ShowCaveScarf(bool p_Visible)
    {
        if (m_ScarfObject != null)
        {
            if (!p_Visible)
            {
                m_ScarfObject.Reset();
            }

            m_ScarfObject.Enabled = p_Visible;
            m_ScarfObject.gameObject.SetActive(p_Visible);
            if (m_ScarfObject.m_ActivationVolume != null)
            {
                m_ScarfObject.m_ActivationVolume.enabled = p_Visible;
            }
        }
    }

    public void ShowCaveBackpack(bool p_Visible)
    {
        if (m_BackpackObject != null)
        {
            m_BackpackObject.gameObject.SetActive(p_Visible);
        }
    }

    /// <summary>
    /// Saves BearFound, registers the achievement, makes the main pet sit wearing the scarf, and
    /// then notifies the completion subscribers. GiveBearScarf and MESSAGE_SkipTutorial both arrive
    /// here.
    /// </summary>
    public void TriggerFoundBear() 
    {
        SetState(ETutorialState.BearFound);

        // register Found Bear achievement
        {
            GameServiceManager.Instance().RegisterAchievementUnlocked(GameServiceIds.EAchievement.FindBear);
        }

        PetManager.MainPet.Controller.SetAnimFlag(PetController.eAnimFlag.Sit, true);
        PetManager.MainPet.HackAddScarf();
        if (m_OnTutorialComplete != null)
        {
            m_OnTutorialComplete();
        }
    }

    // External Message
    void MESSAGE_TriggerWelcomeTutorial()
    {
        // The welcome sequence plays only in Active and only when it is assigned.
        if (m_WelcomeTutorialSequence == null || State != ETutorialState.Active)
            return;

        if (m_TutorialMusic != null)
        {
            VolumeController.FadeTo(m_TutorialMusic, 0.01f);
        }

        PlayPopUpSequence(m_WelcomeTutorialSequence);
    }

    void MESSAGE_TriggerBearReveal()
    {
        // Requires the cave to have been inspected (CaveUnlocked). The scarf is shown here so that
        // it can be dragged to the bear, and dropping it leads to GiveBearScarf.
        if (m_eState != ETutorialState.CaveUnlocked)
            return;

        GUIController.SwitchToGroup("GiveBearScarf");

        PlayPopUpSequence(m_BearRevealSequence);

        ShowCaveBackpack(true);
        ShowCaveScarf(true);
    }

    /// <summary>
    /// The CaveUnlocked guard makes any later drop do nothing, because TriggerFoundBear has already
    /// moved the stage to BearFound. When this sequence ends, AdvanceDialogue fades the screen and
    /// returns to the hub.
    /// </summary>
    public void GiveBearScarf()
    {
        if (m_eState != ETutorialState.CaveUnlocked)
            return;

        TriggerFoundBear();

        PlayPopUpSequence(m_GiveBearScarfSequence);

        ShowCaveScarf(false);
        PlayerStats.Instance.ResetHappiness();
    }

    /// <summary>
    /// Only a drop of the scarf's own GameObject counts; drops of other objects are ignored.
    /// </summary>
    public void MESSAGE_OnDropped(GameObject p_Object)
    {
        if (m_ScarfObject != null && m_ScarfObject.gameObject == p_Object)
        {
            GiveBearScarf();
        }
    }

    /// <summary>
    /// Queues the in-cave target with default fade parameters, using Lerp when the target has
    /// m_TransitionTo and LerpNoMove when it does not, and then shows the bear-found GUI group.
    /// </summary>
    public void TutorialCaveBackToHub()
    {
        if (m_InCaveCameraTarget != null)
        {
            ScreenFade.ScreenFadeParams zeroDelay = new ScreenFade.ScreenFadeParams();

            m_CameraTargetController.QueueTarget(m_InCaveCameraTarget, zeroDelay, m_InCaveCameraTarget.m_TransitionTo == null ? CameraTargetController.ETransitionType.ETT_LerpNoMove : CameraTargetController.ETransitionType.ETT_Lerp);
        }

        GUIController.SwitchToGroup(m_BearFoundGUIGroup);
    }

    /// <summary>
    /// Does nothing unless a sequence is playing and its lockout has run out. It dismisses the
    /// current pop-up, plays the dismiss sound only for a press, and moves to the next pop-up; when
    /// there is no next one the sequence has already stopped and the reference is cleared.
    /// </summary>
    void AdvanceDialogue(bool p_FromPress)
    {
        if (m_CurrentPopUpSequence != null && m_CurrentPopUpSequence.Playing && !m_CurrentPopUpSequence.Locked)
        {
            if (m_CurrentPopUpSequence.Current.m_UIElement != null)
            {
                m_CurrentPopUpSequence.Current.m_UIElement.Dismiss();
            }
            if (p_FromPress && m_CurrentPopUpSequence.Current != null && m_CurrentPopUpSequence.Current.m_DismissAudioAsset != null)
            {
                m_CurrentPopUpSequence.Current.m_DismissAudioAsset.Play();
            }

            bool stop = !m_CurrentPopUpSequence.PlayNext();

            if (stop)
            {
                if (m_CurrentPopUpSequence == m_GiveBearScarfSequence)
                {
                    // Uses the in-cave target's fade settings, and TutorialCaveBackToHub runs as
                    // the callback once the fade completes.
                    ScreenFade.Instance.StartFadeWithCallback(m_InCaveCameraTarget.m_ScreenFade, TutorialCaveBackToHub);
                }
                m_CurrentPopUpSequence = null;
            }
        }
    }

    /// <summary>
    /// A press plays the pop-up's dismiss audio, while an automatic stop through
    /// MESSAGE_OnDialogueStop does not.
    /// </summary>
    public void MESSAGE_OnDialogueStopPress()
    {
        AdvanceDialogue(true);
    }

    public void MESSAGE_OnDialogueStop()
    {
        AdvanceDialogue(false);
    }

    /// <summary>
    /// Returns true while the PopUpTakeOver group is active, except when the current pop-up is a
    /// PawFound one, which leaves input open.
    /// </summary>
    public bool LockOutInput()
    {
        if (GUIController.ActiveGroup != null && GUIController.ActiveGroup.m_Name == "PopUpTakeOver")
        {
            if (m_CurrentPopUpSequence.Playing && m_CurrentPopUpSequence.Current.m_Type == ETutorialDialogueEvent.PawFound)
                return false;

            return true;
        }

        return false;
    }

    /// <summary>
    /// A non-empty sprite name is swapped for the head sprite of one of two known secondary pets.
    /// An empty or null name, no secondary pet, or any other pet name returns the input unchanged.
    /// </summary>
    public string GetTalkingHead(string p_SpriteName)
    {
        string spriteName = p_SpriteName;

        if (!string.IsNullOrEmpty(spriteName) &&
            PetManager.HasSecondaryPet)
        {
            if (PetManager.SecondaryPet.m_PetName == "Rosie")
            {
                spriteName = "BH_rosie_head";
            }
            else if (PetManager.SecondaryPet.m_PetName == "Max")
            {
                spriteName = "BH_max_head";
            }
        }

        return spriteName;
    }

    /// <summary>
    /// A null sequence is ignored. Otherwise any running sequence is stopped, which restores its
    /// saved GUI group, before the new one plays; then the last loose pop-up is stopped and, if
    /// nothing receives its stop, dismissed.
    /// </summary>
    public void PlayPopUpSequence(DialoguePopUpSequence p_Sequence)
    {
        if (p_Sequence == null)
            return;

        // Passing the sequence that is already running stops it and then restarts it from the
        // first pop-up.
        if (m_CurrentPopUpSequence != null)
        {
            m_CurrentPopUpSequence.Stop();
        }

        m_CurrentPopUpSequence = p_Sequence;
        m_CurrentPopUpSequence.Play();

        if (m_LastPlayed != null)
        {
            m_LastPlayed.Stop(false);

            if (!m_LastPlayed.HasOnStopReceiver)
            {
                m_LastPlayed.Dismiss();
            }
            m_LastPlayed = null;
        }
    }

    public void MESSAGE_PlayHubActivityTutorial()
    {
        PlayPopUpSequence(m_HubActivityTutorialSequence);
    }

    /// <summary>
    /// The string parameter is not read.
    /// </summary>
    public void PlayCaveMusic(String p_Null)
    {
        if (m_CaveIntroMusic != null)
        {
            m_PlayingCaveIntroMusic = true;
            VolumeController.FadeTo(m_CaveIntroMusic);
        }
    }

    public void StopCaveMusic(String p_Null)
    {
        if (m_CaveIntroMusic != null && m_PlayingCaveIntroMusic)
        {
            m_PlayingCaveIntroMusic = false;
            VolumeController.FadeToMain();
        }
    }

    #region CameraTargetOverride
    /// <summary>
    /// Pairs a camera target with its replacement for GetCameraTargetOverride.
    /// </summary>
    [System.Serializable]
    public class CameraTargetOverride
    {
        public CameraTarget m_Target = null;
        public CameraTarget m_Override = null;
    }
    #endregion
    
    #region GUIGroupOverride
    /// <summary>
    /// Pairs a GUI group name with its replacement for GetGUIGroupOverride.
    /// </summary>
    [System.Serializable]
    public class GUIGroupOverride
    {
        public string m_Group;
        public string m_Override;
    }
    #endregion

    #region DialoguePopUps
    /// <summary>
    /// m_LockOutTime is the number of seconds before the pop-up can be advanced and its continue
    /// graphic appears; m_Delay is the number of seconds before its UI element plays.
    /// </summary>
    [System.Serializable]
    public class DialoguePopUp
    {
        public ETutorialDialogueEvent m_Type;
        public DialoguePlayer m_UIElement;
        public GameObject m_ContinueGraphic = null;
        public string m_InteractionName;
        public AudioVariationAsset m_DismissAudioAsset;

        public DialoguePlayerAsset m_Dialogue;
        public float m_LockOutTime;
        public float m_Delay = 0;
    }

    /// <summary>
    /// Plays its pop-ups in order while the GUI is switched to PopUpTakeOver, and goes back to the
    /// group that was active before once it stops. Update handles the start delay, the lockout and
    /// automatic advance by duration.
    /// </summary>
    [System.Serializable]
    public class DialoguePopUpSequence
    {
        bool m_Playing;
        public bool Playing { get { return m_Playing; } }

        int m_CurrentIndex;
        float m_Time;

        float m_LockOutTime;
        /// <summary>
        /// While true, AdvanceDialogue ignores presses and stop messages.
        /// </summary>
        public bool Locked { get { return m_LockOutTime > 0; } }

        public List<DialoguePopUp> m_DialoguePopUps = new List<DialoguePopUp>();
        DialoguePlayer m_LastPlayed = null;
        float m_PlayDelay;

        GUIController.C_GUIGroup m_CurrentGUIGroup = null;

        /// <summary>
        /// Null once the index has passed the last pop-up.
        /// </summary>
        public DialoguePopUp Current { get { return m_CurrentIndex < m_DialoguePopUps.Count ? m_DialoguePopUps[m_CurrentIndex] : null; } }

        /// <summary>
        /// An empty list does nothing. The previous group is recorded only when the sequence is not
        /// already playing, so a restart never records PopUpTakeOver itself as the group to return
        /// to.
        /// </summary>
        public void Play()
        {
            if (m_DialoguePopUps.Count == 0)
                return;

            if (!m_Playing)
            {
                m_CurrentGUIGroup = GUIController.ActiveGroup;
                GUIController.SwitchToGroup("PopUpTakeOver");
            }

            m_CurrentIndex = 0;
            PlayCurrent();

            m_Playing = true;
        }

        /// <summary>
        /// An empty list does nothing. The GUI switches back only if the sequence was playing.
        /// </summary>
        public void Stop()
        {
            if (m_DialoguePopUps.Count == 0)
                return;

            if (m_Playing)
            {
                GUIController.SwitchToGroup(m_CurrentGUIGroup);
            }

            m_Playing = false;
            StopCurrent();
        }

        /// <summary>
        /// Example: with duration 3, lockout 1 and delay 0.5, the UI plays after 0.5 s, the
        /// continue graphic appears at 1 s, and the sequence advances at 3 s, because m_Time starts
        /// counting in PlayCurrent, during the delay.
        /// </summary>
        public void Update()
        {
            if (m_DialoguePopUps.Count == 0 || !m_Playing)
                return;

            if (m_PlayDelay > 0)
            {
                m_PlayDelay -= Time.deltaTime;

                if (m_PlayDelay <= 0)
                {
                    m_PlayDelay = 0;

                    if (m_CurrentIndex < m_DialoguePopUps.Count)
                    {
                        DialoguePopUp popUp = m_DialoguePopUps[m_CurrentIndex];

                        if (popUp.m_UIElement != null)
                        {
                            popUp.m_UIElement.Play(popUp.m_Dialogue);
                            m_LastPlayed = popUp.m_UIElement;
                        }
                    }
                }
            }

            if (m_CurrentIndex < m_DialoguePopUps.Count)
            {
                m_LockOutTime = Mathf.Max(m_LockOutTime - Time.deltaTime, 0);

                if (m_LockOutTime <= 0 && m_DialoguePopUps[m_CurrentIndex].m_ContinueGraphic)
                {
                    m_DialoguePopUps[m_CurrentIndex].m_ContinueGraphic.SetActive(true);
                }

                // A zero duration returns before the countdown, so the pop-up stays until
                // AdvanceDialogue moves on.
                if (m_DialoguePopUps[m_CurrentIndex].m_Dialogue.m_Duration == 0)
                    return;
            }

            m_Time -= Time.deltaTime;

            if (m_Time <= 0)
            {
                PlayNext();
            }
        }

        void StopCurrent()
        {
            if (m_LastPlayed != null)
            {
                m_LastPlayed.Stop(false);
            }
            m_Time = 0;
        }

        /// <summary>
        /// Resets the duration and lockout timers for the new index, and plays at once only when
        /// there is no delay; otherwise Update starts the UI element when the delay runs out.
        /// </summary>
        void PlayCurrent()
        {
            if (m_LastPlayed != null)
            {
                m_LastPlayed.Stop(false);
            }

            DialoguePopUp popUp = m_DialoguePopUps[m_CurrentIndex];

            m_Time = popUp.m_Dialogue.m_Duration;
            m_LockOutTime = popUp.m_LockOutTime;

            if (popUp.m_ContinueGraphic != null)
            {
                // The continue graphic is visible from the start only when there is no lockout.
                popUp.m_ContinueGraphic.SetActive(m_LockOutTime == 0);
            }

            m_PlayDelay = popUp.m_Delay;

            if (m_PlayDelay == 0)
            {
                if (popUp.m_UIElement != null)
                {
                    popUp.m_UIElement.Play(popUp.m_Dialogue);
                    m_LastPlayed = popUp.m_UIElement;
                }
            }
        }

        /// <summary>
        /// At the last index it stops the whole sequence and returns false: with three pop-ups,
        /// index 2 leads to Stop and false, while index 1 moves to 2 and returns true.
        /// </summary>
        public bool PlayNext()
        {
            StopCurrent();

            if (m_CurrentIndex >= m_DialoguePopUps.Count - 1)
            {
                Stop();
                return false;
            }

            m_CurrentIndex++;
            PlayCurrent();
            return true;
        }
    }
    #endregion

    #region EndGame Info
    /// <summary>
    /// Label targets for the end-game message; each setter does nothing when its label is
    /// unassigned.
    /// </summary>
    [System.Serializable]
    public class TutorialEndGameInfo
    {
        [Tooltip("The GUI group to activate")]
        public string m_GUIGroup;

        [SerializeField]
        private UILabel m_MessageLabel = null;
        [SerializeField]
        private UILabel m_CompletionLabel = null;

        public void SetMessage(string p_MessageKey)
        {
            if (m_MessageLabel != null)
            {
                m_MessageLabel.text = Localization.Localize(p_MessageKey);
            }
        }

        public void SetCompletion(int p_Current, int p_Max)
        {
            if (m_CompletionLabel != null)
            {
                m_CompletionLabel.text = String.Format("{0}/{1}", p_Current, p_Max);
            }
        }
    }
    #endregion
}
