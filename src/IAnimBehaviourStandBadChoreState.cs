/*
 * Bool callbacks for entering and exiting the standing bad chore animation state.
 */
using UnityEngine;

public interface IAnimBehaviourStandBadChoreState
{
    bool StandBadChoreOnStateEnter();

    bool StandBadChoreOnStateExit();
}
