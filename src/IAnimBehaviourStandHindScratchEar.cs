using UnityEngine;

//An interface that is used in AnimBehaviour/StateMachine that allows easier calling of functions from the Character object
//on state enter and exit
public interface IAnimBehaviourStandHindScratchEar
{
    /// <summary>
    /// Exit is declared before enter here; implementers must supply both.
    /// </summary>
    bool StandHindScratchEarOnStateExit();

    bool StandHindScratchEarOnStateEnter();
}
