using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The chase runner's settings: the environments the track is built from (each a RunnerEnvironment
/// of pieces, obstacles and ambience, and the transitions between them) and when they change, each
/// environment's fog, the start and home end pieces, the collectables that pattern values name, the
/// speed over time, the chaser's and the camera's distances, the voice lines and sounds.
/// </summary>
public class RunnerJigsawSettings : RunnerMinigameSettings
{
	protected const string kGroupHeaderEnvironments = "Environments";
	protected const string kGroupHeaderVO = "VO";

	/// <summary>
	/// What changes the environment: its timer, a mistake, or both.
	/// </summary>
	[Flags]
	public enum EEnvironmentChangeConditional
	{
		None = 0,
		Timer = 1,
		OnMistake = 2,
	}

	/// <summary>
	/// One environment of the track. A transition (isTransition) leads from the environment of its
	/// type to its transitionType.
	/// </summary>
	[Serializable]
	public class EnvironmentInfo
	{
		[SerializeField] private EEnvironment m_Type;
		[SerializeField] private bool m_IsTransition;
		[SerializeField] private EEnvironment m_TransitionType;
		[SerializeField] private RunnerEnvironment m_Environment;

		/// <summary>
		/// Played as the camera reaches the environment.
		/// </summary>
		public C_VOGroup m_TransitionVO;

		public EEnvironment type { get { return m_Type; } }
		public bool isTransition { get { return m_IsTransition; } }
		public EEnvironment transitionType { get { return m_TransitionType; } }
		public RunnerEnvironment environment { get { return m_Environment; } }

		public EnvironmentAmbience audioAmbience { get { return m_Environment.audioAmbience; } }

		public bool hasAudioAmbience
		{
			get { return audioAmbience != null && audioAmbience.m_Ambience != null; }
		}

		public bool ContainsLaneSegment(RunnerJigsawPiece p_Piece)
		{
			return m_Environment.ContainsLaneSegment(p_Piece);
		}

		public RunnerJigsawPiece GetRandomPiece()
		{
			return m_Environment.randomLaneSegment;
		}

		public PoolComponent GetRandomGroundObstacle()
		{
			return m_Environment.randomDodgeObstacle;
		}
	}

	/// <summary>
	/// An environment's fog, blended to when the camera reaches it, and its fog particles.
	/// </summary>
	[Serializable]
	public class C_EnvironmentFog
	{
		public EEnvironment m_Environment;
		public FogController.FogSettings m_FogSettings = new FogController.FogSettings();
		public float m_BlendTime = 1.0f;
		public ParticleSystem m_ParticleSystem;

		public void ActivateParticleSystem(bool p_Active)
		{
			if (m_ParticleSystem != null)
			{
				m_ParticleSystem.gameObject.SetActive(p_Active);
			}
		}
	}

	/// <summary>
	/// The collectable that a pattern value names (value 1 is the first entry).
	/// </summary>
	[Serializable]
	public class C_CollectableData
	{
		public RunnerJigsawCollectable m_Collectable;
	}

	[GroupHeader(kGroupHeaderEnvironments)]
	[SerializeField] protected EnvironmentInfo[] m_Environments = new EnvironmentInfo[0];
	[GroupHeader(kGroupHeaderEnvironments)]
	[SerializeField] protected EEnvironmentChangeConditional m_EnvironmentChangeConditionals = EEnvironmentChangeConditional.Timer;
	public EEnvironmentChangeConditional environmentChangeConditionals { get { return m_EnvironmentChangeConditionals; } }
	[GroupHeader(kGroupHeaderEnvironments)]
	[SerializeField] protected float m_TimePerEnvironment = 20.0f;
	public float timePerEnvironment { get { return m_TimePerEnvironment; } }
	[GroupHeader(kGroupHeaderEnvironments)]
	public List<C_EnvironmentFog> m_FogSettings = new List<C_EnvironmentFog>();

	[GroupHeader(k_GroupHeaderPrefabs)]
	[SerializeField] protected RunnerJigsawPiece m_StartingPiece;
	public RunnerJigsawPiece startingPiece { get { return m_StartingPiece; } }
	[GroupHeader(k_GroupHeaderPrefabs)]
	[SerializeField] protected RunnerJigsawEndPiece m_EndPiece;
	public RunnerJigsawEndPiece endPiece { get { return m_EndPiece; } }
	[GroupHeader(k_GroupHeaderPrefabs)]
	public C_CollectableData[] m_CollectableData = new C_CollectableData[0];

