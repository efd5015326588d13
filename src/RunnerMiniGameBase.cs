/*
 * Runs the shared lane-switching loop for runner minigames. Awake finds the RunnerWorld and runner
 * character among the children, and FixedUpdate advances the played-time clock and calls the
 * subclass's ActiveUpdate only while the game is running and not paused. Each swipe message is
 * flipped as configured, sorted into a direction by its angle, and then either applied as a lane
 * change or queued while the runner is mid-switch; OnReturnedToRunning replays the queued swipe.
 * Mistakes are counted up to the settings limit and reported through OnMistake and
 * OnMaxMistakesReached. PrepareGame creates the pattern data that OnReset later reuses, and
 * CloseGame discards it.
 */
using System;
using UnityEngine;

public abstract class RunnerMiniGameBase<RunnerSettingsType, RunnerCharacterType> : MiniGameMain<RunnerSettingsType>
	where RunnerSettingsType : RunnerMinigameSettings
	where RunnerCharacterType : RunnerCharacter
{
	protected const string kGroupHeaderGame = "Game";
	
	/// <summary>
	/// Inspector switches for input: bInvertX and bInvertY flip the raw swipe axes before
	/// classification, bProcessSwipes gates all swipe input, and bAllowSwipeQueueing keeps the
	/// latest swipe made during a lane switch.
	/// </summary>
	[Serializable]
	public class Swiping
	{
		public bool bInvertX;
		
		public bool bInvertY;

		public bool bProcessSwipes = true;

		public bool bAllowSwipeQueueing = true;
	}

	enum EGameState
	{
		Inactive,
		PendingPrepare,
		Preparing,
		Starting,
		Started,
		Ending,
		Ended
	}

	[GroupHeader("GUI")]
	[SerializeField] protected UILabel _timeLabel;
	[GroupHeader("GUI")]
	[SerializeField] protected UILabel _bestTimeLabel;

	[GroupHeader(kGroupHeaderGame)]
	[SerializeField] protected Swiping _swipingRules = new Swiping();

	enum EMoveDirection
	{
		Left,
		Right
	}

	public enum ESwipeDirection
	{
		None,
		Left,
		Right,
		Up,
		Down
	}

	protected RunnerWorld m_World;
	protected RunnerCharacterType m_Runner;

	protected ICollectablePatternData m_PatternData;
	protected float m_MoveSpeed;

	protected bool m_AllowSwiping;
	/// <summary>
	/// Holds at most one swipe, so a newer swipe during the same lane switch overwrites an older
	/// one.
	/// </summary>
	ESwipeDirection m_QueuedSwipe = ESwipeDirection.None;

	int m_MistakeCount = 0;
	public int mistakeCount
	{
		get { return m_MistakeCount; }
	}

	int m_CurrentLaneIndex;
	public int runnerLane
	{
		get { return m_CurrentLaneIndex; }
	}

	public delegate void GameplayEvent();
	protected GameplayEvent OnMistake;
	protected GameplayEvent OnMaxMistakesReached;

	/// <summary>
	/// Linked to _timeLabel in Awake, so setting Value in UpdateTimers also updates the on-screen
	/// time.
	/// </summary>
	SRef m_TimePlayedRef = new SRef();

	public override void Awake()
	{
		base.Awake();

		// Both lookups are expected to succeed, because m_World is dereferenced a few lines below
		// without a check.
		m_World = GetComponentInChildren(typeof(RunnerWorld)) as RunnerWorld;
		m_Runner = GetComponentInChildren(typeof(RunnerCharacterType)) as RunnerCharacterType;
		m_AllowSwiping = true;

		if (_timeLabel != null)
		{
			GUILabelLink.SetLink(string.Empty, m_TimePlayedRef, _timeLabel);
		}
		m_World.enabled = false;
	}

	/// <summary>
	/// Runs on the physics step, so TimePlayed grows by fixedDeltaTime per step; for example, 50
	/// steps of 0.02 s add one second.
	/// </summary>
	void FixedUpdate()
	{
		if (!m_bGamePaused && m_bGameRunning)
		{
			UpdateTimers();
			ActiveUpdate();
		}
	}

	protected virtual void UpdateTimers()
	{
		GameInfo.TimePlayed += Time.fixedDeltaTime;
		
		if (m_TimePlayedRef != null)
		{
			m_TimePlayedRef.Value = LucidStaticUtils.FormatTimeToString(GameInfo.TimePlayed);
		}
	}

	protected abstract void ActiveUpdate();

	public void MESSAGE_OnSwipe(Vector2 inSwipeVec)
	{
		if (!m_bGameRunning || !_swipingRules.bProcessSwipes || !enabled)
		{
			return;
		}

		if(m_AllowSwiping)
		{
			// invert swiping rules for different platforms
			if(_swipingRules.bInvertY)
			{
				inSwipeVec.y *= -1;
			}
			if(_swipingRules.bInvertX)
			{
				inSwipeVec.x *= -1;
			}

			ESwipeDirection swipeDirection = ESwipeDirection.None;

			Vector2 swipeDir = inSwipeVec.normalized;
			
			// Acos of the dot with +x gives an unsigned angle from 0 to 180, so up and down share
			// the same angle and are told apart by the vertical dot below. For example, (2,1)
			// gives about 26.6° (Right) and (1,2) about 63.4° (Up). A zero vector normalizes to
			// zero, gives 90° and ends up as Down.
			float angle = (Mathf.Acos(Vector2.Dot(swipeDir, Vector2.right)) * Mathf.Rad2Deg);
			
			if ( angle < 45 )
			{
				swipeDirection = ESwipeDirection.Right;
			}
			else if ( angle > (180 - 45) )
			{
				swipeDirection = ESwipeDirection.Left;
			}
			else
			{
				float verticalDot = Vector2.Dot(swipeDir, Vector2.up);
				swipeDirection = (verticalDot > 0 ? ESwipeDirection.Up : ESwipeDirection.Down);
			}
			
			ProcessSwipe(swipeDirection);
		}
	}

	void ProcessSwipe(ESwipeDirection inSwipeDirection)
	{
		if (m_bGamePaused)
		{
			return;
		}

		// While the runner is mid-switch, the swipe is stored instead of applied, or dropped when
		// queueing is off; Up and Down are queued too.
		if (m_Runner.switchingLanes)
		{
			if (_swipingRules.bAllowSwipeQueueing)
			{
				m_QueuedSwipe = inSwipeDirection;
			}
			return;
		}

		// Only Left and Right change lanes; Up and Down reach here but do nothing.
		switch (inSwipeDirection)
		{
			case ESwipeDirection.Left:
			case ESwipeDirection.Right:
				SwitchLane(inSwipeDirection == ESwipeDirection.Left ? EMoveDirection.Left : EMoveDirection.Right);
				break;
			case ESwipeDirection.Up:
				break;
		}
	}

	public void OnReturnedToRunning()
	{
		if (m_QueuedSwipe != ESwipeDirection.None)
		{
			ProcessSwipe(m_QueuedSwipe);
			m_QueuedSwipe = ESwipeDirection.None;
		}
	}

	void SwitchLane(EMoveDirection direction)
	{
		// This swap comes after the bInvertX flip, so with both enabled they cancel and the
		// original left/right is kept.
		if (m_Settings.invertSwipeDirection)
		{
			direction = direction == EMoveDirection.Left ? EMoveDirection.Right : EMoveDirection.Left;
		}

		switch (direction)
		{
			case EMoveDirection.Left:
				// Lanes run from 0 to laneCount-1. A swipe past either edge returns before moving
				// the runner or playing audio; with 3 lanes, a right swipe in lane 2 stays in lane
				// 2.
				if (m_CurrentLaneIndex <= 0)
				{
					return;
				}
				m_CurrentLaneIndex--;
				break;
			case EMoveDirection.Right:
				if (m_CurrentLaneIndex >= (m_Settings.laneCount - 1))
				{
					return;
				}
				m_CurrentLaneIndex++;
				break;
		}
		m_Runner.SetMoveDirection(direction == EMoveDirection.Left ? -1.0f : 1.0f);

		if (m_Settings.swipeAudio != null)
		{
			m_Settings.swipeAudio.Play();
		}
	}

	protected void CommitMistake()
	{
		// With the cheat on, nothing is counted and neither event fires. The count is clamped at
		// allowableMistakeCount, so once it reaches the limit every further mistake fires
		// OnMaxMistakesReached again. With a limit of 0, the first mistake clamps to 0 and still
		// fires it.
		if (!m_Settings.m_CheatNoDeath)
		{
			m_MistakeCount = Mathf.Clamp(m_MistakeCount + 1, 0, m_Settings.allowableMistakeCount);
			if (OnMistake != null)
			{
				OnMistake();
			}
			if (m_MistakeCount >= m_Settings.allowableMistakeCount)
			{
				// We've hit the limit, the player is dead :(
				if (OnMaxMistakesReached != null)
				{
					OnMaxMistakesReached();
				}
			}
		}
	}

	/// <summary>
	/// Disabling the component stops FixedUpdate and makes MESSAGE_OnSwipe reject swipes.
	/// </summary>
	public override bool GameOver()
	{
		if(!base.GameOver())
			return false;

		enabled = false;
		m_MistakeCount = 0;
		return true;
	}

	public override bool PrepareGame()
	{
		if (!base.PrepareGame())
		{
			return false;
		}

		// The world is enabled before InitWorld, and pattern data is rebuilt on every prepare,
		// starting at difficulty 0 with auto-increment on.
		m_World.enabled = true;
		m_World.InitWorld();
		_bestTimeLabel.text = LucidStaticUtils.FormatTimeToString(GameInfo.BestTimePlayed);
		m_PatternData = new JsonPatternData();

		JsonPatternData jsonPatternData = m_PatternData as JsonPatternData;
		if (jsonPatternData != null)
		{
			jsonPatternData.m_AutoIncrementDifficulty = true;
			jsonPatternData.m_Difficulties = m_Settings.patterns;
		}

		m_PatternData.SetDifficulty(0);
		GameInfo.TimePlayed = 0.0f;
		GameInfo.Score = 0;

		m_MistakeCount = 0;
		ReturnToStartLane();

		return true;
	}

	/// <summary>
	/// Reuses the pattern data from PrepareGame; after CloseGame nulls it, PrepareGame has to run
	/// again before this.
	/// </summary>
	public override void OnReset()
	{
		base.OnReset();	

		CleanUpGame();
		ReturnToStartLane();
		m_QueuedSwipe = ESwipeDirection.None;
		GameInfo.TimePlayed = 0.0f;
		GameInfo.Score = 0;
		_bestTimeLabel.text = LucidStaticUtils.FormatTimeToString(GameInfo.BestTimePlayed);
		m_PatternData.Reset(0);
	}

	public override bool CloseGame()
	{
		if (!base.CloseGame())
		{
			return false;
		}

		m_PatternData = null;
		m_World.enabled = false;
		m_World.CleanUp();

		return true;
	}

	public override void SetPause(bool bPause)
	{
		base.SetPause(bPause);
		// stop main animations while we're paused
		if ( m_Runner != null )
		{
			// Reads m_bGamePaused after the base call so the animator follows the newly applied
			// pause state.
			m_Runner.animator.enabled = !m_bGamePaused;
		}
	}

	protected void ReturnToStartLane()
	{
		m_CurrentLaneIndex = m_Settings.startingLane;
	}
}
