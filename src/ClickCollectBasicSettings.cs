/*
 * Holds the tuning data for a click-and-collect game: collectable prefabs, difficulty curves,
 * audio, progress bar sprite names and challenge thresholds. Most fields are serialized and
 * exposed through read-only properties. The difficulty curves take x as elapsed play time divided
 * by maxDifficultyTime, so they are meant to be read over 0-1. GetBonusCollectable chooses a bonus
 * prefab from the fraction of time left. PrePoolPoolableAssets and DestroyPoolableAssets act on
 * the same six prefabs, so they work as a setup and teardown pair.
 */
using System;
using UnityEngine;

public sealed class ClickCollectBasicSettings : ClickCollectSettings
{
	/// <summary>
	/// Header names shared by several fields, so fields in the same inspector group use one
	/// spelling; "Gameplay" and "Audio" are written inline instead.
	/// </summary>
	const string kGroupHeaderCollectables = "Collectables";
	const string kGroupHeaderChallenges = "Challenges";
	const string kGroupHeaderDifficulty = "Difficulty";
	const string kGroupHeaderGUI = "GUI";

	[GroupHeader(kGroupHeaderCollectables)]
	public ClickCollectCollectablesInfo m_CollectableData;

	[SerializeField, GroupHeader("Gameplay")]
	GameObject m_PlayerCharacterPrefab;
	[SerializeField, GroupHeader("Gameplay")]
	FogController.FogSettings m_PlayerFogSettings;

	[SerializeField, Tooltip("The collectable to place to unlock the tutorial for this game"), GroupHeader(kGroupHeaderCollectables)]
	ClickCollectCollectable m_PawCollectable;

	[SerializeField, GroupHeader(kGroupHeaderChallenges)]
	ChallengeObject m_VeryBraveChallenge;

	[SerializeField, GroupHeader("Audio")]
	AudioVariationAsset m_LowTimeAudioSfx;
	[SerializeField, GroupHeader("Audio")]
	AudioVariationAsset m_TimeOutSfx;

	[GroupHeader(kGroupHeaderDifficulty), SerializeField, Tooltip("On a scale of 0-1 on the x value indicating total game time, what is the chance of a bad collectable spawning (1 being 100%, 0 being 0%)")]
	AnimationCurve m_DifficultyCurveRatio = AnimationCurve.Linear(0, 0, 1, 1);
	public AnimationCurve difficultyCurveRatio { get { return m_DifficultyCurveRatio; } }

	[SerializeField, GroupHeader(kGroupHeaderDifficulty), Tooltip("What interval of time should there be between leaf spawns. X should be capped between 0-1 and is a scale of startTime-maxDifficulty time, Y is time between leaves in seconds")]
	AnimationCurve m_SpawnRateOverTime = AnimationCurve.Linear(0, 0.5f, 1, 0.2f);
	public AnimationCurve collectableSpawnCurve => m_SpawnRateOverTime;
	[SerializeField, GroupHeader(kGroupHeaderDifficulty), Tooltip("The amount of time lost per second over time. X should be capped between 0-1 and is a scale of startTime-maxDifficulty time, Y is time lost per gameTime second")]
	AnimationCurve m_DifficultyIncreaseOverTime = AnimationCurve.Linear(0, 1, 1, 4);
	public AnimationCurve difficultyTimeCurve => m_DifficultyIncreaseOverTime;

	[SerializeField, GroupHeader("Gameplay"), Tooltip("When the character spawns where should it be positioned in local space to the world")]
	Vector3 m_CharacterSpawnOffset = new Vector3(13.2f, 0, 0);
	public Vector3 characterSpawnPoint => m_CharacterSpawnOffset;

	[SerializeField, GroupHeader(kGroupHeaderDifficulty), Tooltip("How long should the game be active before max difficulty is reached")]
	float m_TimeBeforeMaxDifficulty = 180;
	public float maxDifficultyTime => m_TimeBeforeMaxDifficulty;

	[SerializeField, GroupHeader(kGroupHeaderDifficulty), Tooltip("The falling speed of leaves over time where x=1 is the max difficulty time. Keep within the 0-1 range on the X. Y is units per second.")]
	AnimationCurve m_LeafFallSpeedCurve = AnimationCurve.Linear(0, 1, 1, 1);
	public AnimationCurve leafFallSpeedCurve => m_LeafFallSpeedCurve;

	[SerializeField, GroupHeader(kGroupHeaderDifficulty), Tooltip("How much time the bar represents at it's maximum")]
	float m_MaxBarTime = 20;
	public float maxBarTime => m_MaxBarTime;

	public GameObject playerCharacterPrefab { get { return m_PlayerCharacterPrefab; } }

	public FogController.FogSettings playerFogSettings => m_PlayerFogSettings;

	[SerializeField, GroupHeader("Gameplay")]
	float m_PlayerOutlineWidth = 0.005f;
	public float playerOutlineWidth => m_PlayerOutlineWidth;

