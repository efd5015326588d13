/*
 * Holds challenge icons, markers and a challenge audio asset, and gates interactions behind
 * unlocks: CanInteract checks the chase unlock in PlayerStats, and ShowLockedInfo switches the GUI
 * to m_ChallengeGUI and plays the challenge audio. A single instance is reached through Instance,
 * which finds an existing manager in the scene or adds one to the main camera. Per-interaction
 * lock data lives in ChallengeState, kept here only for the chase interaction.
 */
using UnityEngine;

public class ChallengeManager : MonoBehaviour
{
  public AudioVariationAsset    m_ChallengeAudio;
  public string                 m_ChallengeGUI     = null;
  
  public UISprite               m_IconRockPool     = null;
  public UIFollowTarget         m_MarkerRockPool   = null; 
  public UISprite               m_IconBathe        = null;
  public UIFollowTarget         m_MarkerBathe      = null; 
  public UISprite               m_IconComb         = null;
  public UIFollowTarget         m_MarkerComb       = null; 
  public UISprite               m_IconSwat         = null;
  public UIFollowTarget         m_MarkerSwat       = null;
  public UISprite               m_IconDressUp      = null;
  public UIFollowTarget         m_MarkerDressUp    = null; 

  public UISprite               m_IconGrassyFields = null;
  public UIFollowTarget         m_MarkerGrassyFields = null;

  public UISprite               m_IconSpookyForest = null;
  public UIFollowTarget         m_MarkerSpookyForest = null;

  public UIFollowTarget         m_MarkerCave       = null; 

  [System.Serializable]
  public class ChallengeState
  {
    public System.DateTime      m_LockTime;
    public InteractionType      m_LockedInteraction;

    public InteractionType      m_RequiredInteraction;
    public ActionType           m_RequiredActionType;
    public float                m_RequiredActionValue;
    public string               m_RequiredActionValueName;

    /// <summary>
    /// Compares m_LockTime with the current UTC time: a lock time of now or earlier gives true, a
    /// later one gives false. An unset DateTime lies in the past, so a fresh state reads as locked.
    /// </summary>
    public bool Locked 
    {
      get
      {
        double deltaSeconds = (m_LockTime - System.DateTime.UtcNow).TotalSeconds;
        if(deltaSeconds <= 0.0)
          return true;

        return false;
      }
    }
  };

  ChallengeState              m_ChaseInteractionChallenge = new ChallengeState();

  [System.Serializable]
  public enum ActionType
  {
    Play,
    Collect,
    Equip,
    Max,
  }

  [System.Serializable]
  public enum InteractionType
  {
    None,
    Chase,
    LeafGrab,
    BugHunt,
    DressUp,
    BeeSwat,
    Comb,
    TreasureHunt,
    Bathe,
    Max,
  }

  private static ChallengeManager m_Instance = null;
  /// <summary>
  /// Lazily resolves the singleton: the cached field first, then a scene search, and only if none
  /// exists a new component on the main camera's GameObject, which needs a main camera to be
  /// present.
  /// </summary>
  public static ChallengeManager Instance
  {
    get 
    { 
      if(m_Instance == null)
      {
        m_Instance = FindObjectOfType<ChallengeManager>();

        if(m_Instance == null)
        {
          m_Instance = Camera.main.gameObject.AddComponent<ChallengeManager>();
        }
      }
      return m_Instance; 
    }
  }

  // Use this for initialization
  void Start()
  {
  }

  /// <summary>
  /// Only Chase is gated; any other type logs a message and falls through to true, so unhandled
  /// interactions are allowed.
  /// </summary>
  public bool CanInteract(InteractionType p_Type)
  {
    switch(p_Type)
    {
      case InteractionType.Chase:         return PlayerStats.Instance.ChaseUnlocked == true;
      default:                            Debug.Log("ChallengeManager::CanInteract - Invalid interation type requested!"); break;
    }
    return true;
  }

  public void ShowLockedInfo(InteractionType p_Type)
  {
    GUIController.SwitchToGroup(m_ChallengeGUI);
    if(m_ChallengeAudio != null)
    {
      m_ChallengeAudio.Play();
    }

    InteractionType createChallenge = InteractionType.None;
    switch(p_Type)
    {
      case InteractionType.Chase:         
      {
        if(m_ChaseInteractionChallenge != null) createChallenge = m_ChaseInteractionChallenge.m_RequiredInteraction;
      }
      break;
      default:
      {
      }
      break;
    }
  }

  public void MESSAGE_DisableDailyChallenge()
  {
  }

  public void MESSAGE_EnableDailyChallenge()
  {
  }

  private void SaveChallenge(InteractionType p_Type)
  {
  }

  private void LoadChallenge(InteractionType p_Type)
  {
  }

  private void RefreshChallenge(InteractionType p_Type)
  {
  }

  public void MarkChallengeComplete(InteractionType p_Type)
  {
  }
}
