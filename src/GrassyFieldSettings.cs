/*
 * Holds the inspector-tuned values for the grassy field minigame and exposes each one through a
 * read-only property that GrassyFieldMain reads at runtime. Every property returns its field
 * unchanged except the side spawn offset, which is negated.
 */
using UnityEngine;

public sealed class GrassyFieldSettings : ScratchCollectSettings
{
	private const string k_GroupHeaderCollectableSpawning = "Collectable Spawning";

	/// <summary>
	/// Source of the easy, medium and hard task sets that GiveTask cycles through; when it is
	/// unset, no tasks are issued.
	/// </summary>
	[GroupHeader("Data")]
	[SerializeField, Tooltip("The data asset containing all of the 'shopping list' tasks for the grassy fields game")]
	private CollectablesTaskData m_TaskData;

	/// <summary>
	/// Spawned for row 0 of the ground grid; its bounds decide when the grid scrolls.
	/// </summary>
	[SerializeField, GroupHeader("Prefabs")]
	private GrassyFieldGround m_GroundPrefab;
	/// <summary>
	/// Spawned for every row other than 0.
	/// </summary>
	[SerializeField, GroupHeader("Prefabs")]
	private GrassyFieldGround m_BackGroundPrefab;
	[SerializeField, GroupHeader("Prefabs"), Tooltip("The prefab that the player will move with their finger")]
	private GrassyFieldStick m_GrassTouchParticlesPrefab;

	/// <summary>
	/// Instantiated under the character and moved to grass height before it plays.
	/// </summary>
	[SerializeField]
	private ParticleSystemInfo m_CharacterGrassParticles;

	[GroupHeader("Audio"), SerializeField, Tooltip("The Sfx to play when a task has been completed")]
	private AudioVariationAsset m_TaskCompleteSfx;
	/// <summary>
	/// Started once remaining time falls to the audio boundary; the returned source is kept so the
	/// sound can be stopped.
	/// </summary>
	[GroupHeader("Audio"), SerializeField]
	private AudioVariationAsset m_LowTimeBoundarySfx;
	/// <summary>
	/// Played through the warning source when time runs out.
	/// </summary>
	[GroupHeader("Audio"), SerializeField]
	private AudioVariationAsset m_TimeOutSfx;
	[GroupHeader("Audio"), SerializeField, Tooltip("As the game features a pre-gameover sequence, should the gameover music start playing then?")]
	private bool m_PlayGameOverMusicInPrepare;

	/// <summary>
	/// Remaining time at GameStart and OnReset; Reset restores the same default.
	/// </summary>
	[SerializeField, GroupHeader("Gameplay"), Tooltip("How much time the player starts the game with")]
	private float m_GameStartDuration = 40.0f;
	/// <summary>
	/// Used for the touch plane, ground height, spawn height and grass particles.
	/// </summary>
	[SerializeField, GroupHeader("Gameplay"), Tooltip("How high the grass is (this won't need changing often)")]
	private float m_GrassPlaneHeight = 1.5f;
	[SerializeField, GroupHeader("Gameplay")]
	private float m_CharacterMoveSpeed = 1.0f;
	/// <summary>
	/// SetSpeed receives the move speed divided by this value; the defaults give 1 / 7.
	/// </summary>
	[SerializeField, GroupHeader("Gameplay")]
	private float m_CharacterMaxMoveSpeed = 7.0f;
	/// <summary>
	/// Delay between finishing a set and receiving the next one, during which collectables are
	/// refused.
	/// </summary>
	[SerializeField, GroupHeader("Gameplay")]
	private float m_TimeBetweenTasks = 3.0f;
	/// <summary>
	/// Added to the multiplier at each difficulty step past 2, so 0.25 gives 0.25, then 0.5, then
	/// 0.75.
	/// </summary>
	[SerializeField, Range(0.0f, 1.0f), Tooltip("When the task difficulty increases, what percent should it increase by")]
	private float m_DifficultyIncreasePct = 0.25f;


	/// <summary>
	/// Remaining time at or below which the label tween plays.
	/// </summary>
	[SerializeField, GroupHeader("GUI")]
	private float m_LowTimeBoundaryUI = 10.0f;
	/// <summary>
	/// Lower threshold at which the warning sound starts.
	/// </summary>
	[SerializeField, GroupHeader("Audio")]
	private float m_LowTimeBoundaryAudio = 5.0f;

	[SerializeField, GroupHeader("Localisation"), Localize("Bug Hunt")]
	private string m_TimeGainedLocKey = "BugHunt_TimeChangeSeconds";

	[SerializeField, GroupHeader(k_GroupHeaderCollectableSpawning), Tooltip("The collectable to place to unlock the tutorial for this game")]
	private ScratchCollectScratchPost m_BearCollectablePrefab;

