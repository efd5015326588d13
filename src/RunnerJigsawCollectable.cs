/*
 * Collectable with a lane index set by callers and a touch radius that defaults to 0.5.
 */
using UnityEngine;

public sealed class RunnerJigsawCollectable : ObjectCollectable
{
	[SerializeField] private float m_TouchRadius = 0.5f; 

	public int laneIndex
	{ get; set; }

	public float radius{
		get{ return m_TouchRadius; }
	}
}
