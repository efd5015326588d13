using UnityEngine;

/// <summary>
/// The rock pool's content: its ground pieces, its creatures with their weights and the game
/// time from which each may come, and its rare creatures; it pools all of their prefabs.
/// </summary>
public sealed class PoolTreasureEnvironment : ScriptableObject
{
	[System.Serializable]
	public sealed class C_Collectable
	{
		public PoolTreasureCollectable m_Prefab;
		/// <summary>
		/// How often it comes, against the other creatures that may come.
		/// </summary>
		public float m_Weight = 1.0f;
		/// <summary>
		/// The game time from which it may come.
		/// </summary>
		public float m_StartTime = 0.0f;
	}

	[SerializeField]
	private PoolTreasureGround[] m_Grounds;
	[SerializeField]
	private C_Collectable[] m_Collectables;
	[SerializeField]
	private PoolTreasureCollectable[] m_RareCollectables;

	public PoolTreasureGround randomGround
	{
		get { return m_Grounds[Random.Range(0, m_Grounds.Length)]; }
	}

	/// <summary>
	/// A creature, by weight, from those that may come at the game time and sit on the spawn type
	/// (any of them for Any); null when none may.
	/// </summary>
	public TreasureHuntCollectable GetRandomCollectable(float p_Time, PoolTreasureGround.SpawnType p_SpawnType)
	{
		float total = 0.0f;
		for (int i = 0; i < m_Collectables.Length; ++i)
		{
			total += CurrentWeight(m_Collectables[i], p_Time, p_SpawnType);
		}

		float pick = Random.value * total;
		TreasureHuntCollectable chosen = null;
		for (int i = 0; i < m_Collectables.Length; ++i)
		{
			float weight = CurrentWeight(m_Collectables[i], p_Time, p_SpawnType);
			if (weight <= 0.0f)
			{
				continue;
			}
			chosen = m_Collectables[i].m_Prefab;
			if (pick < weight)
			{
				break;
			}
			pick -= weight;
		}
		return chosen;
	}

	private static float CurrentWeight(C_Collectable p_Collectable, float p_Time, PoolTreasureGround.SpawnType p_SpawnType)
	{
		bool fits = p_SpawnType == PoolTreasureGround.SpawnType.Any || p_Collectable.m_Prefab.spawnType == p_SpawnType;
		return fits && p_Time >= p_Collectable.m_StartTime ? p_Collectable.m_Weight : 0.0f;
	}

	public TreasureHuntCollectable GetRandomRareCollectable()
	{
		return m_RareCollectables.Length > 0 ? m_RareCollectables[Random.Range(0, m_RareCollectables.Length)] : null;
	}

	public void PrePoolPoolableAssets()
	{
		for (int i = 0; i < m_Grounds.Length; ++i)
		{
			PoolComponent.PrePoolPrefab(m_Grounds[i]);
		}
		for (int i = 0; i < m_Collectables.Length; ++i)
		{
			PoolComponent.PrePoolPrefab(m_Collectables[i].m_Prefab);
		}
		for (int i = 0; i < m_RareCollectables.Length; ++i)
		{
			PoolComponent.PrePoolPrefab(m_RareCollectables[i]);
		}
	}

	/// <summary>
	/// Destroys every instance of the prefabs, in use or pooled.
	/// </summary>
	public void DestroyPoolableAssets()
	{
		for (int i = 0; i < m_Grounds.Length; ++i)
		{
			PoolComponent.DestroyAll(m_Grounds[i]);
		}
		for (int i = 0; i < m_Collectables.Length; ++i)
		{
			PoolComponent.DestroyAll(m_Collectables[i].m_Prefab);
		}
		for (int i = 0; i < m_RareCollectables.Length; ++i)
		{
			PoolComponent.DestroyAll(m_RareCollectables[i]);
		}
	}
}
