/*
 * Loaded once from Resources, this asset holds the ChallengeObject list and answers lookups by
 * key, key hash and progress. Load loads each challenge and subscribes to two events: leaving the
 * character chooser pushes a nearly-complete toast, and connecting to the game service re-reports
 * every finished challenge marked for an achievement. Each Load call adds those subscriptions
 * again.
 */
using UnityEngine;

public sealed class GameChallenges : ScriptableObject
{
  public const int kDailyDayCountMask = 31;
  public const int kDailyDayCountOffset = 5;

  public ChallengeObject[] m_Actions = new ChallengeObject[0];

  public TrackingInfo[] m_TrackedInfo = new TrackingInfo[0];

  private static GameChallenges m_Instance = null;
  public static GameChallenges instance
  {
    get
    {
      if (m_Instance != null) 
        return m_Instance;
      else 
        return m_Instance = Resources.Load<GameChallenges>("BearHuntChallenges");
    }
  }

  /// <summary>
  /// Linear scan returning the first match; -1 when no key matches, including on an empty array.
  /// </summary>
  public int FindKeyIndex(string p_Key)
  {
    for(int i = 0; i < m_Actions.Length; i++)
    {
      if(m_Actions[i].m_Key == p_Key)
      {
        return i;
      }
    }
    return -1;
  }

  public ChallengeObject FindByKey(string p_Key)
  {
    for(int i = 0; i < m_Actions.Length; i++)
    {
      if(m_Actions[i].m_Key == p_Key)
      {
        return m_Actions[i];
      }
    }
    return null;
  }

  public ChallengeObject FindByKeyHash(int p_KeyHash)
  {
    for(int i = 0; i < m_Actions.Length; i++)
    {
      // Matching on string hashes means two keys with equal hashes resolve to the earlier entry.
      if(m_Actions[i].m_Key.GetHashCode() == p_KeyHash)
      {
        return m_Actions[i];
      }
    }
    return null;
  }

  public float GetTotalCompletion()
  {
    int divisor = m_Actions.Length;
    float result = 0f;
    for(int i = divisor-1; i >= 0; --i) // Sum the amount each ChallengeObject is complete ranging from 0-1.
    {
      if(!m_Actions[i].m_IsHidden)
        result += m_Actions[i].progress;
      else
        divisor--;
    }
    // Hidden entries leave both sum and count; for example progress 1 and 0.5 visible plus one
    // hidden gives 1.5 / 2 = 0.75. With every entry hidden this divides 0 by 0 and returns NaN.
    return result / divisor;
  }

  public ChallengeObject GetNearestCompletion()
  {
    float mostComplete = 0f;
    ChallengeObject result = null;
    for(int i = 0; i < m_Actions.Length; i++) // Get the largest completed ChallengeObject that's completed between 1-.01.
    {
      if(!m_Actions[i].m_IsHidden)
      {
        float progress = m_Actions[i].progress;
        // Finished challenges are skipped, and the strict comparison starting from zero means
        // zero-progress entries never win and ties keep the earlier one.
        if(progress == 1f)
          continue;
        else if(mostComplete < progress)
        {
          mostComplete = progress;
          result = m_Actions[i];
        }
      }
    }
    return result;
  }

  public void Load()
  {
    for(int i = 0; i < m_Actions.Length; i++)
    {
      m_Actions[i].Load();
    }
    CharacterChooser.Instance.OnLeftCharacterChooser += PushNearestCompletionToaster;
    GameServiceManager.Instance().OnConnectionStatusChanged += OnConnectionStatusUpdate;
  }

  void OnConnectionStatusUpdate(GameServiceManager.EConnectStatus p_ConnectionStatus)
  {
    if (p_ConnectionStatus == GameServiceManager.EConnectStatus.Connected)
    {
      GrantAchievementsToUser();
    }
  }

  void GrantAchievementsToUser()
  {
    for(int i = 0; i < m_Actions.Length; i++)
    {
      var challenge = m_Actions[i];
      if(!challenge.m_AwardAchievement)
        continue;
      float progress = m_Actions[i].progress;
      // Exact equality with 1 means only progress that reaches 1 exactly is reported.
      if(progress == 1f)
      {
        GameServiceManager.Instance().RegisterAchievementUnlocked(challenge.m_Achievement);
      }
    }
  }

  void PushNearestCompletionToaster()
  {
    if(TutorialContext.Instance.State == TutorialContext.ETutorialState.BearFound) // Once the player has found a bear the first time they should no longer see this toaster.
    {
      ChallengeObject nearestCompletion = GetNearestCompletion();
      if(nearestCompletion != null)
      {
        ChallengeToaster.instance.PushChallengeNearlyComplete(nearestCompletion);
      }
    }
  }
}
