/*
 * Callbacks for entering and exiting a good chore animation state, each returning a bool.
 */
using UnityEngine;

public interface IAnimBehaviourGoodChoreState
{
    bool GoodChoreOnStateEnter();

    bool GoodChoreOnStateExit();
}
