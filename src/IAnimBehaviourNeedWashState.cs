/*
 * Single void callback run when the need wash animation state exits.
 */
using UnityEngine;

public interface IAnimBehaviourNeedWashState
{
    void NeedWashOnStateExit();
}
