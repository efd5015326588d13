/*
 * On Awake, it calls Instantiate with this transform on its serialized particle info, and it
 * passes OnDestroy on to that info.
 */
using UnityEngine;

public sealed class GrassyFieldStick : MonoBehaviour
{
	[SerializeField] ParticleSystemInfo m_GrassParticles = null;
	[SerializeField] Transform m_StickVisual = null;
	public GrassyFieldStick()
	{

	}

	public ParticleSystemInfo grassParticles
	{
		get { return m_GrassParticles; }
	}

	void Awake()
	{
		m_GrassParticles.Instantiate(transform);	
	}

	void OnDestroy()
	{
		m_GrassParticles.OnDestroy();
	}
}