	[SerializeField, GroupHeader(kGroupHeaderCollectables), Tooltip("How long into the game should the bear paw collectable start spawning in")]
	MinMaxCurve m_PawCollectableSpawnTime = 10;
	public ClickCollectCollectable pawCollectablePrefab => m_PawCollectable;
	public MinMaxCurve pawCollectableSpawnWait => m_PawCollectableSpawnTime;

	[SerializeField, GroupHeader(kGroupHeaderCollectables), Tooltip("The time between paw collectable spawns")]
	MinMaxCurve m_PawCollectableSpawnCooldown = 10;

	public MinMaxCurve pawCollectableCooldown => m_PawCollectableSpawnCooldown;

	[GroupHeader(kGroupHeaderGUI), SerializeField]
	string m_NormalBarSpriteName = "BH_ProgressBar_Fill";
	[GroupHeader(kGroupHeaderGUI), SerializeField]
	string m_FrozenBarSpriteName = "BH_ProgressBar_Fill_Blue";
	/// <summary>
	/// The bar has three fill sprites, normal, frozen and golden, each stored by name rather than
	/// by sprite reference.
	/// </summary>
	public string progressBar_normal => m_NormalBarSpriteName;

	public string progressBar_frozen => m_FrozenBarSpriteName;
	[GroupHeader(kGroupHeaderGUI), SerializeField]
	string m_GoldenBarSpriteName = "BH_ProgressBar_Fill_Gold";
	public string progressBar_golden => m_GoldenBarSpriteName;

	[GroupHeader("Gameplay"), SerializeField]
	float m_LowTimeBoundary = 10;
	public float lowTimeBoundary => m_LowTimeBoundary;
	public AudioVariationAsset lowTimeAudioSfx => m_LowTimeAudioSfx;
	public AudioVariationAsset timeOutSfx => m_TimeOutSfx;

	[GroupHeader(kGroupHeaderChallenges), SerializeField]
	int m_Ac_RedLeavesOneGame = 5;
	public int achievement_redLeavesRequired => m_Ac_RedLeavesOneGame;

	[SerializeField, GroupHeader(kGroupHeaderChallenges)]
	int m_Ac_GoldLeavesOneGame = 5;
	public int achievement_goldLeavesRequired => m_Ac_GoldLeavesOneGame;

	[SerializeField, GroupHeader("Gameplay")]
	Shake.C_ShakeInfo m_BadPickupShake = new Shake.C_ShakeInfo();
	public Shake.C_ShakeInfo badPickupShake => m_BadPickupShake;
	public ChallengeObject achievement_veryBrave => m_VeryBraveChallenge;

	/// <summary>
	/// Get a collectable that gives the player lots of extra time.
	/// </summary>
	/// <param name="p_TimeLeftPct">The time left pct.</param>
	public ClickCollectCollectable GetBonusCollectable(float p_TimeLeftPct)
	{
		// The comparison includes the boundary. For example, with a threshold of 0.2, a time-left
		// value of 0.2 or less always returns the life saver. Above it, with m_SpecialChance at
		// 0.3, a roll of 0.3 or lower returns the slowing collectable and any higher roll returns
		// the life saver.
		if (p_TimeLeftPct <= m_CollectableData.m_LifeSaverTimeRemainingPct)
		{
			return m_CollectableData.m_LifeSaverCollectable;
		}
		else
		{
			return UnityEngine.Random.value <= m_CollectableData.m_SpecialChance ? m_CollectableData.m_SlowingCollectable : m_CollectableData.m_LifeSaverCollectable;
		}
	}

	public void PrePoolPoolableAssets()
	{
		// Creates a fixed number of instances for each prefab ahead of play: 10 basic, 20 bad, 20
		// time bonus, 2 paw, 3 life saver and 3 slowing.
		PoolComponent.PrePoolPrefab<ClickCollectCollectable>(m_CollectableData.m_BasicCollectable, 10);
		PoolComponent.PrePoolPrefab<ClickCollectCollectable>(m_CollectableData.m_BadCollectable, 20);
		PoolComponent.PrePoolPrefab<ClickCollectCollectable>(m_CollectableData.m_TimeBonusCollectable, 20);
		PoolComponent.PrePoolPrefab<ClickCollectCollectable>(pawCollectablePrefab, 2);
		PoolComponent.PrePoolPrefab<ClickCollectCollectable>(m_CollectableData.m_LifeSaverCollectable, 3);
		PoolComponent.PrePoolPrefab<ClickCollectCollectable>(m_CollectableData.m_SlowingCollectable, 3);
	}

	public void DestroyPoolableAssets()
	{
		// Covers the same six prefabs as PrePoolPoolableAssets. A prefab added to one method must
		// also be added to the other, or its pooled instances are left alive.
		PoolComponent.DestroyAll(m_CollectableData.m_BasicCollectable);
		PoolComponent.DestroyAll(m_CollectableData.m_BadCollectable);
		PoolComponent.DestroyAll(m_CollectableData.m_TimeBonusCollectable);
		PoolComponent.DestroyAll(pawCollectablePrefab);
		PoolComponent.DestroyAll(m_CollectableData.m_LifeSaverCollectable);
		PoolComponent.DestroyAll(m_CollectableData.m_SlowingCollectable);
	}
}
