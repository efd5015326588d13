using UnityEngine;

/// <summary>
/// On its animator state, calls the IAnimBehaviourNeedWashState object set on it.
/// </summary>
public class AnimStateBehaviourNeedWashState : StateMachineBehaviour
{
    public IAnimBehaviourNeedWashState m_Object;

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (m_Object != null)
        {
            m_Object.NeedWashOnStateExit();
        }
    }
}
