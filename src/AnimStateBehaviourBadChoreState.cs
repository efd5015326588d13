using UnityEngine;

/// <summary>
/// On its animator state, calls the IAnimBehaviourBadChoreState object set on it; a hook that
/// returns true is done with it, so the object is let go and a later use of the state (in another
/// activity) does not call it.
/// </summary>
public class AnimStateBehaviourBadChoreState : StateMachineBehaviour
{
    public IAnimBehaviourBadChoreState m_Object;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (m_Object != null && m_Object.BadChoreOnStateEnter())
        {
            m_Object = null;
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (m_Object != null && m_Object.BadChoreOnStateExit())
        {
            m_Object = null;
        }
    }
}
