/*
 * Sends m_Message with the float m_Parameter to m_Receiver when a qualifying collider enters: one
 * tagged "Bear" with m_RequiresBear set, or one tagged "Child" with m_RequiresChild set.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class MessageTriggerFloat : MonoBehaviour
{
    public GameObject m_Receiver;
    public string m_Message;
    public float m_Parameter;
    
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
        if( m_RequiresBear && 
            other.tag == "Bear" )
        {
            shouldTrigger = true;
        }
        if( m_RequiresChild && 
            other.tag == "Child" )
        {
            shouldTrigger = true;
        }
        
        // With m_RequiresTutorial set, a qualifying entry is cancelled while the tutorial state is
        // BearFound.
        if( shouldTrigger     	                                   &&
            m_RequiresTutorial                                      &&
            TutorialContext.Instance.State == TutorialContext.ETutorialState.BearFound )
		{
			shouldTrigger = false;
		}
		
        // With neither tutorial flag set, entries count only in the BearFound state;
        // m_AllowedInTutorial alone lets them through in any state.
        if( shouldTrigger                                          && 
            !m_AllowedInTutorial                                    &&
            !m_RequiresTutorial                                     &&
            TutorialContext.Instance.State != TutorialContext.ETutorialState.BearFound)
        {
            shouldTrigger = false;
        }
        
		// E.g. a child entering in BearFound with only m_RequiresChild set sends the message.
		if (shouldTrigger == true)
		{
            m_Receiver.SendMessage( m_Message, m_Parameter, SendMessageOptions.DontRequireReceiver );
		}
    }
}
