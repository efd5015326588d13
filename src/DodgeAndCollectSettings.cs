/*
 * Inspector values for the lane game: lane layout, pet speed and spawn rate with their growth
 * curves and caps, allowed mistakes, start pattern choice, spawn height, wobble limits and the XML
 * pattern resource name.
 */
using UnityEngine;

public class DodgeAndCollectSettings : MinigameSettings
{
	[Range(1, 10)]
	public int m_LaneCount = 3;
	[Range(20f, 100f)]
	public float m_GameWidth = 40f;
	public int m_StartingLane = 1;
	/// <summary>
	/// Fraction of a lane's width, centered on the lane, in which LanePetIsIn counts the pet as
	/// inside.
	/// </summary>
	[Range(0f, 1f)]
	public float m_InLanePct = 0.6f;
	[Range(1f, 100f)]
	public float m_StartSpeed = 2f;
	[Range(1f, 100f)]
	public float m_SpeedIncreaseMax = 50f;
	public AnimationCurve m_SpeedIncreaseCurve;
	[Range(0.1f, 5f)]
	public float m_StartSpawnDensity = 2f;
	[Range(1f, 100f)]
	public float m_SpawnDensityIncreaseMax = 50f;
	public AnimationCurve m_SpawnDensityCurve;
	[Range(30f, 600f)]
	public float m_TimeToReachMaxDifficulty = 120f;
	[Range(1, 30)]
	public int	m_AllowedMistakes = 5;
	public bool m_ShowParticles = false;
	/// <summary>
	/// If the start pattern has been set in the inspector...
	/// </summary>
	[Range(0,2)]
	public int m_StartPattern;
	public bool m_RandomizeStartPattern = true;
	[Range(10f, 50f)]
	public float m_CreationHeight = 30f;
	//XML File containing the info on what collectables patterns to use
	public string m_XMLFileName = "ENTER FILENAME WITHOUT EXTENSION";

	[Range(0,10)]
	public float m_SinRandomAmplifyMax = 1.5f;
	[Range(0,10)]
	public float m_SinRandomFreqMax = 1.5f;
	public AudioClip m_SwitchLaneAudioClip;
	[Tooltip("If the camera is infront, you may want to handle the left swipe moving the character into the right hand lane")]
	public bool m_InvertSwipeDirections;
}
