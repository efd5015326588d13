/*
 * Holds the inspector-tuned values that runner games read through read-only properties: pattern
 * difficulties and spacing, lane count, width and start lane, the mistake limit, left/right
 * inversion and swipe audio. Lane count, start lane, mistake limit and inversion are read by the
 * shared runner base when moving between lanes and counting mistakes.
 */
using System;
using UnityEngine;

/// <summary>
/// Inheritable base class for all setting classes to be used as the
/// type parameter will typically inherit from MinigameSettings
/// </summary>
public class RunnerMinigameSettings : MinigameSettings
{
	protected const string kGroupHeaderDifficulty = "Difficulty";
	protected const string kGroupHeaderPatterns = "Patterns";

	[GroupHeader(kGroupHeaderPatterns)]
	[SerializeField] protected PatternDifficultyCollection m_Patterns;
	public PatternDifficultyCollection patterns
	{
		get	{ return m_Patterns; }
	}

	[GroupHeader(kGroupHeaderPatterns)]
	[SerializeField] protected float m_CollectableSpacing = 2.0f;
	public float collectableSpacing
	{
		get	{ return m_CollectableSpacing; }
	}

	[GroupHeader(kGroupHeaderPatterns)]
	[SerializeField] protected int m_PatternsPerDifficulty = 1;
	public int patternsPerDifficulty
	{
		get { return m_PatternsPerDifficulty; }
	}

	/// <summary>
	/// Lanes are indexed from 0 to laneCount-1; the default 3 lanes with start lane 1 puts the
	/// runner in the middle.
	/// </summary>
	[GroupHeader("Gameplay")]
	[SerializeField] protected int m_LaneCount = 3;
	public int laneCount
	{
		get { return m_LaneCount; }
	}

	[GroupHeader("Gameplay")]
	[SerializeField] protected float m_LaneWidth = 1.6f;
	public float laneWidth
	{
		get { return m_LaneWidth; }
	}

	[GroupHeader("Gameplay")]
	[SerializeField] protected int m_StartingLane = 1;
	public int startingLane
	{
		get { return m_StartingLane; }
	}

	/// <summary>
	/// The Range attribute only limits the inspector slider on this integer. Mistake counts are
	/// clamped to this value, and a value of 0 makes the first mistake reach the limit.
	/// </summary>
	[GroupHeader("Gameplay")]
	[SerializeField]
	[Range(0.0f, 20.0f)]
	protected int m_AllowableMistakeCount = 5;
	public int allowableMistakeCount
	{
		get { return m_AllowableMistakeCount; }
	}

	[GroupHeader("Gameplay")]
	[SerializeField] protected bool m_InvertSwipeDirections = true;
	public bool invertSwipeDirection
	{
		get { return m_InvertSwipeDirections; }
	}

	[GroupHeader("Audio")]
	[SerializeField] protected AudioVariationAsset m_SwipeAudio;
	public AudioVariationAsset swipeAudio
	{
		get { return m_SwipeAudio; }
	}

	/// <summary>
	/// Restores five fields to their declared defaults; patterns, patterns per difficulty, lane
	/// width and swipe audio keep their current values.
	/// </summary>
	protected virtual void Reset()
	{
		m_CollectableSpacing = 2.0f;
		m_LaneCount = 3;
		m_StartingLane = 1;
		m_AllowableMistakeCount = 5;
		m_InvertSwipeDirections = true;
	}
}
