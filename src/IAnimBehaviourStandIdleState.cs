/*
 * Single void callback run when the standing idle animation state is entered.
 */
using UnityEngine;

public interface IAnimBehaviourStandIdleState
{
    void StandIdleOnStateEnter();
}
