/*
 * Scene component that turns its world object on or off. When turning it on, it applies its fog
 * settings, unless their intensity is zero or below.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class RunnerWorld : MonoBehaviour {

	public GameObject m_WorldObject = null;
	public FogController.FogSettings m_FogSettings;

	public void InitWorld() 
	{
		if( m_WorldObject != null )
		{
			m_WorldObject.SetActive( true );
			
			if( m_FogSettings.m_Intensity > 0.0F )
			{
				FogController.Instance.Current = m_FogSettings;
			}
		}
	}

	public void DestroyWorld()
	{
		if( m_WorldObject != null )
		{
			m_WorldObject.SetActive( false );
		}
	}

	public void CleanUp()
	{
		if( m_WorldObject != null )
		{
			// Resets only the rotation; whether the object is active is left unchanged.
			m_WorldObject.transform.rotation = Quaternion.identity;
		}
	}
}
