using UnityEngine;

/// <summary>
/// On its animator state, calls the IAnimBehaviourTurnExitDoor object set on it.
/// </summary>
public class AnimStateBehaviourTurnExitDoor : StateMachineBehaviour
{
    public IAnimBehaviourTurnExitDoor m_Object;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (m_Object != null)
        {
            m_Object.TurnExitDoorOnStateEnter();
        }
    }
}
