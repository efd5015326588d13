/*
 * Bool callbacks for entering and exiting the standing good chore animation state.
 */
using UnityEngine;

public interface IAnimBehaviourStandGoodChoreState
{
	bool StandGoodChoreOnStateEnter();
	
	bool StandGoodChoreOnStateExit();
}
