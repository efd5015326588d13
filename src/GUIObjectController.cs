/*
 * Tracks which GUI group holds this object: Activate claims and shows it only when it is unclaimed
 * or forced, and Deactivate hides it when it is unclaimed, asked by its holder, or forced.
 */
using UnityEngine;

public class GUIObjectController : MonoBehaviour
{
	private GUIController.C_GUIGroup m_User 			= null;
	
	public bool IsActive
	{
		get
		{
			return !( m_User == null );
		}
	}
	
	public void		Activate( GUIController.C_GUIGroup user, bool bForce = false )
	{
		if( !IsActive || bForce )
		{
			m_User = user;
			gameObject.SetActive( true );
		}
	}
	
	public void		Deactivate( GUIController.C_GUIGroup user, bool bForce = false )
	{
		if( !IsActive || user == m_User || bForce )
		{
			m_User = null;
			gameObject.SetActive( false );
		}
	}
}
