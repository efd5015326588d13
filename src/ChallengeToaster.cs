/*
 * Shows queued challenge toasts one at a time through a four-state loop driven by Update: Hidden
 * pulls the next entry once the GUI is in its roaming group, TransitionToShow waits for the show
 * tweens, Showing counts down m_ShowDuration, and TransitionToHide waits for the hide tweens. The
 * push methods reactivate the GameObject, enqueue a toast and re-enable the component; when the
 * queue is empty in Hidden the component disables itself and deactivates the GameObject. Localized
 * header strings are fetched once in Start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public sealed class ChallengeToaster : MonoBehaviour
{
  private static ChallengeToaster m_Instance = null;

  [SerializeField]
  private UITweener[] m_ShowTweens = null;
  [SerializeField]
  private UITweener[] m_HideTweens = null;

  [SerializeField]
  private float m_ShowDuration = 2f;

  [SerializeField]
  private UISprite m_ChallengeSprite;
  [SerializeField]
  private UILabel m_ChallengeTitleLabel;
  [SerializeField]
  private UILabel m_ToasterTitleLabel;

  [SerializeField]
  private AudioVariationAsset m_OnToasterSfx;

  [SerializeField]
  [Localize("Toaster")]
  private string m_ChallengeCompleteLocKey = "Toaster_ChallengeComplete";
  [SerializeField]
  [Localize("Toaster")]
  private string m_ChallengeNearCompleteLocKey = "Toaster_ChallengeNearComplete";

  private Queue<ChallengeToastData> m_QueuedChallenges = null;

  private State m_State = State.Hidden;
  /// <summary>
  /// Seconds left on screen in real time; it stays positive from the moment a toast is dequeued
  /// until the countdown ends, which is what isShowing reports.
  /// </summary>
  private float m_ShowTimeRemaining = -1f;

  private string m_LocalisedChallengeComplete = null;
  private string m_LocalisedChallengeNearComplete = null;

  public static ChallengeToaster instance
  {
    get
    {
      if(m_Instance == null)
      {
        return m_Instance = FindObjectOfType<ChallengeToaster>();
      }
      return m_Instance;
    }
  }

  public bool isShowing
  {
    get
    {
      return m_ShowTimeRemaining > 0f;
    }
  }

  private void Awake()
  {
    m_QueuedChallenges = new Queue<ChallengeToastData>(4);
    // Registering here means instance is set before other Start calls, without the scene search in
    // the getter.
    m_Instance = this;
    for(int i = 0; i < m_ShowTweens.Length; i++)
    {
      m_ShowTweens[i].enabled = false;
    }
    for(int i = 0; i < m_HideTweens.Length; i++)
    {
      m_HideTweens[i].enabled = false;
    }
    m_State = State.Hidden;
  }

  private void Start()
  {
    m_LocalisedChallengeComplete = Localization.Localize(m_ChallengeCompleteLocKey);
    m_LocalisedChallengeNearComplete = Localization.Localize(m_ChallengeNearCompleteLocKey);
  }

  private void Update()
  {
    switch(m_State)
    {
      case State.Hidden:
        if(m_QueuedChallenges.Count > 0)
        {
          // While the GUI is not roaming the queue is left untouched and the check repeats each
          // frame, so queued toasts wait until roaming resumes.
          if(GUIController.instance.activeIsRoaming)
          {
            SetChallenge(m_QueuedChallenges.Dequeue());
            m_ShowTimeRemaining = m_ShowDuration;
            for(int i = 0; i < m_ShowTweens.Length; i++)
            {
              m_ShowTweens[i].Reset();
              m_ShowTweens[i].Play();
            }
            m_State = State.TransitionToShow;

            if(m_OnToasterSfx != null)
            {
              m_OnToasterSfx.Play();
            }
          }
        }
        else
        {
          enabled = false;
          Activate(false);
        }
        break;
      case State.TransitionToShow:
        for(int i = 0; i < m_ShowTweens.Length; i++)
        {
          // Returning exits Update for this frame, so the state only advances on a frame where
          // every show tween has turned itself off.
          if(m_ShowTweens[i].enabled == true) return;
        }
        m_State = State.Showing;
        break;
      case State.Showing:
        // Unscaled time keeps the countdown running when Time.timeScale is zero; with the default
        // 2 seconds at 60 frames per second it ends after about 120 frames.
        m_ShowTimeRemaining -= Time.unscaledDeltaTime;
        if(m_ShowTimeRemaining <= 0f)
        {
          for(int i = 0; i < m_HideTweens.Length; i++)
          {
            // Enabling the hide tweens starts them; the next state watches for all of them to turn
            // off again.
            m_HideTweens[i].enabled = true;
          }
          m_State = State.TransitionToHide;
        }
        break;
      case State.TransitionToHide:
        for(int i = 0; i < m_HideTweens.Length; i++)
        {
          if(m_HideTweens[i].enabled == true) return;
        }
        m_State = State.Hidden;
        break;
    }
  }

  private void SetChallenge(ChallengeToastData p_Data)
  {
    if(p_Data.m_Challenge != null)
    {
      if(m_ChallengeTitleLabel != null)
      {
        m_ChallengeTitleLabel.text = Localization.Localize(p_Data.m_Challenge.m_Key);
      }
      if(m_ChallengeSprite != null)
      {
        m_ChallengeSprite.spriteName = p_Data.m_Challenge.m_Icon;
      }
      if(m_ToasterTitleLabel != null)
      {
        // Any type other than Challenge_Complete gets the near-complete header.
        m_ToasterTitleLabel.text = p_Data.m_Type == ChallengeToastData.EType.Challenge_Complete ? m_LocalisedChallengeComplete : m_LocalisedChallengeNearComplete;
      }
    }
  }

  private void Activate(bool p_Active)
  {
    gameObject.SetActive(p_Active);
    // Zeroing the timer and resetting both tween sets leaves the toaster in its start pose for the
    // next activation.
    if(!p_Active)
    {
      m_ShowTimeRemaining = 0f;
      for(int i = 0; i < m_HideTweens.Length; i++)
      {
        m_HideTweens[i].Reset();
      }
      for(int i = 0; i < m_ShowTweens.Length; i++)
      {
        m_ShowTweens[i].Reset();
      }
    }
  }

  public void PushChallengeComplete(ChallengeObject p_Challenge)
  {
    if(gameObject.activeSelf == false)
    {
      Activate(true);
    }
    ChallengeToastData data = new ChallengeToastData();
    data.m_Challenge = p_Challenge;
    data.m_Type = ChallengeToastData.EType.Challenge_Complete;
    m_QueuedChallenges.Enqueue(data);
    // Re-enabling restarts Update, which may have switched itself off after emptying the queue.
    enabled = true;
  }

  public void PushChallengeNearlyComplete(ChallengeObject p_Challenge)
  {
    if(gameObject.activeSelf == false)
    {
      Activate(true);
    }
    ChallengeToastData data = new ChallengeToastData();
    data.m_Challenge = p_Challenge;
    data.m_Type = ChallengeToastData.EType.Challenge_NearlyComplete;
    m_QueuedChallenges.Enqueue(data);
    enabled = true;
  }

  public void Clear()
  {
    m_QueuedChallenges.Clear();
    m_State = State.Hidden;
  }

  private enum State
  {
    Hidden,
    TransitionToShow,
    Showing,
    TransitionToHide,
  }

  public struct ChallengeToastData
  {
    public enum EType
    {
      Challenge_Complete,
      Challenge_NearlyComplete,
    }

    public ChallengeObject m_Challenge;
    public EType m_Type;
  }
}
