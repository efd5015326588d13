/*
 * Asset describing one runner environment: lane segment prefabs, collectable and dodge obstacle
 * prefabs, and an ambience. Callers read prefabs by index or at random. PrePoolPoolableAssets
 * fills the shared pools for every listed prefab, and DestroyPoolableAssets clears the pools for
 * the same prefabs.
 */
using UnityEngine;

[CreateAssetMenu( fileName = "New RunnerEnvironment", menuName = "Asset Objects/Runner/Environment" )]
public class RunnerEnvironment : ScriptableObject {
	
	[SerializeField]
	private RunnerJigsawPiece[] m_LaneSegments;
	[SerializeField]
	private PoolComponent[] m_Collectables;
	[SerializeField]
	private PoolComponent[] m_DodgeObstacles;

	[SerializeField]
	private EnvironmentAmbience m_AudioAmbience;

	public int laneSegmentCount
	{
		// The count properties treat an unassigned array as empty.
		get { return m_LaneSegments != null ? m_LaneSegments.Length : 0; }
	}

	public int collectablesCount
	{
		get { return m_Collectables != null ? m_Collectables.Length : 0; }
	}

	public int dodgeObstaclesCount
	{
		get { return m_DodgeObstacles != null ? m_DodgeObstacles.Length : 0; }
	}

	public RunnerJigsawPiece randomLaneSegment
	{
		get { 
			// The integer Random.Range excludes its maximum, so a length of 3 picks index 0, 1 or
			// 2. An empty array gives null.
			return m_LaneSegments.Length > 0 ? 
				m_LaneSegments[ UnityEngine.Random.Range( 0, m_LaneSegments.Length ) ] : 
					null;
		}
	}

	public PoolComponent randomCollectable
	{
		get { 
			return m_Collectables.Length > 0 ? 
					m_Collectables[ UnityEngine.Random.Range( 0, m_Collectables.Length ) ] : 
					null;
		}
	}

	public PoolComponent randomDodgeObstacle
	{
		get { 
			return m_DodgeObstacles.Length > 0 ? 
					m_DodgeObstacles[ UnityEngine.Random.Range( 0, m_DodgeObstacles.Length ) ] : 
					null; 
		}
	}

	public EnvironmentAmbience audioAmbience
	{
		get { return m_AudioAmbience; }
	}

	public RunnerJigsawPiece GetLaneSegment( int p_Segment )
	{
		// An index at or past the end returns null.
		if( p_Segment < m_LaneSegments.Length )
		{
			return m_LaneSegments[ p_Segment ];
		}
		return null;
	}

	public PoolComponent GetObstacle( int p_Obstacle )
	{
		// An index outside the array in either direction returns null.
		if( p_Obstacle < m_DodgeObstacles.Length && p_Obstacle >= 0 )
		{
			return m_DodgeObstacles[ p_Obstacle ];
		}
		return null;
	}

	public bool ContainsLaneSegment( RunnerJigsawPiece piece )
	{
		for( int i = 0; i < m_LaneSegments.Length; i++ )
		{
			// Compares each listed prefab's instance ID with the piece's prefabId.
			if( m_LaneSegments[ i ].GetInstanceID() == piece.prefabId )
			{
				return true;
			}
		}
		return false;
	}

	public void PrePoolPoolableAssets( bool p_IsTransition )
	{
		for( int i = 0; i < m_LaneSegments.Length; i++ )
		{
			Resources.Load( m_LaneSegments[ i ].name );

			// A full setup pools 16 copies of each segment, while a transition pools only 1.
			if( !p_IsTransition )
			{
				PoolComponent.PrePoolPrefab<RunnerJigsawPiece>( m_LaneSegments[ i ], 16 );
			}
			else
			{
				PoolComponent.PrePoolPrefab<RunnerJigsawPiece>( m_LaneSegments[ i ], 1 );
			}
		}

		for( int i = 0; i < m_Collectables.Length; i++ )
		{
			Resources.Load( m_Collectables[ i ].name );
			// Collectables get 28 pooled copies each, and obstacles below get 16.
			PoolComponent.PrePoolPrefab<PoolComponent>( m_Collectables[ i ], 28 );
		}

		for( int i = 0; i < m_DodgeObstacles.Length; i++ )
		{
			Resources.Load( m_DodgeObstacles[ i ].name );
			PoolComponent.PrePoolPrefab<PoolComponent>( m_DodgeObstacles[ i ], 16 );
		}
	}

	public void DestroyPoolableAssets()
	{
		for( int i = 0; i < m_LaneSegments.Length; i++ )
		{
			// Removes the pooled instances of each listed prefab, in the same three groups that
			// were pooled.
			PoolComponent.DestroyAll( m_LaneSegments[ i ] );
		}

		for( int i = 0; i < m_Collectables.Length; i++ )
		{
			PoolComponent.DestroyAll( m_Collectables[ i ] );
		}

		for( int i = 0; i < m_DodgeObstacles.Length; i++ )
		{
			PoolComponent.DestroyAll( m_DodgeObstacles[ i ] );
		}
	}
}
