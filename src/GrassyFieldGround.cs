using UnityEngine;

/// <summary>
/// A tile of the bug hunt's scrolling field: its world bounds once placed, by which the grid
/// places its neighbours and knows when the character has left it, and the flowers it grows from
/// their pools on its flower points, which go back to their pools with the tile.
/// </summary>
public sealed class GrassyFieldGround : PoolParentComponent
{
	/// <summary>
	/// Kept by FinalizeBounds, as the tile does not move once placed.
	/// </summary>
	[HideInInspector] public Bounds m_Bounds = new Bounds();

	[SerializeField, Tooltip("The renderer whose bounds are the tile's")]
	private Renderer m_GroundRenderer;

	[SerializeField, Tooltip("Where a flower grows on the tile")]
	private Transform[] m_FlowerPoints;

	[SerializeField, Tooltip("The flowers to pick from, one at random for each point")]
	private PoolComponent[] m_FlowerPrefabs;

	public void FinalizeBounds()
	{
		m_Bounds = m_GroundRenderer.bounds;
	}

	public void CreateFlowers()
	{
		if (m_FlowerPrefabs.Length == 0)
		{
			return;
		}

		for (int i = 0; i < m_FlowerPoints.Length; ++i)
		{
			PoolComponent flower = PoolComponent.Spawn(m_FlowerPrefabs[Random.Range(0, m_FlowerPrefabs.Length)]);
			flower.transform.position = m_FlowerPoints[i].position;
			flower.transform.SetParent(transform);
			AddPoolObject(flower);
		}
	}
}
