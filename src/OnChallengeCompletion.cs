/*
 * Subscribes in Awake to its challenge's progress changes and, when progress is exactly 1 and
 * PetManager.HasSecondaryPet is true, sends m_Message with the challenge as argument to
 * m_Listener, or to its own GameObject when no listener is set. DontRequireReceiver keeps a
 * missing handler from raising an error.
 */
using UnityEngine;

public sealed class OnChallengeCompletion : MonoBehaviour
{
  private const string k_ListenerGroup = "Completion Messaging";

  [SerializeField][GroupHeader("Target")]
  private ChallengeObject m_Challenge;
  [SerializeField][GroupHeader(k_ListenerGroup), Tooltip("The object to send the message to upon completion. If left empty, the message will be sent to itself")]
  private GameObject m_Listener;
  [SerializeField][Tooltip("The message to send to the listener (if set) or this components gameObject"), GroupHeader(k_ListenerGroup)]
  private string m_Message;

  private void Awake()
  {
    if(m_Challenge != null)
    {
      m_Challenge.OnProgressChange += ChallengeProgressChanged;
    }
  }

  private void ChallengeProgressChanged()
  {
    if(m_Challenge != null && PetManager.HasSecondaryPet && m_Challenge.progress == 1f)
    {
      if(m_Listener != null)
      {
        m_Listener.SendMessage(m_Message, m_Challenge, SendMessageOptions.DontRequireReceiver);
      }
      else
      {
        gameObject.SendMessage(m_Message, m_Challenge, SendMessageOptions.DontRequireReceiver);
      }
    }
  }
}
