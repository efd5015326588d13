/*
 * Single bool callback for entering the turn exit door animation state.
 */
using UnityEngine;

public interface IAnimBehaviourTurnExitDoor
{
    bool TurnExitDoorOnStateEnter();
}
