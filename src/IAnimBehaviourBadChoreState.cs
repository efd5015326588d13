/*
 * Callbacks for entering and exiting a bad chore animation state, each returning a bool.
 */
using UnityEngine;

public interface IAnimBehaviourBadChoreState
{
    bool BadChoreOnStateEnter();

    bool BadChoreOnStateExit();
}
