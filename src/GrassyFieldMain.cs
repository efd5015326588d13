/*
 * Runs a minigame in which a pet character walks forward each active frame, the camera follows it
 * in LateUpdate, a touch-driven stick is projected onto a horizontal grass plane, and a 4-by-2
 * grid of pooled ground pieces is recycled ahead of the character. Task sets from the settings
 * asset are handed to a collectable task manager. The state field gates both the countdown and
 * collectable spawning. It moves to WaitingForUI when a set is issued, to InProgress when the task
 * panels finish showing, and to WaitingForTask when the set is completed.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(GrassyFieldSettings))]
[RequireComponent(typeof(RunnerWorld))]
public sealed class GrassyFieldMain : ScratchCollectMain<GrassyFieldSettings>
{
	/// <summary>
	/// Only InProgress drains the countdown and spawns task collectables; GiveTask sets
	/// WaitingForUI, the panel-visible callback sets InProgress and OnTasksComplete sets
	/// WaitingForTask.
	/// </summary>
	public enum ETaskState
	{
		WaitingForTask,
		WaitingForUI,
		InProgress,
	}

	[GroupHeader("GUI")]
	[SerializeField] private UILabel m_TimeUILabel;
	[GroupHeader("GUI")]
	[SerializeField] private TweenColor m_OnTimeGainColorTween;
	[GroupHeader("GUI")]
	[SerializeField] private TweenColor m_OnLowTimeColorTween;
	[GroupHeader("GUI")]
	[SerializeField] private GameObject m_TimeAddedPanel;
	[SerializeField, GroupHeader("General")]
	private MiniGameTaskPanelManager m_TaskPanelManager;
	[SerializeField, GroupHeader("GUI")]
	private UIFollowTarget m_NetFollowTarget;

	/// <summary>
	/// Indexed by column along the walk direction, then by row; row 0 holds foreground pieces, row
	/// 1 background pieces, and every piece is placed relative to element [1,1].
	/// </summary>
	private GrassyFieldGround[,] m_Ground;
	private Transform m_Camera;
	private RunnerWorld m_World;
	private MinigameCharacter m_Character;
	private Plane m_GrassPlane;
	/// <summary>
	/// Starts negative so the first collectable spawns on the first InProgress frame; afterwards it
	/// is reset to a sampled interval.
	/// </summary>
	private float m_TimeTillNextSpawn = -1.0f;

	private MiniGameCollectableTaskManager m_CollectableTaskManager;
	private CollectablesTaskData.TaskData m_CurrentTaskSet;
	private int m_CurrentTaskSetCompleteCount;

	private Coroutine m_GiveTaskCoroutine;
	/// <summary>
	/// Set while the two-second pre-gameover sequence runs; it halts ActiveUpdate's work and makes
	/// PrepareGameOver run only once.
	/// </summary>
	private bool m_GameEnding;
	private float m_TimeRemaining;
	private SRef m_TimeRemainingString;

	private bool m_PlayingLowTimeUI;
	/// <summary>
	/// Low-time audio counts as playing whenever a source is held, so dropping the reference lets
	/// UpdateTimers start the warning again.
	/// </summary>
	private bool playingLowTimeSfx
	{
		get { return m_LowTimeAudioSource != null; }
	}
	private AudioSource m_LowTimeAudioSource;

	private GrassyFieldStick m_TouchStick;
	private Transform worldTransform
	{
		get { return m_World.m_WorldObject.transform; }
	}

	/// <summary>
	/// Bear token countdown; -1 makes the first token spawn as soon as the start time has passed.
	/// </summary>
	private float m_PawTimeTillNextSpawn = -1.0f;
	private float m_PawCollectableStartTime = -1.0f;

	private ETaskState m_State;
	/// <summary>
	/// Difficulty steps up once per finished task set; the multiplier grows only past step 2 and is
	/// passed along with each new task set.
	/// </summary>
	private int m_CurrentDifficulty;
	private float m_CurrentDifficultyMultiplier;
	private bool m_WasTouchingScreen;

	private readonly int k_BugHuntBoolHash = Animator.StringToHash(k_BugHuntBoolName);

	/// <summary>
	/// Indices of the foreground piece the character is tracked in; leaving its bounds scrolls the
	/// grid by one column.
	/// </summary>
	private const int kTargetGroundX = 2;
	private const int kTargetGroundY = 0;

	private const string k_BugHuntBoolName = "BugHuntWalk";
	private const string k_TimeGainedReplaceSubstring = "<time>";

	/// <summary>
	/// The component stays disabled until GameStart, and the task manager refuses collectables
	/// until the first task panels have been shown.
	/// </summary>
	public override void Awake()
	{
		base.Awake();
		enabled = false;

		m_TimeRemainingString = new SRef(null);

		m_Ground = new GrassyFieldGround[4, 2];
		m_Camera = Camera.main.transform;

		m_World = GetComponent(typeof(RunnerWorld)) as RunnerWorld;
		m_World.enabled = false;

		// The plane sits grassPlaneHeight above this object and is the surface that touch rays
		// land on.
		m_GrassPlane.SetNormalAndPosition(Vector3.up, Vector3.up * (transform.position.y + m_Settings.grassPlaneHeight));

		if (!LucidStaticUtils.ObjectIsNull(m_TimeUILabel))
		{
			GUILabelLink.SetLink(string.Empty, m_TimeRemainingString, m_TimeUILabel, false);
		}

		m_CollectableTaskManager = new MiniGameCollectableTaskManager();
		m_CollectableTaskManager.m_AcceptCollectables = false;

		m_TaskPanelManager.Initialize(m_CollectableTaskManager);
		m_TaskPanelManager.onAllPanelsVisible += OnUIAnimationComplete;
	}

	public override void Start()
	{
		base.Start();

		// Removing the handlers first keeps each one attached only once if this runs more than
		// once.
		m_CollectableTaskManager.OnTaskDirtied -= OnTasksDirtied;
		m_CollectableTaskManager.OnTasksReceived -= OnTasksReceived;

		m_CollectableTaskManager.OnTaskDirtied += OnTasksDirtied;
		m_CollectableTaskManager.OnTasksReceived += OnTasksReceived;
	}

	/// <summary>
	/// Nothing here runs while the game-over sequence is active, so time, ground recycling and
	/// spawning freeze during it.
	/// </summary>
	protected override void ActiveUpdate()
	{
		if(!m_GameEnding)
		{
			// A ray that misses the plane leaves the touch stick where it was.
			Ray cameraRay = m_MainCamera.ScreenPointToRay(gameInput.position);

			float distanceToPlane;
			if(m_GrassPlane.Raycast(cameraRay, out distanceToPlane))
			{
				m_TouchStick.transform.position = cameraRay.GetPoint(distanceToPlane);
			}

			// PrepareGame points the character at world +X, so local forward matches the camera's
			// world-right motion in LateUpdate at the same speed.
			m_Character.transform.Translate(Vector3.forward * Time.deltaTime * m_Settings.characterMoveSpeed);
			UpdateTimers();

			UpdateGround();


			if(m_State == ETaskState.InProgress)
			{
				if(m_TimeTillNextSpawn > 0.0f)
				{
					m_TimeTillNextSpawn -= Time.deltaTime;
				}
				else
				{
					CreateCollectable();
					m_TimeTillNextSpawn = m_Settings.intermittentSpawnTime.value;
				}
			}

			// Bear tokens are not gated by the task state.
			if(canSpawnBearCollectables)
			{
				m_PawTimeTillNextSpawn -= Time.deltaTime;

				// Fires below 1 rather than 0, so each cooldown is effectively one second shorter;
				// the initial -1 triggers immediately.
				if(m_PawTimeTillNextSpawn < 1.0f)
				{
					SpawnTutorialCollectable();
				}
			}
		}
	}

	private bool canSpawnBearCollectables
	{
		get { return GameInfo.TimePlayed > m_PawCollectableStartTime; }
	}

	/// <summary>
	/// Time played always accumulates, but remaining time drains only while a task is in progress,
	/// so task panels and the gaps between tasks cost no time.
	/// </summary>
	private void UpdateTimers()
	{
		GameInfo.TimePlayed += Time.deltaTime;

		if(m_State == ETaskState.InProgress)
		{
			m_TimeRemaining -= Time.deltaTime;

			// At zero the value is clamped, the time-out sound plays through the warning source,
			// and the game-over sequence starts, which stops further calls.
			if(m_TimeRemaining <= 0)
			{
				m_TimeRemaining = 0;

				if(m_Settings.timeOutSfx != null)
				{
					if(m_LowTimeAudioSource != null)
					{
						m_LowTimeAudioSource.Stop();
					}
					m_Settings.timeOutSfx.Play(m_LowTimeAudioSource);
				}

				PrepareGameOver();
			}
		}

		// With the default boundary of 10, the tween starts at 10 or below and is reset once added
		// time lifts the value back above 10.
		if(!m_PlayingLowTimeUI)
		{
			if(m_TimeRemaining <= m_Settings.lowTimeWarningUI)
			{
				m_PlayingLowTimeUI = true;
				if(m_OnLowTimeColorTween != null)
				{
					m_OnLowTimeColorTween.Play(true);
				}
			}
		}
		else
		{
			if(m_TimeRemaining > m_Settings.lowTimeWarningUI)
			{
				m_PlayingLowTimeUI = false;

				if(m_OnLowTimeColorTween != null)
				{
					m_OnLowTimeColorTween.Reset(true);
					m_OnLowTimeColorTween.enabled = false;
				}
			}
		}

		// The warning sound follows the same pattern at the lower default boundary of 5; its
		// source is stored so it can be stopped when time is added.
		if(!playingLowTimeSfx)
		{
			if(m_TimeRemaining <= m_Settings.lowTimeWarningAudio && m_Settings.lowTimeWarningSfx != null)
			{
				m_LowTimeAudioSource = m_Settings.lowTimeWarningSfx.Play();
			}
		}
		else if(m_TimeRemaining > m_Settings.lowTimeWarningAudio && m_LowTimeAudioSource != null)
		{
			m_LowTimeAudioSource.Stop();
			m_LowTimeAudioSource = null;
		}

		m_TimeRemainingString.Value = LucidStaticUtils.FormatTimeToString(m_TimeRemaining);
	}

	/// <summary>
	/// Adds to the remaining countdown, not to GameInfo.TimePlayed.
	/// </summary>
	public override void AddTimePlayed(float p_Time)
	{
		m_TimeRemaining += p_Time;
	}

	/// <summary>
	/// Once the character leaves the tracked piece, column 0 is unspawned, columns 1 to 3 shift
	/// down by one, and a fresh column 3 is built; at most one shift happens per frame.
	/// </summary>
	private void UpdateGround()
	{
		Vector3 characterPos = m_Character.transform.position;
		GrassyFieldGround targetGround = m_Ground[kTargetGroundX, kTargetGroundY];

		// Height is flattened so only the horizontal position decides containment.
		characterPos.y = targetGround.transform.position.y;

		if(targetGround.m_Bounds.Contains(characterPos))
		{
			return;
		}

		int y = 0;
		for(y = 0; y < m_Ground.GetLength(1); y++)
		{
			m_Ground[0, y].Unspawn();
		}

		int xLen = m_Ground.GetLength(0) - 1;
		for(int x = 0; x < xLen; x++)
		{
			for(y = 0; y < m_Ground.GetLength(1); y++)
			{
				m_Ground[x, y] = m_Ground[x + 1, y];
			}
		}

		// New pieces are positioned from [1,1], which after the shift is the old column 2; with
		// pieces 10 wide, the new column lands 2 × (5 + 5) = 20 from that centre, next to the new
		// column 2.
		for(y = 0; y < m_Ground.GetLength(1); y++)
		{
			CreateGroundPiece(xLen, y);
		}
	}

	private void LateUpdate()
	{
		if(!m_bGamePaused && m_bGameRunning && !m_GameEnding)
		{
			m_Camera.Translate(Vector3.right * Time.deltaTime * m_Settings.characterMoveSpeed, Space.World);
		}
	}

	/// <summary>
	/// Builds the scene before play (world, pet model with wearables, touch stick, ground grid,
	/// grass particles) while updates stay disabled until GameStart.
	/// </summary>
	public override bool PrepareGame()
	{
		if(!base.PrepareGame())
		{
			return false;
		}

		enabled = false;
		m_World.enabled = true;
		m_World.InitWorld();

		if(m_TimeAddedPanel != null)
		{
			m_TimeAddedPanel.SetActive(false);
		}

		GameObject characterPrefab = null;
		Pet activePet = PetManager.SecondaryPet;
		if(activePet != null)
		{
			characterPrefab = activePet.m_ModelPrefab;
		}

		GameObject characterObject = Instantiate(characterPrefab, Vector3.zero, Quaternion.identity);

		m_Character = characterObject.AddComponent<MinigameCharacter>();
		m_Character.transform.SetParent(m_World.transform);

		CustomisableCharacter customisableCharacter = characterObject.AddComponent<CustomisableCharacter>();

		if(customisableCharacter != null)
		{
			customisableCharacter.ApplyWearables(PetManager.SecondaryPet.m_PetName);
		}

		m_TouchStick = Instantiate(m_Settings.grassTouchPrefab.gameObject).GetComponent(typeof(GrassyFieldStick)) as GrassyFieldStick;

		if(m_NetFollowTarget != null)
		{
			m_NetFollowTarget.target = m_TouchStick.transform;
		}

		// The middle piece must exist first because every other piece is positioned from it; the
		// loop then skips it.
		CreateGroundPiece(1, 1);

		for(int x = 0; x < m_Ground.GetLength(0); x++)
		{
			for(int y = 0; y < m_Ground.GetLength(1); y++)
			{
				if(x == 1 && y == 1)
				{
					continue;
				}

				CreateGroundPiece(x, y);
			}
		}

		//Shuffle particle system around a little for better look angles.
		if(m_Settings.characterGrassParticles.m_ParticleSystemPrefab != null)
		{
			m_Settings.characterGrassParticles.Instantiate(m_Character.transform);
			// The system is moved to grass height in world space, and its original local offset is
			// then added to the resulting local position.
			Vector3 originalPSPos = m_Settings.characterGrassParticles.m_PS.transform.localPosition;

			Vector3 grassPlanePos = Vector3.up * m_Settings.grassPlaneHeight;

			m_Settings.characterGrassParticles.m_PS.transform.position = (grassPlanePos);
			Vector3 newPSPos = m_Settings.characterGrassParticles.m_PS.transform.localPosition;

			m_Settings.characterGrassParticles.m_PS.transform.localPosition = newPSPos + originalPSPos;

			m_Settings.characterGrassParticles.Play();
		}

		GrassyFieldGround targetGround = m_Ground[kTargetGroundX, kTargetGroundY];
		Vector3 charStartPos = targetGround.transform.localPosition;

		// The character starts 1.5 units inside the piece's -X edge and 2.5 units inside its +Z
		// edge, at local height 0.
		charStartPos.x += -targetGround.m_Bounds.extents.x + 1.5f;
		charStartPos.y = 0.0f;
		charStartPos.z += targetGround.m_Bounds.extents.z - 2.5f;

		m_Character.transform.localPosition = charStartPos;
		m_Character.transform.rotation = Quaternion.LookRotation(Vector3.right);

		return true;
	}

	/// <summary>
	/// Resets score, time and difficulty, samples when bear tokens may begin, enables updates and
	/// issues the first task set.
	/// </summary>
	public override bool GameStart()
	{
		if(!base.GameStart())
		{
			return false;
		}

		m_TimeRemaining = m_Settings.gameStartDuration;
		// Speed is passed as a ratio; the defaults give 1 / 7 ≈ 0.14.
		m_Character.SetSpeed(m_Settings.characterMoveSpeed / m_Settings.characterMaxMoveSpeed);
		m_Character.animator.SetBool(k_BugHuntBoolHash, true);

		GameInfo.Score = 0;
		m_CurrentDifficulty = 0;
		m_CurrentDifficultyMultiplier = 0;
		m_CurrentTaskSetCompleteCount = 0;

		m_PawCollectableStartTime = m_Settings.bearCollectableStartTime.value;
		m_PawTimeTillNextSpawn = -1.0f;

		enabled = true;

		m_GameEnding = false;

		GiveTask();

		if(m_OnLowTimeColorTween != null)
		{
			m_OnLowTimeColorTween.enabled = false;
			m_OnLowTimeColorTween.Reset(false);
		}

		return true;
	}
		
	/// <summary>
	/// Restarts without rebuilding the scene and refills every ground piece; clearing m_GameEnding
	/// also keeps a pending BeginGameOver from calling GameOver.
	/// </summary>
	public override void OnReset()
	{
		base.OnReset();
		m_PawCollectableStartTime = m_Settings.bearCollectableStartTime.value;
		m_PawTimeTillNextSpawn = -1.0f;

		GameInfo.Score = 0;

		m_TimeRemaining = m_Settings.gameStartDuration;

		m_Character.animator.SetBool(k_BugHuntBoolHash, true);
		m_Character.SetSpeed(m_Settings.characterMoveSpeed / m_Settings.characterMaxMoveSpeed);

		m_CurrentDifficulty = 0;
		m_CurrentDifficultyMultiplier = 0;
		m_CurrentTaskSetCompleteCount = 0;

		enabled = true;
		m_bGameRunning = true;

		m_GameEnding = false;

		GiveTask();

		for(int x = 0; x < m_Ground.GetLength(0); x++)
		{
			for(int y = 0; y < m_Ground.GetLength(1); y++)
			{
				m_Ground[x, y].ClearObjects();
				m_Ground[x, y].CreateFlowers();
			}
		}

		if(m_OnLowTimeColorTween != null)
		{
			m_OnLowTimeColorTween.enabled = false;
			m_OnLowTimeColorTween.Reset(false);
		}

		if(m_TimeAddedPanel != null)
		{
			m_TimeAddedPanel.SetActive(false);
		}
	}

	/// <summary>
	/// The warning source is dropped on pause; if time is still under the audio boundary after
	/// resuming, UpdateTimers starts a new one.
	/// </summary>
	public override void SetPause(bool bPause)
	{
		base.SetPause(bPause);
		enabled = !bPause;

		if(m_LowTimeAudioSource != null)
		{
			m_LowTimeAudioSource.Stop();
			m_LowTimeAudioSource = null;
		}
	}

	public override bool GameOver()
	{
		if(!base.GameOver())
		{
			return false;
		}

		enabled = false;

		// Only the foreground row is cleared.
		for(int x = 0; x < m_Ground.GetLength(0); x++)
		{
			m_Ground[x, kTargetGroundY].ClearObjects();
		}

		// Stops a pending task hand-out so no set is issued after the game ends.
		if(m_GiveTaskCoroutine != null)
		{
			StopCoroutine(m_GiveTaskCoroutine);
		}

		if(m_LowTimeAudioSource != null)
		{
			m_LowTimeAudioSource.Stop();
			m_LowTimeAudioSource = null;
		}

		return true;
	}

	public override bool CloseGame()
	{
		if(!base.CloseGame())
		{
			return false;
		}

		enabled = false;

		if(m_Character != null)
		{
			Destroy(m_Character.gameObject);
		}

		if(m_TouchStick != null)
		{
			Destroy(m_TouchStick.gameObject);
		}

		for(int x = 0; x < m_Ground.GetLength(0); x++)
		{
			for(int y = 0; y < m_Ground.GetLength(1); y++)
			{
				PoolComponent.DestroyAll(m_Ground[x, y]);
			}
		}

		m_Settings.taskData.CleanupCollectables();

		if(m_GiveTaskCoroutine != null)
		{
			StopCoroutine(m_GiveTaskCoroutine);
		}
		
		m_World.enabled = false;
		m_World.CleanUp();

		ChallengeManager.Instance.MarkChallengeComplete(ChallengeManager.InteractionType.BugHunt);

		return true;
	}

	/// <summary>
	/// Freezes the character and starts the delayed sequence; the flag makes repeated calls do
	/// nothing.
	/// </summary>
	private void PrepareGameOver()
	{
		if(!m_GameEnding)
		{
			m_GameEnding = true;

			m_Character.animator.SetBool(k_BugHuntBoolHash, false);
			m_Character.SetSpeed(0.0f);
			StartCoroutine(BeginGameOver());

			if(m_Settings.playGameOverMusicInPrepareGameOver)
			{
				VolumeController.FadeTo(m_GameOverMusic, m_FadeTime);
			}
		}
	}

	/// <summary>
	/// Hides the GUI, waits a second, kills the collectables held by each foreground piece, waits
	/// another second, then calls GameOver unless a reset cleared the flag in the meantime.
	/// </summary>
	private IEnumerator BeginGameOver()
	{
		GUIController.SwitchToNone();

		yield return new WaitForSeconds(1.0f);

		int xMax = m_Ground.GetLength(0);
		for(int x = 0; x < xMax; x++)
		{
			// Row 0 is the same row as kTargetGroundY.
			int pooledCount = m_Ground[x, 0].m_PooledObjects.size;

			for(int i = 0; i < pooledCount; i++)
			{
				var collectable = m_Ground[x, kTargetGroundY].m_PooledObjects[i] as ObjectCollectable;

				if(collectable != null)
				{
					collectable.Kill();
				}
			}
		}

		yield return new WaitForSeconds(1.0f);

		if(m_GameEnding)
		{
			m_GameEnding = false;

			GameOver();
		}
	}

	/// <summary>
	/// Row 0 spawns from the foreground prefab and other rows from the background prefab. Each step
	/// in index away from [1,1] offsets the piece by the sum of both half-extents, so (0,0) moves
	/// one step back in both x and z.
	/// </summary>
	private void CreateGroundPiece(int x, int y)
	{
		GrassyFieldGround newPiece = PoolComponent.Spawn<GrassyFieldGround>(y == 0 ? m_Settings.groundPrefab : m_Settings.backGroundPrefab);
		m_Ground[x, y] = newPiece;

		Vector3 newPosition = Vector3.zero;

		if(x != 1 || y != 1)
		{
			GrassyFieldGround middlePiece = m_Ground[1, 1];

			Bounds middleBounds = middlePiece.m_Bounds;
			Vector3 middleExtents = middleBounds.extents;
			newPosition = middleBounds.center;

			// Bounds are finalized here as well, so the new piece's extents are valid for the
			// offset.
			newPiece.FinalizeBounds();

			newPosition.x += (middleExtents.x + newPiece.m_Bounds.extents.x) * (x - 1);
			newPosition.z += (middleExtents.z + newPiece.m_Bounds.extents.z) * (y - 1);
		}
		else
		{
			newPosition = worldTransform.position;
		}

		// Every piece sits at grass height above the world object, whatever the middle piece's
		// centre height.
		newPosition.y = (worldTransform.position.y + m_Settings.grassPlaneHeight);

		newPiece.transform.position = newPosition;
		newPiece.transform.SetParent(worldTransform);
		newPiece.FinalizeBounds();//Get half extents for bounds on camera boundaries.
		newPiece.CreateFlowers();
	}

	/// <summary>
	/// Spawns a collectable for one of the current tasks, parents it under the world object and
	/// registers it with the task manager.
	/// </summary>
	private void CreateCollectable()
	{
		ScratchCollectScratchPost collectable = PoolComponent.Spawn<ScratchCollectScratchPost>(GetRandomTaskCollectable());
		collectable.transform.position = GetRandomPositionOnLine();
		collectable.transform.SetParent(worldTransform);

		m_CollectableTaskManager.TrackCollectable(collectable);
	}

	/// <summary>
	/// Random.value * 2 - 1 lies in [-1, 1], so the default width of 3 puts the point up to 1.5
	/// either side. The point is then shifted along the character's right by the side offset,
	/// pushed ahead by the forward distance, and raised by the grass height.
	/// </summary>
	private Vector3 GetRandomPositionOnLine()
	{
		Vector3 charRight = m_Character.transform.right;
		Vector3 halfLine = charRight * m_Settings.spawnLineWidth * 0.5f;
		Vector3 position = halfLine * (Random.value * 2 - 1);
		position += m_Character.transform.position;
		position += charRight * m_Settings.spawnDistanceSideOfPlayer;
		position += m_Character.transform.forward * m_Settings.spawnDistanceInfrontOfPlayer;
		position.y += m_Settings.grassPlaneHeight;

		return position;
	}

	/// <summary>
	/// Advances difficulty once the current set has been completed its required number of times,
	/// then picks the set for that difficulty; with no task data nothing happens and the state is
	/// left unchanged.
	/// </summary>
	private void GiveTask()
	{
		CollectablesTaskData taskData = m_Settings.taskData;
		if(taskData == null)
		{
			return;
		}

		if(m_CurrentTaskSet != null && m_CurrentTaskSetCompleteCount >= m_CurrentTaskSet.m_CompletionAmount)
		{
			m_CurrentDifficulty++;
			m_CurrentTaskSetCompleteCount = 0;

			if(m_CurrentDifficulty > 2)
			{
				m_CurrentDifficultyMultiplier += m_Settings.difficultyIncreasePercent;
			}
		}

		if(m_CurrentDifficulty <= 0)
		{
			m_CurrentTaskSet = taskData.m_EasyTasks;
		}
		else
		{
			// Odd steps use medium sets and even steps hard ones: step 1 is medium, step 2 hard,
			// step 3 medium with multiplier 0.25 at the default increase, and step 4 hard with
			// 0.5.
			m_CurrentTaskSet = (m_CurrentDifficulty % 2 != 0) ? taskData.m_MediumTasks : taskData.m_HardTasks;
		}

		m_CollectableTaskManager.GiveNewTasks(m_CurrentTaskSet, m_CurrentDifficultyMultiplier);

		// Spawning and the countdown wait until the panels report visible through
		// OnUIAnimationComplete.
		m_State = ETaskState.WaitingForUI;
	}

	private void OnTasksDirtied()
	{
		if(m_CollectableTaskManager.allTasksComplete)
		{
			OnTasksComplete();
		}
	}

	/// <summary>
	/// Counts the set as done, grants its reward, pauses spawning and time, and schedules the next
	/// set after timeBetweenTasks.
	/// </summary>
	private void OnTasksComplete()
	{
		m_CurrentTaskSetCompleteCount++;

		MinigameCollectable reward = m_CurrentTaskSet.m_CompletionReward;
		if(reward != null)
		{
			reward.GrantRewards(this);
		}

		m_State = ETaskState.WaitingForTask;
		m_GiveTaskCoroutine = StartCoroutine(GrantNewTaskIn(m_Settings.timeBetweenTasks));

		if(m_Settings.taskCompleteSfx != null)
		{
			m_Settings.taskCompleteSfx.Play();
		}

		// The panel shows the reward's score points, and only for rewards that have a score part.
		if(m_TimeAddedPanel != null && reward != null && reward.hasScoreReward)
		{
			UILabel label = m_TimeAddedPanel.GetComponentInChildren(typeof(UILabel), true) as UILabel;

			if(label != null)
			{
				label.text = reward.scorePoints.ToString();
			}

			m_TimeAddedPanel.SetActive(true);
		}
	}

	private void OnTasksReceived()
	{
	}

	private void OnUIAnimationComplete()
	{
		m_State = ETaskState.InProgress;
		m_CollectableTaskManager.m_AcceptCollectables = true;
	}

	/// <summary>
	/// Collectables are refused for the whole delay before GiveTask runs.
	/// </summary>
	private IEnumerator GrantNewTaskIn(float p_TimeToTask)
	{
		m_CollectableTaskManager.m_AcceptCollectables = false;
		yield return new WaitForSeconds(p_TimeToTask);
		GiveTask();
	}

	private ScratchCollectScratchPost GetRandomTaskCollectable()
	{
		if(LucidStaticUtils.ObjectIsNull(m_CollectableTaskManager))
		{
			return null;
		}

		// Chooses uniformly among the current tasks; the cast gives null when the task's
		// collectable is not a scratch post.
		int randomIndex = Random.Range(0, m_CollectableTaskManager.m_Tasks.size);
		MinigameCollectable collectable = m_CollectableTaskManager.m_Tasks[randomIndex].m_Collectable;
		return collectable as ScratchCollectScratchPost;
	}

	/// <summary>
	/// Uses the same spawn line as task collectables, but the token is neither parented to the
	/// world nor tracked by the task manager.
	/// </summary>
	private void SpawnTutorialCollectable()
	{
		ScratchCollectScratchPost collectable = PoolComponent.Spawn<ScratchCollectScratchPost>(m_Settings.bearCollectablePrefab);
		collectable.transform.position = GetRandomPositionOnLine();
		m_PawTimeTillNextSpawn = m_Settings.bearCollectableCooldown.value;
	}
}