	[GroupHeader(kGroupHeaderGame)]
	[SerializeField] protected float m_TimeTillMaxSpeed = 60.0f;
	public float timeTillMaxSpeed { get { return m_TimeTillMaxSpeed; } }
	/// <summary>
	/// The runner's speed multiplier over the time played, up to timeTillMaxSpeed.
	/// </summary>
	[GroupHeader(kGroupHeaderGame)]
	[SerializeField] protected AnimationCurve m_SpeedMultiplierCurve = AnimationCurve.Linear(0.0f, 1.0f, 1.0f, 1.0f);
	public AnimationCurve speedMultiplierCurve { get { return m_SpeedMultiplierCurve; } }
	/// <summary>
	/// How far along the track the chaser runs from the player (negative: behind).
	/// </summary>
	[GroupHeader(kGroupHeaderGame)]
	[SerializeField] protected float m_ChaserDistanceFromTarget = -6.0f;
	public float chaserDistanceFromTarget { get { return m_ChaserDistanceFromTarget; } }
	/// <summary>
	/// The camera boom; its distance is how far along the track the camera runs from the player.
	/// </summary>
	[GroupHeader(kGroupHeaderGame)]
	[SerializeField] protected CameraBoom.Settings m_CameraBoomSettings = new CameraBoom.Settings();
	public CameraBoom.Settings cameraBoomSettings { get { return m_CameraBoomSettings; } }
	[GroupHeader(kGroupHeaderGame)]
	[SerializeField] protected bool m_InstructionsOnReset = false;
	public bool instructionsOnReset { get { return m_InstructionsOnReset; } }
	/// <summary>
	/// A run home in less time than this counts for the rush-home challenge.
	/// </summary>
	[GroupHeader(kGroupHeaderGame)]
	[SerializeField] protected float m_RushHomeTime = 60.0f;
	public float ach_rushHomeTime { get { return m_RushHomeTime; } }

	[GroupHeader("GUI")]
	[SerializeField] protected float m_DialogShowTime = 2.0f;
	public float dialogShowTime { get { return m_DialogShowTime; } }
	[GroupHeader("GUI")]
	public AmbientInteraction m_HowToPlayPopUp;

	[GroupHeader(kGroupHeaderVO)]
	public C_VOGroup m_StartVO;
	[GroupHeader(kGroupHeaderVO)]
	public C_VOGroup m_StartFriendlyVO;
	[GroupHeader(kGroupHeaderVO)]
	public C_VOGroup m_MyFriendVO;
	[GroupHeader(kGroupHeaderVO)]
	public float m_InitialEnvironmentVODelay = 2.0f;
	[GroupHeader(kGroupHeaderVO)]
	public float m_StartFriendlyVODelay = 4.0f;
	[GroupHeader(kGroupHeaderVO)]
	public float m_RunVOReminderMinTime = 8.0f;
	[GroupHeader(kGroupHeaderVO)]
	public float m_RunVOReminderMaxTime = 15.0f;
	/// <summary>
	/// The chance, 0 to 100, that a reminder is followed by the "my friend" line after its delay.
	/// </summary>
	[GroupHeader(kGroupHeaderVO)]
	public float m_MyFriendPlayChance = 25.0f;
	[GroupHeader(kGroupHeaderVO)]
	public float m_MyFriendPlayDelay = 2.0f;

	[GroupHeader(kGroupHeaderAudio)]
	public AudioVariationAsset m_StumbleAudio;
	[GroupHeader(kGroupHeaderAudio)]
	public AudioVariationAsset m_ChaserObstacleCrashAudio;
	[GroupHeader(kGroupHeaderAudio)]
	[SerializeField] protected AudioVariationAsset m_OnGameEndedAudio;
	public AudioVariationAsset onGameEndedAudio { get { return m_OnGameEndedAudio; } }

	/// <summary>
	/// The first environment that is not a transition.
	/// </summary>
	public EnvironmentInfo GetStartingEnvironment()
	{
		return Array.Find(m_Environments, e => !e.isTransition);
	}

	public void GetEnvironments(ref EnvironmentInfo[] p_Environments)
	{
		p_Environments = m_Environments;
	}

	/// <summary>
	/// Fills the pools of every piece, obstacle and collectable a run uses before it starts.
	/// </summary>
	public void PrePoolPoolableAssets()
	{
		for (int i = 0; i < m_Environments.Length; ++i)
		{
			m_Environments[i].environment.PrePoolPoolableAssets(m_Environments[i].isTransition);
		}
		for (int i = 0; i < m_CollectableData.Length; ++i)
		{
			PoolComponent.PrePoolPrefab<PoolComponent>(m_CollectableData[i].m_Collectable, 28);
		}
		PoolComponent.PrePoolPrefab<RunnerJigsawPiece>(m_StartingPiece, 1);
		PoolComponent.PrePoolPrefab<RunnerJigsawPiece>(m_EndPiece, 1);
	}

	public void DestroyPoolableAssets()
	{
		for (int i = 0; i < m_Environments.Length; ++i)
		{
			m_Environments[i].environment.DestroyPoolableAssets();
		}
		for (int i = 0; i < m_CollectableData.Length; ++i)
		{
			PoolComponent.DestroyAll(m_CollectableData[i].m_Collectable);
		}
		PoolComponent.DestroyAll(m_StartingPiece);
		PoolComponent.DestroyAll(m_EndPiece);
	}
}
