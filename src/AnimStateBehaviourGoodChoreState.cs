using UnityEngine;

/// <summary>
/// On its animator state, calls the IAnimBehaviourGoodChoreState object set on it.
/// </summary>
public class AnimStateBehaviourGoodChoreState : StateMachineBehaviour
{
    public IAnimBehaviourGoodChoreState m_Object;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (m_Object != null)
        {
            m_Object.GoodChoreOnStateEnter();
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (m_Object != null)
        {
            m_Object.GoodChoreOnStateExit();
        }
    }
}
