using UnityEngine;

/// <summary>
/// On its animator state, calls the IAnimBehaviourBearShakeState object set on it.
/// </summary>
public class AnimStateBehaviourBearShakeState : StateMachineBehaviour
{
    public IAnimBehaviourBearShakeState m_Object;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (m_Object != null)
        {
            m_Object.BearShakeOnStateEnter();
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (m_Object != null)
        {
            m_Object.BearShakeOnStateExit();
        }
    }
}
