/*
 * Single bool callback for exiting the bad comb chore animation state.
 */
using UnityEngine;

public interface IAnimBehaviourCombChoreBadState
{
    bool CombChoreBadOnStateExit();
}