	/// <summary>
	/// Sampled at game start; bear tokens appear once time played exceeds it.
	/// </summary>
	[SerializeField, GroupHeader(k_GroupHeaderCollectableSpawning), MinMaxLimit(MinMaxLimitAttribute.ELimitBy.OnlyConstants), Tooltip("How long into the game should the first bear token spawn?")]
	private MinMaxCurve m_BearCollectableStartTime;

	[SerializeField, Tooltip("The length of the perpindicular line infront of the player in which a spawn can occur"), GroupHeader(k_GroupHeaderCollectableSpawning)]
	private float m_SpawnLineWidth = 3.0f;

	[SerializeField, GroupHeader(k_GroupHeaderCollectableSpawning), Tooltip("How far infront of the player should the spawn line be?")]
	private float m_SpawnDistance = 3.0f;

	/// <summary>
	/// Negated by spawnDistanceSideOfPlayer, so the default of 1 shifts spawns one unit along the
	/// character's negative right axis.
	/// </summary>
	[SerializeField, GroupHeader(k_GroupHeaderCollectableSpawning)]
	private float m_SpawnForwardDepthOffset = 1.0f;
	/// <summary>
	/// Sampled again after each spawn while a task is in progress.
	/// </summary>
	[SerializeField, GroupHeader(k_GroupHeaderCollectableSpawning), Tooltip("The time between spawns on the spawn line"), MinMaxLimit(MinMaxLimitAttribute.ELimitBy.OnlyConstants)]
	private MinMaxCurve m_SpawnIntermittentTime = 1.0f;

	/// <summary>
	/// Sampled after each bear token; the countdown fires below 1 second, so tokens arrive about a
	/// second sooner than this.
	/// </summary>
	[SerializeField, GroupHeader(k_GroupHeaderCollectableSpawning), MinMaxLimit(MinMaxLimitAttribute.ELimitBy.OnlyConstants), Tooltip("How much time should there be between bear collectable spawns")]
	private MinMaxCurve m_BearCollectableCooldown;

	public float gameStartDuration
	{
		get { return m_GameStartDuration; }
	}
	public float grassPlaneHeight
	{
		get { return m_GrassPlaneHeight; }
	}
	public float characterMoveSpeed
	{
		get { return m_CharacterMoveSpeed; }
	}

	public float characterMaxMoveSpeed
	{
		get { return m_CharacterMaxMoveSpeed; }
	}

	public CollectablesTaskData taskData
	{
		get { return m_TaskData; }
	}

	public GrassyFieldGround groundPrefab
	{
		get { return m_GroundPrefab; }
	}

	public GrassyFieldGround backGroundPrefab
	{
		get { return m_BackGroundPrefab; }
	}

	public GrassyFieldStick grassTouchPrefab
	{
		get { return m_GrassTouchParticlesPrefab; }
	}

	public float timeBetweenTasks
	{
		get { return m_TimeBetweenTasks; }
	}

	public ScratchCollectScratchPost bearCollectablePrefab
	{
		get { return m_BearCollectablePrefab; }
	}

	public MinMaxCurve bearCollectableStartTime
	{
		get { return m_BearCollectableStartTime; }
	}

	public MinMaxCurve bearCollectableCooldown
	{
		get { return m_BearCollectableCooldown; }
	}
	public float difficultyIncreasePercent
	{
		get { return m_DifficultyIncreasePct; }
	}

	public AudioVariationAsset taskCompleteSfx
	{
		get { return m_TaskCompleteSfx; }
	}

	public ParticleSystemInfo characterGrassParticles
	{
		get { return m_CharacterGrassParticles; }
	}

	public float lowTimeWarningUI
	{
		get { return m_LowTimeBoundaryUI; }
	}

	public float lowTimeWarningAudio
	{
		get { return m_LowTimeBoundaryAudio; }
	}

	public AudioVariationAsset lowTimeWarningSfx
	{
		get { return m_LowTimeBoundarySfx; }
	}

	public AudioVariationAsset timeOutSfx
	{
		get { return m_TimeOutSfx; }
	}

	public string timeGainedLocKey
	{
		get { return m_TimeGainedLocKey; }
	}

	public bool playGameOverMusicInPrepareGameOver
	{
		get { return m_PlayGameOverMusicInPrepare; }
	}

	public float spawnLineWidth
	{
		get { return m_SpawnLineWidth; }
	}

	public float spawnDistanceInfrontOfPlayer
	{
		get { return m_SpawnDistance; }
	}

	public float spawnDistanceSideOfPlayer
	{
		get { return -m_SpawnForwardDepthOffset; }
	}

	public MinMaxCurve intermittentSpawnTime
	{
		get { return m_SpawnIntermittentTime; }
	}

	/// <summary>
	/// Unity calls this when the component is reset in the editor; only the start duration is
	/// restored.
	/// </summary>
	private void Reset()
	{
		m_GameStartDuration = 40.0f;
	}
}
