using UnityEngine;

/// <summary>
/// On its animator state, calls the IAnimBehaviourStandIdleState object set on it.
/// </summary>
public class AnimStateBehaviourStandIdle : StateMachineBehaviour
{
    public IAnimBehaviourStandIdleState m_Object;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (m_Object != null)
        {
            m_Object.StandIdleOnStateEnter();
        }
    }
}
