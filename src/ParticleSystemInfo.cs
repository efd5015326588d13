/*
 * Holds one particle system prefab and its spawned instance: Instantiate spawns it, Play and Stop
 * drive it with its children, and OnDestroy destroys it. Until Instantiate succeeds, the calls do
 * nothing and isStopped reads true.
 */
using UnityEngine;

[System.Serializable]
public class ParticleSystemInfo
{
	public ParticleSystem m_ParticleSystemPrefab = null;
	public bool m_Reparent = false;
	public Vector3 m_Position = new Vector3(0,0,0);
	
	[System.NonSerialized]
	[HideInInspector]
	public ParticleSystem m_PS = null;
	
	public bool isStopped
	{
		get
		{
			if (m_PS != null)
			{
				return m_PS.isStopped;
			}
			return true;
		}
	}
	
	public void Instantiate(Transform p_ParentTransform)
    {
		// Spawns at most once; later calls do nothing while m_PS is set.
		if (m_PS == null && m_ParticleSystemPrefab != null)
		{
			GameObject instance = GameObject.Instantiate(m_ParticleSystemPrefab.gameObject) as GameObject;
			
			Transform tr = instance.transform;
			if (m_Reparent)
			{
				tr.SetParent(p_ParentTransform);
			}
			// Without reparenting, the instance has no parent, so this is a world position.
			tr.localPosition = m_Position;
			m_PS = instance.GetComponent(typeof(ParticleSystem)) as ParticleSystem;
		}
	}
	
	public void Play()
    {
		if (m_PS != null)
		{
			// Integer Range excludes 10000, giving a fresh seed from 0 to 9999 on each play.
			m_PS.randomSeed = (uint) UnityEngine.Random.Range(0, 10000);
			m_PS.Play(true); // play with children
		}
	}
	
	public void Stop()
    {
		if (m_PS != null)
		{
			m_PS.Stop(true); // stop with children
		}
	}
	
	public void OnDestroy()
    {
		if (m_PS != null)
		{
			GameObject.Destroy(m_PS.gameObject);
		}
	}
}
