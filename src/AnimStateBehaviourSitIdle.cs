using UnityEngine;

/// <summary>
/// On its animator state, calls the IAnimBehaviourSitIdleState object set on it.
/// </summary>
public class AnimStateBehaviourSitIdle : StateMachineBehaviour
{
    public IAnimBehaviourSitIdleState m_Object;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (m_Object != null)
        {
            m_Object.SitIdleOnStateEnter();
        }
    }
}
