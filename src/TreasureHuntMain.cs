using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The base of a treasure hunt: the player's finger (MobileInput's drag messages) gives the input
/// position on the screen. While the finger is down, the registered treasure whose collider lies
/// under it is the current treasure, and the time it has stayed under it the hovered time; once
/// that reaches the required time the treasure is collected, its rewards going to the game, and
/// handed to OnCollectableCollected. The game's time played advances while it runs.
/// </summary>
public abstract class TreasureHuntMain<T> : MiniGameMain<T> where T : MinigameSettings
{
	[SerializeField, GroupHeader("Game"), Tooltip("How long the input has to rest over a treasure to find it")]
	private float m_RequiredHoveredTime = 1.0f;

	/// <summary>
	/// The spawned treasures that can be found.
	/// </summary>
	private List<TreasureHuntCollectable> m_Collectables = new List<TreasureHuntCollectable>();
	private TreasureHuntCollectable m_CurrentTreasure;
	private float m_HoveredTime = 0.0f;
	private Vector3 m_InputPosition;
	private bool m_InputDown = false;

	/// <summary>
	/// The finger's position on the screen (the last one, once it has lifted).
	/// </summary>
	protected Vector3 inputPosition
	{
		get { return m_InputPosition; }
	}

	protected TreasureHuntCollectable currentTreasure
	{
		get { return m_CurrentTreasure; }
	}

	protected float hoveredTime
	{
		get { return m_HoveredTime; }
	}

	protected float requiredHoveredTime
	{
		get { return m_RequiredHoveredTime; }
	}

	/// <summary>
	/// Registers a spawned treasure, so that it can be found.
	/// </summary>
	public void AddCollectable(TreasureHuntCollectable p_Collectable)
	{
		if (!m_Collectables.Contains(p_Collectable))
		{
			m_Collectables.Add(p_Collectable);
		}
	}

	/// <summary>
	/// After a reset the hunt runs again at once, with no treasure under the input.
	/// </summary>
	public override void OnReset()
	{
		base.OnReset();
		m_CurrentTreasure = null;
		m_HoveredTime = 0.0f;
		m_bGameRunning = true;
	}

	protected override void ActiveUpdate()
	{
		base.ActiveUpdate();
		m_GameInfo.TimePlayed += Time.deltaTime;

		TreasureHuntCollectable treasure = m_InputDown ? FindTreasure() : null;
		if (treasure != m_CurrentTreasure)
		{
			m_CurrentTreasure = treasure;
			m_HoveredTime = 0.0f;
			OnTreasureChanged();
			OnHoverTimeChanged();
		}
		else if (treasure != null)
		{
			m_HoveredTime += Time.deltaTime;
			OnHoverTimeChanged();
			if (m_HoveredTime >= m_RequiredHoveredTime)
			{
				// Once collected it is no longer found, so the next frame changes the treasure.
				treasure.Collect(this);
				OnCollectableCollected(treasure);
			}
		}
	}

	/// <summary>
	/// The nearest unfound treasure whose collider the ray through the input position hits.
	/// </summary>
	private TreasureHuntCollectable FindTreasure()
	{
		Ray ray = Camera.main.ScreenPointToRay(m_InputPosition);
		TreasureHuntCollectable found = null;
		float nearest = float.PositiveInfinity;
		for (int i = m_Collectables.Count - 1; i >= 0; --i)
		{
			TreasureHuntCollectable collectable = m_Collectables[i];
			if (collectable == null)
			{
				m_Collectables.RemoveAt(i);
				continue;
			}
			Collider collider = collectable.GetComponent<Collider>();
			RaycastHit hit;
			if (!collectable.collected && collider != null && collider.Raycast(ray, out hit, nearest))
			{
				found = collectable;
				nearest = hit.distance;
			}
		}
		return found;
	}

	protected virtual void OnTreasureChanged()
	{
	}

	protected virtual void OnHoverTimeChanged()
	{
	}

	/// <summary>
	/// A treasure has been found and collected.
	/// </summary>
	protected virtual void OnCollectableCollected(TreasureHuntCollectable p_Collectable)
	{
	}

	private void MESSAGE_OnDrag(MobileInput.C_TouchExtended p_Touch)
	{
		m_InputPosition = p_Touch.position;
		m_InputDown = true;
	}

	private void MESSAGE_OnDragStop(MobileInput.C_TouchExtended p_Touch)
	{
		m_InputDown = false;
	}
}
