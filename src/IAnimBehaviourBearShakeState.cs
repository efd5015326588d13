/*
 * Callbacks for entering and exiting a bear shake animation state, both returning bools.
 */
using UnityEngine;

public interface IAnimBehaviourBearShakeState
{
    bool BearShakeOnStateEnter();
    bool BearShakeOnStateExit();
}
