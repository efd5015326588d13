using UnityEngine;

/// <summary>
/// On its animator state, calls the IAnimBehaviourBadChoreState object set on it.
/// </summary>
public class AnimStateBehaviourBadChoreState : StateMachineBehaviour
{
    public IAnimBehaviourBadChoreState m_Object;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (m_Object != null)
        {
            m_Object.BadChoreOnStateEnter();
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (m_Object != null)
        {
            m_Object.BadChoreOnStateExit();
        }
    }
}
