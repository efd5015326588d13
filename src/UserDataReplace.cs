/*
 * Links a UILabel to a user-data reference through GUILabelLink. When enabled, it also sends a
 * message carrying the new text whenever the reference's string form changes. The component stays
 * attached so that Update can compare each frame's value with the previous one.
 */
using UnityEngine;

public class UserDataReplace : MonoBehaviour
{
    #region Member Variables

    public UserDataDistributor.eUserDataType Type;
    public string Tag;
    public bool m_SendMessageOnChange = false;
    public string m_Message = "OnDataChange";

    private Ref m_Ref = null;
    private string m_PrevValue = string.Empty;

    #endregion

    #region MonoBehaviour Overrides

    void Awake()
    {
        var label = gameObject.GetComponent(typeof(UILabel)) as UILabel;
        if (label != null)
        {
            m_Ref = UserDataDistributor.GetRefOfType(Type);
            // Seeding the previous value here means no message is sent for the starting value.
            m_PrevValue = m_Ref.ToString();
            GUILabelLink.SetLink(Tag, m_Ref, label, false);
        }
        else
        {
            Debug.LogError("Cannot use UserDataReplace on a gameObject that does not use a UILabel link component.");
        }
    }
    void Update()
    {
        if (Application.isPlaying && m_SendMessageOnChange && m_Ref != null)
        {
            string value = m_Ref.ToString();
            if (m_PrevValue != value)
            {
                // Goes to components on this object; a missing receiver is not an error.
                this.SendMessage(m_Message, value, SendMessageOptions.DontRequireReceiver);
            }
            m_PrevValue = value;
        }
    }
    #endregion
}
