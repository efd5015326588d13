using UnityEngine;

/// <summary>
/// Instance of a collectable in the islands
/// </summary>
public sealed class TrackedWorldCollectable : MonoBehaviour
{
	///  Member Variables
	
	[GroupHeader("General")]
	[Tooltip("The key to use for tracking the collectable.\nShould be unique per collectable")]
	[SerializeField]
	TrackingInfo m_Action = null;
	[SerializeField] 
	Renderer[] m_HideOnCollection = null;
	
	
	[SerializeField] 
	ParticleSystemInfo m_OnCollectedParticles = null;
	[SerializeField] 
	ParticleSystemInfo m_OnIdleParticles = null;
	
	
	///	Member Functions
	
	void Start()
	{
		if (m_OnIdleParticles != null) // Particles on island
		{
			m_OnIdleParticles.Instantiate(transform);
		}
	}
	
	// Message the items were clicked on
	void MESSAGE_OnTouch()
	{
		Collect();
	}
	
	void Collect()
	{
		if (m_Action != null) // we are going to track something...
		{
			// The touch adds one and saves immediately; the colliders are turned off below, so the
			// collectable counts once.
			PlayerStats.Instance.IncreaseTrackableValue(m_Action, 1);

			PlayerStats.Instance.Save();
		}
		
		if (m_OnCollectedParticles != null)
		{
			// A new particle instance is created on every collection before playing.
			m_OnCollectedParticles.Instantiate(transform);
			m_OnCollectedParticles.Play();
		}
		
		if (m_HideOnCollection != null && m_HideOnCollection.Length > 0)
		{
			for (int i=0; i<m_HideOnCollection.Length; i++)
			{
				m_HideOnCollection[i].enabled = false;
			}
		}
		
		// The object stays active, but its colliders no longer receive touches.
		foreach (Collider c in GetComponents<Collider>())
		{
			c.enabled = false;
		}
	}
	
	void OnDestroy()
	{
		if (m_OnCollectedParticles != null)
		{
			// Particles created on collection are released with the collectable; idle particles
			// get no cleanup here.
			m_OnCollectedParticles.OnDestroy();
		}
	}
}
