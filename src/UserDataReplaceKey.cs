/*
 * At Start, links the UILabel to a user-data reference through GUILabelLink with the final flag
 * set, then removes itself; without a UILabel it logs an error and stays.
 */
using UnityEngine;

public class UserDataReplaceKey : MonoBehaviour
{
    #region Member Variables

    public UserDataDistributor.eUserDataType Type;
    public string Tag;

    #endregion

    #region MonoBehaviour Overrides

    void Start()
    {
        var label = gameObject.GetComponent<UILabel>();
        if (label != null)
        {
            GUILabelLink.SetLink(Tag, UserDataDistributor.GetRefOfType(Type), label, true);
            Destroy(this);
        }
        else
        {
            Debug.LogError("Cannot use UserDataReplaceKey on a gameObject that does not use a UILabel link component.");
        }
    }

    #endregion
}
