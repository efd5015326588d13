/*
 * Resets the object's tweens each time it is enabled.
 */
using UnityEngine;


public sealed class OnEnableTweenReset : TweenReset
{

    #region MonoBehaviour Overrides

    void OnEnable() { ResetTweens(); }

    #endregion

}
