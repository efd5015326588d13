/*
 * At Awake, binds the UISlider to a user-data reference through GUISliderLink and removes itself.
 * If the reference is not an IFRef<float>, the cast yields null, SetLink returns false and the
 * slider stays unlinked.
 */
using UnityEngine;

public class UserDataReplaceSlider : MonoBehaviour
{

    #region Member Variables

    public UserDataDistributor.eUserDataType Type;

    #endregion

    #region MonoBehaviour Overrides

    void Awake()
    {
        var slider = gameObject.GetComponent(typeof(UISlider)) as UISlider;
        if (slider != null)
        {
            GUISliderLink.SetLink(UserDataDistributor.GetRefOfType(Type) as IFRef<float>, slider);
            Destroy(this);
        }
        else
        {
            Debug.LogError("Cannot use UserDataReplaceSlider on a gameObject that does not use a UISlider link component.");
        }
    }

    #endregion
}
