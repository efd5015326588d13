/*
 * Single void callback run when the standing hind idle state is entered.
 */
using UnityEngine;

public interface IAnimBehaviourStandHindIdleState
{
    void StandHindIdleOnStateEnter();
}
