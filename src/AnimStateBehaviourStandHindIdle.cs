using UnityEngine;

/// <summary>
/// On its animator state, calls the IAnimBehaviourStandHindIdleState object set on it.
/// </summary>
public class AnimStateBehaviourStandHindIdle : StateMachineBehaviour
{
    public IAnimBehaviourStandHindIdleState m_Object;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (m_Object != null)
        {
            m_Object.StandHindIdleOnStateEnter();
        }
    }
}
