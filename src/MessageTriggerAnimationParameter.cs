/*
 * Sends m_Message with the serialized animation parameter to m_Receiver when a collider tagged
 * "Bear" or "Child" enters and the matching require flag is set. The tutorial flags then filter on
 * whether the tutorial state is BearFound. With m_RequiresTutorial set it fires only outside
 * BearFound. With neither tutorial flag set it fires only in BearFound. With only
 * m_AllowedInTutorial set it fires in any state.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class MessageTriggerAnimationParameter : MonoBehaviour
{
	public GameObject m_Receiver;
	public string m_Message;
	[SerializeField]
	private PetManager.AnimationParameterFloat m_Parameter;
    
    public bool m_RequiresBear = false;
    public bool m_RequiresChild = false;
    public bool m_RequiresTutorial = false;
    public bool m_AllowedInTutorial = false;
    
    void OnTriggerEnter( Collider other )
    {
        if( other == null || m_Receiver == null )
            return;
		
		bool shouldTrigger = false;

        // check to see if the other object is something that can trigger this such as the child or the bear
        if( m_RequiresBear           && 
            other.tag == "Bear" )
        {
            shouldTrigger = true;
        }
        if( m_RequiresChild          && 
            other.tag == "Child" )
        {
            shouldTrigger = true;
        }
        
        // TutorialContext is read only after a collider has qualified, because shouldTrigger is
        // tested first.
        if( shouldTrigger                                           &&
            m_RequiresTutorial                                      &&
            TutorialContext.Instance.State == TutorialContext.ETutorialState.BearFound )
		{
			shouldTrigger = false;
		}
		
        if( shouldTrigger                                          && 
            !m_AllowedInTutorial                                    &&
            !m_RequiresTutorial                                     &&
            TutorialContext.Instance.State != TutorialContext.ETutorialState.BearFound)
        {
            shouldTrigger = false;
        }

        if( shouldTrigger == true )
		{
			m_Receiver.SendMessage( m_Message, m_Parameter, SendMessageOptions.DontRequireReceiver );
		}
    }
}
