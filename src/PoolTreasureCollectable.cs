using UnityEngine;

/// <summary>
/// A rock pool creature: it sits on a ground's spawn point of its type and, given a new target,
/// swims there (faster across open water).
/// </summary>
public class PoolTreasureCollectable : TreasureHuntCollectable
{
	[SerializeField, GroupHeader("Pool"), Tooltip("The kind of spawn point this creature needs")]
	private PoolTreasureGround.SpawnType m_SpawnType;

	[SerializeField, GroupHeader("Pool"), Tooltip("Units a second towards cover")]
	private float m_SwimSpeed = 1.0f;

	[SerializeField, GroupHeader("Pool"), Tooltip("Units a second into open water")]
	private float m_OpenWaterSwimSpeed = 2.0f;

	/// <summary>
	/// Where the creature is swimming to; null while it sits still.
	/// </summary>
	private Transform m_Target;
	private float m_Speed;

	public PoolTreasureGround.SpawnType spawnType
	{
		get { return m_SpawnType; }
	}

	/// <summary>
	/// The index of the ground's spawn point the creature occupies or swims to.
	/// </summary>
	public int targetSpawnPointIdx { get; set; }

	/// <summary>
	/// Sitting still and not yet found.
	/// </summary>
	public bool canReceiveTarget
	{
		get { return m_Target == null && !collected; }
	}

	/// <summary>
	/// Swims to the destination, the spawn point at the index.
	/// </summary>
	public void GiveNewTarget(int p_SpawnPointIdx, bool p_InOpenWater, Transform p_Destination)
	{
		targetSpawnPointIdx = p_SpawnPointIdx;
		m_Target = p_Destination;
		m_Speed = p_InOpenWater ? m_OpenWaterSwimSpeed : m_SwimSpeed;
	}

	protected override void OnSpawn()
	{
		base.OnSpawn();
		m_Target = null;
	}

	private void Update()
	{
		if (m_Target == null)
		{
			return;
		}

		transform.position = Vector3.MoveTowards(transform.position, m_Target.position, m_Speed * Time.deltaTime);
		if (transform.position == m_Target.position)
		{
			transform.rotation = m_Target.rotation;
			m_Target = null;
		}
	}
}
