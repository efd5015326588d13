using UnityEngine;

/// <summary>
/// On its animator state, calls the IAnimBehaviourStandGoodChoreState object set on it.
/// </summary>
public class AnimStateBehaviourStandGoodChoreState : StateMachineBehaviour
{
    public IAnimBehaviourStandGoodChoreState m_Object;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (m_Object != null)
        {
            m_Object.StandGoodChoreOnStateEnter();
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (m_Object != null)
        {
            m_Object.StandGoodChoreOnStateExit();
        }
    }
}
