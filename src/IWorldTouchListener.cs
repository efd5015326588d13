/*
 * Listener receiving a world touch together with the collider it hit.
 */
using UnityEngine;

public interface IWorldTouchListener
{
    void OnWorldTouch(MobileInput.C_TouchExtended exTouch, UnityEngine.Collider col);
}
