/*
 * Inspector data for the dodge-and-collect runner: collectable and reward prefabs, angle
 * thresholds, prefab lists for rewards and obstacles, a crash voice-over delay, jump audio and
 * whether collectables move on a crash.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class RunnerSettings : DodgeAndCollectSettings
{
	public RunnerCollectable m_CollectablePrefab;

	/// <summary>
	/// The Range attributes only limit the inspector sliders for these angle fields.
	/// </summary>
	[Range(0.0f, 90.0f)]
	public float m_CreationAngle			= 75;
	[Range(0, 90.0f)]
	public float m_KillAngle            	= 8;
	[Range(0.0f, 90.0f)]
	public float m_PassedAngle        		= 1;

	[Range(0, 10.0f)]
	public float m_CollectableHitAngle     	= 1;

	public GameObject			m_RewardPrefab;

	public List<GameObject>		m_RewardCollectables	= new List<GameObject>();
	public List<GameObject>		m_DodgeObstacles		= new List<GameObject>();
	public List<GameObject>		m_JumpObstacles			= new List<GameObject>();
	public List<GameObject>		m_HighRewardCollectables= new List<GameObject>();

	public float				m_DelayForCrashVO		= 0.2f;

	//audio control
	public AudioClip			m_JumpAudioClip			= null;

	public bool 				m_MoveCollectablesOnCrash = true;
}
