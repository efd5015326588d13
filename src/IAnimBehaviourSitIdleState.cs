/*
 * Single void callback run when the sit idle animation state is entered.
 */
using UnityEngine;

public interface IAnimBehaviourSitIdleState
{
    void SitIdleOnStateEnter();
}
