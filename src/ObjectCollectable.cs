using UnityEngine;
using UnityEngine.Events;
using System.Collections;

public abstract class ObjectCollectable : MinigameCollectable
{
	#region Vars
    [GroupHeader("General")]
    [SerializeField]
    [Tooltip("The renders to toggle when the item has been collected")]
    protected Renderer[] m_RendersToToggle;

    [SerializeField]
    [GroupHeader("General")]
    [Tooltip("Particle system which should be disabled when this collectable is killed. Typically used for disabling the score particle")]
    protected Renderer[] m_DisableFxOnKill;

    [SerializeField]
    [GroupHeader("Particle Systems")]
    protected ParticleSystemInfo m_SpawnParticleSystemInfo;
    
    [SerializeField]
    [GroupHeader("Particle Systems")]
    protected ParticleSystemInfo m_IdleParticleSystemInfo;
    
    [GroupHeader("Particle Systems")]
    [SerializeField]
    protected ParticleSystemInfo m_CollectedParticleSystemInfo;

    [SerializeField]
    [Tooltip("When unspawn is called on the object, how long should it take to finish unspawning")]
    protected float m_TimeBeforeUnspawn;

    [SerializeField]
    protected UnityEvent m_OnCollectedEvent;

    [SerializeField]
    protected UnityEvent m_OnResetEvent;

    private Coroutine m_DelayCoroutine;
	#endregion

    public float unspawnDelay { get { return m_TimeBeforeUnspawn; } }

	#region Base Events
	/// <summary>
	/// Awake this instance, instantiating the spawn particle system
	/// </summary>
	protected virtual void Awake()
	{
        // The spawn particle system is created once per object. The idle one is created on each
        // spawn instead.
        m_SpawnParticleSystemInfo.Instantiate(transform);
	}

	/// <summary>
	/// What to do when the collectable has been been picked up
	/// </summary>
	protected override void OnCollected()
	{
		// Hide all graphics
        for (int i = 0; i < m_RendersToToggle.Length; ++i)
        {
            m_RendersToToggle[i].enabled = false;
        }

		// Invoked only when listeners were assigned in the inspector. Listeners added only at
		// runtime do not run if there are no persistent ones.
		if(m_OnCollectedEvent.GetPersistentEventCount() > 0)
		{
            
			m_OnCollectedEvent.Invoke();
		}
        
        // The collected particle system is instantiated on every collection before it is played.
        m_CollectedParticleSystemInfo.Instantiate(transform);
        m_CollectedParticleSystemInfo.Play();

        m_IdleParticleSystemInfo.Stop();
        m_SpawnParticleSystemInfo.Stop();
	}

    protected override void OnKill()
    {
        for(int i = 0; i < m_RendersToToggle.Length; ++i)
        {
            m_RendersToToggle[i].enabled = false;
        }

        for(int i = 0; i < m_DisableFxOnKill.Length; ++i)
        {
            m_DisableFxOnKill[i].enabled = false;
        }

        // A kill fires the same event as a collection.
        if(m_OnCollectedEvent.GetPersistentEventCount() > 0)
        {
            m_OnCollectedEvent.Invoke();
        }
    }

	/// <summary>
	/// When the object has been spawned, make sure it is set to being not collected
	/// </summary>
	protected override void OnSpawn()
	{
 		base.OnSpawn();

        m_IdleParticleSystemInfo.Instantiate(transform);

        m_SpawnParticleSystemInfo.Play();
        m_IdleParticleSystemInfo.Play();

        for(int i = 0; i < m_RendersToToggle.Length; ++i)
        {
            m_RendersToToggle[i].enabled = true;
        }

        // Enable the fx again in the case we had previously disabled them on kill
        for(int i = 0; i < m_DisableFxOnKill.Length; ++i)
        {
            m_DisableFxOnKill[i].enabled = true;
        }
	}

	/// <summary>
	/// When the spawn status of the object has been reset 
	/// </summary>
	protected override void OnSpawnReset()
	{
 		base.OnSpawnReset();
		
		// Like the collected event, this needs at least one persistent listener.
		if(m_OnResetEvent.GetPersistentEventCount() > 0)
		{
			m_OnResetEvent.Invoke();
		}
	}
	
	/// <summary>
	/// On destruction
	/// </summary>
	/// Cleans up the particle systems
	protected virtual void OnDestroy()
	{
        m_SpawnParticleSystemInfo.OnDestroy();
        m_IdleParticleSystemInfo.OnDestroy();
        m_CollectedParticleSystemInfo.OnDestroy();
	}

	/// <summary>
	/// Deactivation stops a pending delayed unspawn, so its handle is cleared for the next one.
	/// </summary>
	protected virtual void OnDisable()
	{
        m_DelayCoroutine = null;
	}
	#endregion

	#region Public
    public void Unspawn(float p_UnspawnDelay)
    {
        if(p_UnspawnDelay > 0f)
        {
            // A second call while a delay is pending is ignored. A delay of zero or less unspawns
            // immediately.
            if(m_DelayCoroutine == null)
            {
                m_DelayCoroutine = StartCoroutine(DelayUnspawn(p_UnspawnDelay));
            }
        }
        else
        {
            Unspawn();
        }
        
    }
    #endregion

    private IEnumerator DelayUnspawn(float p_Time)
    {
        yield return new WaitForSeconds(p_Time);
        // Cleared before unspawning so a later call can start a new delay.
        m_DelayCoroutine = null;
        base.Unspawn();
    }
}
