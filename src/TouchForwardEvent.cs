using UnityEngine;

/// <summary>
/// Passes the touches its object receives on to a linked object, naming the object touched.
/// </summary>
public class TouchForwardEvent : MonoBehaviour
{
    public bool m_ForwardOnTouch = true;
    public GameObject m_LinkedTarget;

    void MESSAGE_OnTouch()
    {
        if (m_ForwardOnTouch && m_LinkedTarget != null)
        {
            m_LinkedTarget.SendMessage("MESSAGE_OnTouch", gameObject, SendMessageOptions.DontRequireReceiver);
        }
    }
}
