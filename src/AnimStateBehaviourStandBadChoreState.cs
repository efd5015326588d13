using UnityEngine;

/// <summary>
/// On its animator state, calls the IAnimBehaviourStandBadChoreState object set on it.
/// </summary>
public class AnimStateBehaviourStandBadChoreState : StateMachineBehaviour
{
    public IAnimBehaviourStandBadChoreState m_Object;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (m_Object != null)
        {
            m_Object.StandBadChoreOnStateEnter();
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (m_Object != null)
        {
            m_Object.StandBadChoreOnStateExit();
        }
    }
}
