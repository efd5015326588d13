/*
 * Holds the rock pool minigame's inspector-tuned values and exposes each through a get-only
 * property, so other code can read them but not reassign them. The fields are private and
 * serialized, grouped under the kGroupHeaderGame and kGroupHeaderAudio headers, the Data and GUI
 * headers and one local header for spawning. The defaults written here hold until a serialized
 * value replaces them.
 */
using UnityEngine;

/// <summary>
/// Inspector-tuned values for the rock pool: the game's length and low-time warnings, the camera's
/// speed over the pool, the creatures' spawning and the rare and paw timings.
/// </summary>
public sealed class PoolTreasureHuntSettings : MinigameSettings
{
	/// <summary>
	/// Shared by the seven spawning fields below so they fall under one inspector header.
	/// </summary>
	private const string k_GroupHeaderCollectableSpawning = "Collectable Spawning";

	[SerializeField, GroupHeader("Data"), Tooltip("The ground pieces and the creatures of the pool")]
	private PoolTreasureEnvironment m_Environment;

	[SerializeField, GroupHeader(kGroupHeaderGame), Tooltip("How much time the player starts the game with")]
	private float m_StartGameTime = 30.0f;
	[SerializeField, GroupHeader(kGroupHeaderGame), Tooltip("The time played at which the difficulty is at its maximum")]
	private float m_TimeToMaxDifficulty = 60.0f;
	/// <summary>
	/// With the default curve the multiplier is 1 at difficulty 0 and 2 at difficulty 1, so half
	/// difficulty gives 1.5.
	/// </summary>
	[SerializeField, GroupHeader(kGroupHeaderGame), Tooltip("The speed multiplier over the difficulty (0 to 1)")]
	private AnimationCurve m_MoveSpeedOverTimeCurve = AnimationCurve.Linear(0.0f, 1.0f, 1.0f, 2.0f);
	[SerializeField, GroupHeader(kGroupHeaderGame), Tooltip("Units a second the camera moves over the pool")]
	private float m_WorldMovementSpeed = 0.5f;

	/// <summary>
	/// By default the GUI boundary (10) sits above the audio one (5), so the GUI threshold is
	/// passed first as the value falls.
	/// </summary>
	[SerializeField, GroupHeader("GUI")]
	private float m_LowTimeBoundaryUI = 10.0f;
	[SerializeField, GroupHeader(kGroupHeaderAudio)]
	private float m_LowTimeBoundaryAudio = 5.0f;
	[SerializeField, GroupHeader(kGroupHeaderAudio)]
	private AudioVariationAsset m_LowTimeAudioClip;
	[SerializeField, GroupHeader(kGroupHeaderAudio)]
	private AudioVariationAsset m_TimeOutSfx;

	[SerializeField, GroupHeader(k_GroupHeaderCollectableSpawning), Tooltip("The fewest creatures a ground piece gets")]
	private int m_MinCollectablesToSpawn = 2;
	[SerializeField, GroupHeader(k_GroupHeaderCollectableSpawning), Tooltip("One more than the most creatures a ground piece gets")]
	private int m_MaxCollectablesToSpawn = 5;
	/// <summary>
	/// Range keeps the inspector value between 0 and 1, and the default 0.3 stands for about three
	/// chances in ten.
	/// </summary>
	[SerializeField, GroupHeader(k_GroupHeaderCollectableSpawning), Range(0.0f, 1.0f), Tooltip("The chance that a creature swims off when the glass reaches it")]
	private float m_CollectableChanceToMove = 0.3f;

	[SerializeField, GroupHeader(k_GroupHeaderCollectableSpawning)]
	private PoolTreasureCollectable m_PawCollectablePrefab;
	/// <summary>
	/// Each of these defaults is cast from a single number: 10 for the first paw and for the
	/// interval, 15 for the rare creature.
	/// </summary>
	[SerializeField, GroupHeader(k_GroupHeaderCollectableSpawning), MinMaxLimit(MinMaxLimitAttribute.ELimitBy.OnlyConstants), Tooltip("How long into the game the first paw may come")]
	private MinMaxCurve m_PawCollectableStartTime = (MinMaxCurve)10.0f;
	[SerializeField, GroupHeader(k_GroupHeaderCollectableSpawning), MinMaxLimit(MinMaxLimitAttribute.ELimitBy.OnlyConstants), Tooltip("The time between paws")]
	private MinMaxCurve m_PawCollectableSpawnInterval = (MinMaxCurve)10.0f;
	[SerializeField, GroupHeader(k_GroupHeaderCollectableSpawning), MinMaxLimit(MinMaxLimitAttribute.ELimitBy.OnlyConstants), Tooltip("How long into the game the rare creature comes on the next ground piece")]
	private MinMaxCurve m_SpawnRareCollectableTime = (MinMaxCurve)15.0f;

	public PoolTreasureEnvironment environment
	{
		get { return m_Environment; }
	}

	public float startGameTime
	{
		get { return m_StartGameTime; }
	}

	public float timeToMaxDifficulty
	{
		get { return m_TimeToMaxDifficulty; }
	}

	/// <summary>
	/// AnimationCurve is a class, so callers get the stored curve itself, and changing a key on it
	/// changes these settings for every reader.
	/// </summary>
	public AnimationCurve moveSpeedOverTimeCurve
	{
		get { return m_MoveSpeedOverTimeCurve; }
	}

	public float worldMovementSpeed
	{
		get { return m_WorldMovementSpeed; }
	}

	public float lowTimeBoundaryUI
	{
		get { return m_LowTimeBoundaryUI; }
	}

	public float lowTimeBoundaryAudio
	{
		get { return m_LowTimeBoundaryAudio; }
	}

	public AudioVariationAsset lowTimeAudioClip
	{
		get { return m_LowTimeAudioClip; }
	}

	public AudioVariationAsset timeOutSfx
	{
		get { return m_TimeOutSfx; }
	}

	public int minCollectablesToSpawn
	{
		get { return m_MinCollectablesToSpawn; }
	}

	public int maxCollectablesToSpawn
	{
		get { return m_MaxCollectablesToSpawn; }
	}

	public float collectableChanceToMove
	{
		get { return m_CollectableChanceToMove; }
	}

	public PoolTreasureCollectable pawCollectablePrefab
	{
		get { return m_PawCollectablePrefab; }
	}

	public MinMaxCurve pawCollectableStartTime
	{
		get { return m_PawCollectableStartTime; }
	}

	public MinMaxCurve pawCollectableSpawnInterval
	{
		get { return m_PawCollectableSpawnInterval; }
	}

	/// <summary>
	/// With the defaults the rare creature is due at 15, after the first paw at 10.
	/// </summary>
	public MinMaxCurve spawnRareCollectableTime
	{
		get { return m_SpawnRareCollectableTime; }
	}
}
