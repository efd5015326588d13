/*
 * A falling pickup whose speed is re-rolled from an inspector range each time it comes out of the
 * pool. The world scales its fall step by fallingSpeed. Collecting it and killing it both play one
 * shared particle system.
 */
using UnityEngine;

public sealed class ClickCollectCollectable : ObjectCollectable
{
	//information about how the collectable should move
	[SerializeField]
	[MinMaxLimit( MinMaxLimitAttribute.ELimitBy.OnlyConstants )]
	private	MinMaxCurve	m_FallingSpeed = 1.0f;

	private float m_CurrentFallSpeed;

	public float fallingSpeed
	{
	    get { return m_CurrentFallSpeed; }
	}

	protected override void Awake()
	{
        // Warns when no collider is found, because without one it won't work as intended.
        Collider collider = GetComponent( typeof( Collider ) ) as Collider;
        if ( collider == null )
		{
			Debug.LogWarning( string.Format( "ClickCollectCollectable {0} doesn't have a collider! It won't work as intended", name ) );
		}
	}

	protected override void OnSpawn()
	{
		base.OnSpawn();

		// Rolled on every spawn, so a reused instance may fall at a different speed.
		m_CurrentFallSpeed = m_FallingSpeed.value;
	}

	protected override void OnCollected()
	{
		base.OnCollected();

		PlayParticles(ParticlePlayType.Collected);
	}
	protected override void OnKill()
	{
		base.OnKill();

		PlayParticles(ParticlePlayType.Killed);
	}

	private enum ParticlePlayType
	{
		Collected,
		Killed
	}

	private	void	PlayParticles(ParticlePlayType type)
	{
        if ( ( m_CollectedParticleSystemInfo.m_ParticleSystemPrefab != null ) )
        {
            // Spawn the particle system
			if( m_CollectedParticleSystemInfo.m_PS == null )
			{
				// Instantiated on first use and reused for later bursts.
				m_CollectedParticleSystemInfo.Instantiate(transform);
			}
			
			m_CollectedParticleSystemInfo.m_PS.transform.position = this.transform.position;
			m_CollectedParticleSystemInfo.m_PS.transform.LookAt( Camera.main.transform );

			//activate / deactivate child particles depending on use case
			if ( m_CollectedParticleSystemInfo.m_PS.transform.childCount > 0 )
			{
				foreach ( Transform childParticle in m_CollectedParticleSystemInfo.m_PS.transform )
				{
					// Child emitters are active only for Collected, so Killed leaves them off.
					childParticle.gameObject.SetActive( type == ParticlePlayType.Collected );
				}
			}
			
			//resume/start up the particle burst
			m_CollectedParticleSystemInfo.m_PS.Play();
        }
	}
}
