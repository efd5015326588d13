/*
 * Sends m_Message with the string m_Parameter to m_Receiver when a qualifying collider enters,
 * exits, or both, as chosen by m_OnEnter and m_OnExit. Both handlers apply the same filter. The
 * collider must be tagged "Bear" with m_RequiresBear set or "Child" with m_RequiresChild set. The
 * tutorial flags are then checked against the BearFound state.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class MessageTriggerString : MonoBehaviour
{
    public GameObject m_Receiver;
    public string m_Message;
    public string m_Parameter;
    public bool m_RequiresBear = false;
    public bool m_RequiresChild = false;
    public bool m_RequiresTutorial = false;
    public bool m_OnEnter = true;
    public bool m_OnExit = false;
    public bool m_AllowedInTutorial = false;

    void OnTriggerEnter( Collider other )
    {
		// Entering does nothing unless m_OnEnter is set, which is the default.
		if (m_OnEnter == false) return;
		
        if( other == null || m_Receiver == null )
            return;

		bool shouldTrigger = false;
        // check to see if the other object is something that can trigger this such as the child or the bear
        if( m_RequiresBear            && 
            other.tag == "Bear" )
        {
            shouldTrigger = true;
        }
        if( m_RequiresChild          && 
            other.tag == "Child" )
        {
            shouldTrigger = true;
        }
        
        // m_RequiresTutorial cancels the message while the state is BearFound.
        if( shouldTrigger                                           &&
            m_RequiresTutorial                                      &&
            TutorialContext.Instance.State == TutorialContext.ETutorialState.BearFound )
		{
			shouldTrigger = false;
		}
		
        // With both tutorial flags clear the message goes out only in BearFound;
        // m_AllowedInTutorial alone allows any state.
        if( shouldTrigger                                          && 
            !m_AllowedInTutorial                                    &&
            !m_RequiresTutorial                                     &&
            TutorialContext.Instance.State != TutorialContext.ETutorialState.BearFound)
        {
            shouldTrigger = false;
        }		
		
		if (shouldTrigger == true) 
		{
			m_Receiver.SendMessage( m_Message, m_Parameter, SendMessageOptions.DontRequireReceiver );
		}
    }
    
    void OnTriggerExit( Collider other )
    {
		// Exit messages are off by default; with both m_OnEnter and m_OnExit set, the same message
		// goes out on entering and on leaving.
		if (m_OnExit == false) return;
		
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
        
        if( shouldTrigger                                          &&
            m_RequiresTutorial                                     &&
            TutorialContext.Instance.State == TutorialContext.ETutorialState.BearFound )
		{
			shouldTrigger = false;
		}
        
		// Same tutorial filter as on entry, so the entry and exit messages are both sent only when
		// the state passes the filter at each moment.
		if( shouldTrigger                                           &&
            !m_AllowedInTutorial                                    &&	
            !m_RequiresTutorial                                     &&
            TutorialContext.Instance.State != TutorialContext.ETutorialState.BearFound)
        {
            shouldTrigger = false;
        }

		if (shouldTrigger == true)
		{
            m_Receiver.SendMessage( m_Message, m_Parameter, SendMessageOptions.DontRequireReceiver );
		}
    }
}
