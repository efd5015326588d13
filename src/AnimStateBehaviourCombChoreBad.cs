using UnityEngine;

/// <summary>
/// On its animator state, calls the IAnimBehaviourCombChoreBadState object set on it.
/// </summary>
public class AnimStateBehaviourCombChoreBad : StateMachineBehaviour
{
    public IAnimBehaviourCombChoreBadState m_Object;

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (m_Object != null)
        {
            m_Object.CombChoreBadOnStateExit();
        }
    }
}
