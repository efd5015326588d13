using UnityEngine;

/// <summary>
/// On its animator state, calls the IAnimBehaviourStandHindScratchEar object set on it.
/// </summary>
public class AnimStateBehaviourStandHindScratchEar : StateMachineBehaviour
{
    public IAnimBehaviourStandHindScratchEar m_Object;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (m_Object != null)
        {
            m_Object.StandHindScratchEarOnStateEnter();
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (m_Object != null)
        {
            m_Object.StandHindScratchEarOnStateExit();
        }
    }
}
