/*
 * Base component for a falling collectable. Awake caches its transform, and Start disables it and
 * marks it not alive. Move, Collect and Kill are empty hooks for subclasses to fill.
 */
using UnityEngine;

public class DodgeAndCollectCollectable : MonoBehaviour
{

	[HideInInspector]
	public bool
		m_IsAlive = false,
		m_IsCollected = false;

	[HideInInspector] public int m_LaneIndex = -1;
	protected float m_SinRandomAmplify, m_SinRandomFreq;
	protected ParticleSystem m_Particles;
	public int m_OnCollectedScore = 1;
	protected Transform m_Transform;

	public virtual void Awake()
	{
		m_Transform = transform;
	}

	public virtual void Start()
	{
		enabled = false;
		m_IsAlive = false;
	}

	public virtual void Move(float inSpeed)
	{
	}

	public virtual void Collect()
	{
	}
	
	public virtual void Kill() 
	{
	}

}
