/*
 * Inspector block of collectable prefabs and tuning values read by the world: spawn odds, freeze
 * and gold-rush durations, time gates for bonuses and specials, and the points between specials.
 */
using System;
using UnityEngine;

[Serializable]
public sealed class ClickCollectCollectablesInfo
{
	public ClickCollectCollectable m_BasicCollectable;
	public ClickCollectCollectable m_BadCollectable;
	public ClickCollectCollectable m_SlowingCollectable;
	public ClickCollectCollectable m_TimeBonusCollectable;
	public ClickCollectCollectable m_LifeSaverCollectable;

	/// <summary>
	/// The default 0.08 turns about 8 in 100 good spawns into time bonuses once they are enabled.
	/// </summary>
	[Range(0.01f, 0.5f)]
	[Tooltip("Where 0.01 is 1% and 0.5 is 50%, when a good collectable is spawned, what is the chance of it giving a time-bonus")]
	public	float			m_ChanceForTimeBonus		= 0.08f;

	[Range(0.5f, 10.0f)]
	[Tooltip("")]
	public	float			m_AcornBonusActiveTime		= 4.0f;

	/// <summary>
	/// Scales the fall step during a freeze; 0.7 means collectables fall at 70% speed.
	/// </summary>
	[Range(0.0f, 1.0f)]
	public	float			m_FrozenRateMultiplier		= 0.7f;
	[Range(0.5f, 10.0f)]
	public	float			m_FrozenScreenDuration		= 6.0f;

	public	float			m_LifeSaverTimeRemainingPct = 0.25f;

	[Tooltip("After how many seconds should the time bonus leaf begin spawning in?")]
	public	float			m_EnableTimeBonusAfter		= 20.0f;
	[Tooltip("After how many seconds should the special leaves (acorn/freezing etc) start spawning in?")]
	public	float			m_EnableSpecialsAfter		= 30.0f;
	[Tooltip("When specials have been enabled, how many points should the player score between special spawns?")]
	public	int				m_PointsBetweenSpecials		= 50;
	[Range(0.0f, 1.0f)]
	public	float			m_SpecialChance				= 0.5f;
}
