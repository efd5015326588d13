/*
 * Plays or stops a particle system on request, initializing lazily so any entry point works even
 * before Unity calls Start.
 */
using UnityEngine;


public class ParticleTrigger : MonoBehaviour {
    /// <summary>
    /// Each string equals the name of one of the handler methods below.
    /// </summary>
    public static string ACTIVMSG = "MSG_Activate";
    public static string DEACTMSG = "MSG_Deactivate";
    public ParticleSystem m_ParticleSystem;
	public bool m_StartActive;
	public bool m_ActiveOnEnabled=false;
	bool m_bStarted;



	void Start () 
	{
		if(!m_bStarted)
		{
			// Set before Activate or Deactivate run, because both call Start while this flag is
			// false.
			m_bStarted=true;
			if(m_ParticleSystem==null)
				m_ParticleSystem=GetComponent<ParticleSystem>();
			if(m_ParticleSystem==null)
			{
				// With no particle system assigned or found, the component disables itself.
				enabled=false;
				return;
			}	
			if(m_StartActive)
				Activate();
			else
				Deactivate();
		}
	}	
	
	void OnEnable () 
	{
		if(m_ActiveOnEnabled)
			Activate();
	}
	void OnDisable () 
	{
		if(m_ActiveOnEnabled)
			Deactivate();
	}

	void MSG_Activate()
	{
		if(!m_bStarted)
			Start();	
		// Plays only when stopped, so repeated activation messages don't restart the effect.
		if(m_ParticleSystem!=null && !m_ParticleSystem.isPlaying)
			Activate();
	}

	void MSG_Deactivate()
	{
		if(!m_bStarted)
			Start();	
		if(m_ParticleSystem!=null && m_ParticleSystem.isPlaying)
			Deactivate();
	}


	void Activate()
	{
		if(!m_bStarted)
			Start();	
		if(m_ParticleSystem!=null)
			m_ParticleSystem.Play();
	}
		
	void Deactivate()
	{
		if(!m_bStarted)
			Start();	
		if(m_ParticleSystem!=null)
			m_ParticleSystem.Stop();
	}
}
