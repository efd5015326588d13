/*
 * Runs a timed catching minigame. On each active frame it advances played time, spawns pooled
 * collectables at the top of the viewport, moves them down and drains a time bar. Difficulty
 * curves set the spawn rate, the mix of pickups and the fall speed. Pickups go through
 * OnCollectableGained, which adds bonuses, hazards, freeze or gold-rush phases and challenge
 * progress; freeze and gold rush are timers that sit at -1 when inactive. A round runs
 * PrepareGame, then GameStart, which lerps the camera and unpauses on arrival. An empty bar
 * triggers PrepareGameOver, which kills falling items; a coroutine calls GameOver 2.5 seconds
 * later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent( typeof( ClickCollectBasicSettings ) )]
public sealed class ClickCollectBasicWorld : ClickCollectMain<ClickCollectBasicSettings>
{
	private	const string	k_GroupHeaderAchievements	= "Challenges";

	private const string	k_ScaredWalkParamName = "ScaredWalk";
	private const string	k_FinishedIdleParamName = "Happy";
	/// <summary>
	/// The parameter hashes are computed once, so the SetBool calls below skip string lookups.
	/// </summary>
	private	static readonly int	k_ScaredWalkHash = Animator.StringToHash( k_ScaredWalkParamName );
	private	static readonly int k_FinishedIdleHash = Animator.StringToHash( k_FinishedIdleParamName );

	//the ui components

	[SerializeField]
	[GroupHeader( "GUI" )]
	private UISprite m_TimeProgressBar;
	[SerializeField]
	[GroupHeader( "Challenges" )]
	private TrackingInfo m_LeafMeAloneChallenge;
	[SerializeField]
	[GroupHeader( "Challenges" )]
	private TrackingInfo m_VeryBraveChallenge;
	[SerializeField]
	[GroupHeader( "Challenges" )]
	private TrackingInfo m_NewLeafChallenge;
	[SerializeField]
	[GroupHeader( "Challenges" )]
	private TrackingInfo m_TimeSpentChallenge;

	[SerializeField]
	[GroupHeader( "GUI" )]
	private	UITweener				m_AnimationOnBarChange;
	[GroupHeader( "GUI" )]
	[SerializeField]
	private UITweener				m_AnimationOnLowTime;

	[SerializeField]
	[GroupHeader( "Audio" )]
	[Tooltip("As the game features a pre-gameover sequence, should the gameover music start playing then?")]
	private	bool	m_PlayGameOverMusicInPrepare = false;

	[SerializeField]
	[GroupHeader("Camera")]
	private	CameraTarget	m_StartCameraTarget;

	/// <summary>
	/// Seconds left on the bar. TimeAdjustment clamps it to [-0.5, maxBarTime], and it is pinned to
	/// 0 once it reaches zero.
	/// </summary>
	private float m_TimeRemaining;

	/// <summary>
	/// Countdown to the next regular spawn. It starts at 0, so the first active frame spawns at
	/// once.
	/// </summary>
	private	float				m_TimeToNextCollectable;

	private Shake m_CameraShake;
	/// <summary>
	/// Collectables currently falling, in spawn order. RemoveCollectable and GameOver unspawn
	/// entries as they leave this list.
	/// </summary>
	private LinkedList<ClickCollectCollectable> m_Collectables;
	private MinigameCharacter m_Character;
	/// <summary>
	/// Paw timer: it counts down while non-negative and spawns when it drops below 0. It then stays
	/// negative, which means one paw collectable is out, until that collectable's unspawn handler
	/// sets the cooldown.
	/// </summary>
	private	float				m_PawCollectableTimer;
	/// <summary>
	/// Played-time threshold after which paw collectables may appear. It is re-rolled from
	/// pawCollectableSpawnWait on every start and reset.
	/// </summary>
	private	float				m_PawCollectionStartTime;

	/// <summary>
	/// Multiplier on every collectable's fall step: 1 normally, m_FrozenRateMultiplier while a
	/// freeze runs.
	/// </summary>
	private float m_CurrentFallRate;
	/// <summary>
	/// Seconds elapsed in the current freeze, or -1 when no freeze is running.
	/// </summary>
	private float m_CurrentFrozenTime;
	/// <summary>
	/// Seconds elapsed in the current gold rush, or -1 when none is running.
	/// </summary>
	private float m_CurrentGoldRushTime;

	private int m_BadsCollected;
	private int m_BonusCollected;
	/// <summary>
	/// Basic pickups counted since the last bonus spawn. It only advances once specials are
	/// enabled.
	/// </summary>
	private int m_PointsSinceLastSpecial;
	private	AudioSource		m_LowTimeAudioSource;
	private bool m_GameEnding;
	/// <summary>
	/// True while the camera lerps to the game target. It blocks a second GameStart and gates
	/// FinishPrepareGameStart.
	/// </summary>
	private	bool	m_DelayingStart;

	public bool isGoldRushActive
	{
		get { return ( m_CurrentGoldRushTime >= 0.0f ); }
	}
	public bool isFrozenSpecialActive
	{
		get { return ( m_CurrentFrozenTime >= 0.0f ); }
	}

	private	bool	canSpawnTimeBonusLeaves
	{
		// Time gate: with m_EnableTimeBonusAfter at 20, time-bonus rolls start only after more
		// than 20 played seconds.
		get { return m_Settings.m_CollectableData.m_EnableTimeBonusAfter < GameInfo.TimePlayed; }
	}
	private bool canSpawnSpecialLeaves
	{
		get { return m_Settings.m_CollectableData.m_EnableSpecialsAfter < GameInfo.TimePlayed; }
	}
	private	bool	canSpawnPawCollectables
	{
		get { return m_PawCollectionStartTime < GameInfo.TimePlayed; }
	}

	private	bool	hasLowTime
	{
		// The boundary is inclusive, so exactly lowTimeBoundary seconds already counts as low.
		get { return m_TimeRemaining <= m_Settings.lowTimeBoundary; }
	}

	//load the component parts
	public override void Awake()
	{
		base.Awake();

		//initialise the falling leafs/acorns
		m_Collectables = new LinkedList<ClickCollectCollectable>();

		//initialise the world
		m_World.CleanUp();

		// Shake on the main camera, used by hazardous pickups.
		m_CameraShake = Camera.main.GetComponent( typeof( Shake ) ) as Shake;

		//disable the visibility
		worldTransform.gameObject.SetActive( false );
	}
    
	//setup the initial values
	public override void Start()
	{
		base.Start();

		if ( !LucidStaticUtils.ObjectIsNull( m_Character ) )
		{
			//stop root motion from messing with the movement
			m_Character.animator.applyRootMotion = false;
		}

		// Aligns this object with the world, because the character is instantiated as its child at
		// characterSpawnPoint.
		base.transform.position = worldTransform.transform.position;
	}


	/// <summary>
	/// Spins the world object about the vertical axis at moveSpeed degrees per second; multiplying
	/// by deltaTime keeps the rate independent of frame rate.
	/// </summary>
	protected override void UpdateWorld()
	{
		//Rotate tree
		m_World.m_WorldObject.transform.Rotate( Vector3.up, m_Settings.moveSpeed * Time.deltaTime );
	}

	protected override void ActiveUpdate()
	{
		// PrepareGameOver sets m_GameEnding, after which time, spawning and falling all stop while
		// the end sequence plays.
		if ( !m_GameEnding )
		{
			//play until the game is over
			float previousTime = GameInfo.TimePlayed;
			GameInfo.TimePlayed += Time.deltaTime;
			// Difficulty runs 0..1. For example, a maxDifficultyTime of 120 and 60 s played gives
			// 0.5 for every curve below, and from 120 s on it stays at 1.
			float difficultyAmount = Mathf.Clamp01( GameInfo.TimePlayed / m_Settings.maxDifficultyTime );

			m_TimeToNextCollectable -= Time.deltaTime;

			if ( m_TimeToNextCollectable <= 0.0f )
			{
				// The spawn curve gives the seconds until the next spawn at this difficulty.
				m_TimeToNextCollectable = m_Settings.collectableSpawnCurve.Evaluate( difficultyAmount );
				// The ratio curve gives the chance that the spawn is a bad leaf; see
				// SpawnCollectable.
				SpawnCollectable( m_Settings.difficultyCurveRatio.Evaluate( difficultyAmount ) );
			}

			//update every collectable
			LinkedListNode<ClickCollectCollectable> element = m_Collectables.First;
			// One shared step per frame along the camera's down direction. Each collectable scales
			// it by its own speed and by the freeze rate.
			Vector3 fallThisFrame = -Camera.main.transform.up * m_Settings.leafFallSpeedCurve.Evaluate( difficultyAmount ) * Time.deltaTime;

			while ( ( element != null ) && ( element.Value != null ) )
			{
				ClickCollectCollectable thisCollectable = element.Value;
				thisCollectable.transform.Translate( fallThisFrame * thisCollectable.fallingSpeed * m_CurrentFallRate );
				// Next is read before any removal, because a removed node no longer links to the
				// rest of the list.
				LinkedListNode<ClickCollectCollectable> nextElement = element.Next;

				//remove it from the collectables if its dipped below our window
				if ( thisCollectable.transform.localPosition.y < 0.0f )
				{
					// The y position is local to worldTransform, so below 0 means the collectable
					// has fallen past the world's origin height.
					RemoveCollectable( thisCollectable );
				}

				element = nextElement;
			}

			//drain the time by the difficulty multiplier
			float penaltyMultiplier = m_Settings.difficultyTimeCurve.Evaluate( difficultyAmount );
			// TimeAdjustment subtracts its argument, so the curve scales how fast the bar drains.
			TimeAdjustment( Time.deltaTime * penaltyMultiplier );

			//peg the bar only if we have gone past the time remaining
			m_TimeProgressBar.fillAmount = m_TimeRemaining / m_Settings.maxBarTime;

			//normal to frozen to normal bar control
			if ( m_CurrentFrozenTime >= 0.0f )
			{
				// When the freeze ends, the sprite falls back to golden if a gold rush is still
				// running, so overlapping phases keep showing the active one.
				if ( m_CurrentFrozenTime < m_Settings.m_CollectableData.m_FrozenScreenDuration )
				{
					m_CurrentFrozenTime += Time.deltaTime;
				}
				else
				{
					m_CurrentFrozenTime = -1.0f;
					m_CurrentFallRate = 1.0f;

					if ( m_TimeProgressBar != null )
					{
						m_TimeProgressBar.spriteName = ( isGoldRushActive ? m_Settings.progressBar_golden : m_Settings.progressBar_normal );
					}
				}
			}

			//normal to golden to normal bar control
			if ( m_CurrentGoldRushTime >= 0.0f )
			{
				// Same fallback as the freeze: if a freeze is still running, the bar returns to
				// frozen rather than normal.
				if ( m_CurrentGoldRushTime < m_Settings.m_CollectableData.m_AcornBonusActiveTime )
				{
					m_CurrentGoldRushTime += Time.deltaTime;
				}
				else
				{
					m_CurrentGoldRushTime = -1.0f;

					if ( m_TimeProgressBar != null )
					{
						m_TimeProgressBar.spriteName = ( isFrozenSpecialActive ? m_Settings.progressBar_frozen : m_Settings.progressBar_normal );
					}
				}
			}

			//update the paw leaf if need be
			if ( canSpawnPawCollectables )
			{
				// A negative timer means a paw collectable is still out. Counting resumes only
				// after its unspawn handler sets the cooldown.
				bool waiting = ( m_PawCollectableTimer < 0.0f );

				if ( !waiting )
				{
					m_PawCollectableTimer -= Time.deltaTime;

					// The timer is 0 at start, so the first eligible frame takes it negative and
					// spawns at once.
					if ( m_PawCollectableTimer < 0.0f )
					{
						SpawnTutorialCollectable();
					}
				}
			}
		}
	}


	/// <summary>
	/// t is the probability of a bad leaf. With t = 0.3, a roll of 0.5 gives a good leaf and 0.2 a
	/// bad one. A good leaf then has m_ChanceForTimeBonus odds of being a time bonus once enabled.
	/// During gold rush every spawn is a time bonus.
	/// </summary>
	private void SpawnCollectable( float t )
	{
		ClickCollectCollectable newCollectable = null;

		if (isGoldRushActive == false)
		{
			float randomValue = Random.Range( 0.0f, 1.0f );
			bool spawnGood = ( randomValue > Mathf.Clamp01(t) );

			//spawn in something
			if ( spawnGood )
			{
				bool spawnTimeBonus = ( canSpawnTimeBonusLeaves && ( ( Random.Range( 0.0f, 1.0f ) ) < m_Settings.m_CollectableData.m_ChanceForTimeBonus ) );

				if ( spawnTimeBonus )
				{
					newCollectable = PoolComponent.Spawn<ClickCollectCollectable>( m_Settings.m_CollectableData.m_TimeBonusCollectable );
				}
				else
				{
					newCollectable = PoolComponent.Spawn<ClickCollectCollectable>( m_Settings.m_CollectableData.m_BasicCollectable );
				}
			}
			else
			{
				newCollectable = PoolComponent.Spawn<ClickCollectCollectable>( m_Settings.m_CollectableData.m_BadCollectable );
			}
		}
		else
		{
			newCollectable = PoolComponent.Spawn<ClickCollectCollectable>( m_Settings.m_CollectableData.m_TimeBonusCollectable );
		}

		// Pooled instances may come back already parented, so they are reparented only when
		// needed.
		if ( newCollectable.transform.parent != worldTransform )
		{
			newCollectable.transform.SetParent( worldTransform );
		}

		// Set after parenting; assigning the world position then places the spawn at the start
		// point under its new parent.
		newCollectable.transform.position = GetCollectableStartPosition();
		m_Collectables.AddLast( newCollectable );
	}
	private Vector3 GetCollectableStartPosition()
	{
		Camera cam = Camera.main;
		// Depth is the camera-to-character z offset plus 0.3, negated for the viewport depth. x is
		// random across the middle 84% of the width, and y = 1 is the top edge.
		float camToCharacterDist = (m_Character.transform.position - cam.transform.position).z + 0.3f;

		//spawn the leaf at the top of the viewport then let fly down
		return cam.ViewportToWorldPoint( new Vector3( UnityEngine.Random.Range( 0.08f, 0.92f ), 1.0f, -camToCharacterDist ) );
	}

	/// <summary>
	/// Unlinks the collectable from the list first, then returns it to its pool.
	/// </summary>
	private void RemoveCollectable( ClickCollectCollectable collectable )
	{
		//remove it from the collectables list and unspawn it
		m_Collectables.Remove( collectable );
		collectable.Unspawn();
	}

	/// <summary>
	/// Base handling runs first, then the per-type effect and the challenge check. Removal comes
	/// last so everything before it reads the collectable before it is unspawned.
	/// </summary>
	protected override void OnCollectableGained( ClickCollectCollectable p_Collectable )
	{
		base.OnCollectableGained( p_Collectable );

		//adjust the time based on the type of collectable we got
		switch ( p_Collectable.type )
		{
			case ECollectableType.None:
				// With m_PointsBetweenSpecials at 50, the 51st basic pickup since the last special
				// spawns a bonus and resets the counter.
				if ( canSpawnSpecialLeaves == true)
				{
					//only allow bonus/specials every X points
					++m_PointsSinceLastSpecial;

					//spawn a new bonus item
					if (m_PointsSinceLastSpecial > m_Settings.m_CollectableData.m_PointsBetweenSpecials)
					{
						m_PointsSinceLastSpecial = 0;
						
						// Fraction of the bar left: 15 of 30 s gives 0.5, which
						// GetBonusCollectable uses to choose the bonus prefab.
						float timeLeftPct = m_TimeRemaining / m_Settings.maxBarTime;
						ClickCollectCollectable newCollectable = PoolComponent.Spawn<ClickCollectCollectable>( m_Settings.GetBonusCollectable( timeLeftPct ) );

						if ( newCollectable.transform.parent != worldTransform )
						{
							newCollectable.transform.SetParent( worldTransform );
						}

						newCollectable.transform.position = GetCollectableStartPosition();
						m_Collectables.AddLast( newCollectable );
					}
				}
				break;

			case ECollectableType.Special_1:
				OnHazardousPickup();
				break;
			case ECollectableType.Special_2:
				OnTimeBonusPickup();
				break;
			case ECollectableType.Special_3:
				OnFreezingPickup();
				break;
			case ECollectableType.Special_4:
				OnGoldRushPickup();
				break;
			default:
				break;
		}

		//check if the very brave achievement has been completed
		if ( m_Settings.achievement_veryBrave != null )
		{
			// Only the first requirement is read, so the array must not be empty.
			if ( p_Collectable.hasScoreReward && m_Settings.achievement_veryBrave.m_Requirements.Length > 0 )
			{
				int requiredScore = m_Settings.achievement_veryBrave.m_Requirements[0].m_RequiredValue;

				// Fires only on the pickup that crosses the threshold. With 100 required, going
				// from 95 to 105 on 10 points grants it; a later step from 105 to 115 does not,
				// because 115 - 10 is not below 100.
				if ( GameInfo.Score >= requiredScore && ( GameInfo.Score - p_Collectable.scorePoints < requiredScore ) )
				{
					GrantChallenge( m_VeryBraveChallenge.m_Key );
				}
			}
		}

		RemoveCollectable( p_Collectable );
	}

	private void OnHazardousPickup()
	{
		m_CameraShake.Play(m_Settings.badPickupShake, false);

		//check for the leaf me alone achievement
		++m_BadsCollected;
		// Equality makes this grant fire once per round. The counter is reset only by OnReset.
		if ( m_BadsCollected == m_Settings.achievement_redLeavesRequired )
		{
			if ( m_LeafMeAloneChallenge )
			{
				GrantChallenge( m_LeafMeAloneChallenge.m_Key );
			}
		}
	}
	private void OnFreezingPickup()
	{
		// The timer restarts at 0, so a second freeze during a freeze runs a full duration again.
		m_CurrentFallRate = m_Settings.m_CollectableData.m_FrozenRateMultiplier;
		m_CurrentFrozenTime = 0.0f;

		if ( m_TimeProgressBar != null )
		{
			m_TimeProgressBar.spriteName = m_Settings.progressBar_frozen;

			if ( m_AnimationOnBarChange != null )
			{
				// Reset before Play restarts the tween even if it is mid-run.
				m_AnimationOnBarChange.Reset();
				m_AnimationOnBarChange.Play();
			}
		}
	}
	private void OnGoldRushPickup()
	{
		// Restarting at 0 extends a running gold rush to its full length.
		m_CurrentGoldRushTime = 0.0f;

		if ( m_TimeProgressBar != null )
		{
			m_TimeProgressBar.spriteName = m_Settings.progressBar_golden;

			if ( m_AnimationOnBarChange != null )
			{
				m_AnimationOnBarChange.Reset();
				m_AnimationOnBarChange.Play();
			}
		}
	}
	private void OnTimeBonusPickup()
	{
		//check for the new leaf achievement
		++m_BonusCollected;
		// Equality makes this grant fire once, at exactly the required count.
		if ( m_BonusCollected == m_Settings.achievement_goldLeavesRequired )
		{
			if ( m_NewLeafChallenge )
			{
				GrantChallenge( m_NewLeafChallenge.m_Key );
			}
		}
	}
	private void GrantChallenge( string p_Key )
	{
		//record the user doing that and save
		PlayerStats.Instance.IncreaseTrackableValue( p_Key );
		// Saved immediately so the increment persists without waiting for the round to end.
		PlayerStats.Instance.Save();
	}


	public override void SetPause( bool bPause )
	{
		base.SetPause( bPause );

		//monster
		m_Character.animator.enabled = !bPause;
	}
	public override void AddTimePlayed( float time )
	{
		// Negated, so a positive time adds to the bar; for example, 5 gives 5 more seconds.
		TimeAdjustment(-time);
	}
	/// <summary>
	/// Positive values drain the bar and negative values refill it.
	/// </summary>
	private void TimeAdjustment( float timeChange )
	{
		// With the cheat on, the bar never changes, but the zero check below still runs.
		if ( !m_Settings.m_CheatNoDeath )
		{
			//check if we went below the threshold
			bool wasLowTime = hasLowTime;

			// The -0.5 floor lets the value pass zero so the game-over check fires; the top is
			// capped at the bar maximum.
			m_TimeRemaining = Mathf.Clamp( m_TimeRemaining - timeChange, -0.5f, m_Settings.maxBarTime );

			// Acts only when crossing the low-time boundary, in either direction.
			if (wasLowTime != hasLowTime)
			{
				if ( m_AnimationOnLowTime != null )
				{
					// Reset on every crossing; Play only on entering low time, so leaving it
					// leaves the tween reset.
					m_AnimationOnLowTime.Reset();

					if ( hasLowTime )
					{
						m_AnimationOnLowTime.Play();
					}
				}

				if ( m_Settings.lowTimeAudioSfx != null )
				{
					if ( m_LowTimeAudioSource != null )
					{
						m_LowTimeAudioSource.Stop();
						m_LowTimeAudioSource = null;
					}

					//if we now have low time, start playing
					if ( !wasLowTime )
					{
						m_LowTimeAudioSource = m_Settings.lowTimeAudioSfx.Play();
					}
				}
			}
		}

		//if the time has gone to gameover
		if ( m_TimeRemaining <= 0.0f )
		{
			// Pinned at zero. Later calls re-enter this branch, and PrepareGameOver's m_GameEnding
			// guard makes them do nothing.
			m_TimeRemaining = 0.0f;

			//play the out of time sfx
			if ( m_Settings.timeOutSfx != null )
			{
				if ( m_LowTimeAudioSource != null )
				{
					m_LowTimeAudioSource.Stop();
					m_LowTimeAudioSource = null;
				}

				m_Settings.timeOutSfx.Play(m_LowTimeAudioSource);
			}

			PrepareGameOver();
        }
    }

    /// <summary>
    /// Shows the world, spawns the character under this transform with its runtime components, then
    /// snaps the camera to the start target.
    /// </summary>
    public override bool PrepareGame()
	{
		if ( !base.PrepareGame() )
		{
			return false;
		}

		//pre-pool any assets we are going to need
		m_Settings.PrePoolPoolableAssets();

		//make the world visible
		worldTransform.gameObject.SetActive( true );

		//spawn a character from the prefab
		GameObject characterPrefab = m_Settings.playerCharacterPrefab;
		
		// The secondary pet's model replaces the default prefab when there is a secondary pet.
		Pet pet = PetManager.SecondaryPet;
		if( pet != null )
		{
			characterPrefab = pet.m_ModelPrefab;
		}

		GameObject character = Instantiate( characterPrefab, this.transform );
		character.transform.localPosition = m_Settings.characterSpawnPoint;
		// Added at runtime so any prefab works; every later animator call goes through
		// m_Character.
		m_Character = character.AddComponent<MinigameCharacter>();
		
		CustomisableCharacter customisableCharacter = character.AddComponent<CustomisableCharacter>();
		// Wearables are applied only when a secondary pet supplied the model.
		if(customisableCharacter != null && pet != null)
		{
			customisableCharacter.ApplyWearables( pet.m_PetName );
		}

		//when in portrait mode, apply the outline to the character
		if ( m_Settings.playerOutlineWidth > 0.0f )
		{
			StylisedShaderOverrides shaderOverrides = character.AddComponent<StylisedShaderOverrides>();
			if ( shaderOverrides != null )
			{
				shaderOverrides.m_OutlineWidth.m_Override = true;
				shaderOverrides.m_OutlineWidth.m_Value = m_Settings.playerOutlineWidth;
				shaderOverrides.m_Scribbliness.m_Override = true;
				// Scribbliness is half the outline width; for example, 0.04 gives 0.02.
				shaderOverrides.m_Scribbliness.m_Value = m_Settings.playerOutlineWidth * 0.5f;
				shaderOverrides.ForceUpdate();
			}
		}

		if ( m_StartCameraTarget != null )
		{
			CameraTargetController cameraTarget = Camera.main.GetComponent<CameraTargetController>();

			if ( cameraTarget != null )
			{
				cameraTarget.ForceFinishTransition();
				cameraTarget.SetTarget( m_StartCameraTarget, CameraTargetController.ETransitionType.ETT_Snap );
				// Clearing the flag here, only when a controller exists, keeps the next GameStart
				// from being refused.
				m_DelayingStart = false;
			}
		}

		return true;
	}

	public override bool GameStart()
	{
		return PrepareGameStart();
	}
	private bool PrepareGameStart()
	{
		// While the camera is still lerping, a repeated start is refused.
		if ( m_DelayingStart )
		{
			return false;
		}

		if ( !base.GameStart() )
		{
			return false;
		}

		// Unlike OnReset, this does not clear the challenge counters m_BadsCollected and
		// m_BonusCollected.
		GameInfo.TimePlayed = 0.0f;
		GameInfo.Score = 0;
		m_TimeRemaining = m_Settings.maxBarTime;
		m_TimeToNextCollectable = 0.0f;
		m_CurrentFallRate = 1.0f;
		m_CurrentFrozenTime = -1.0f;
		m_CurrentGoldRushTime = -1.0f;
		m_PointsSinceLastSpecial = 0;
		m_Character.animator.enabled = true;
		m_TimeProgressBar.spriteName = m_Settings.progressBar_normal;
		m_PawCollectableTimer = 0.0f;
		// Each round draws a fresh paw start time from the range.
		m_PawCollectionStartTime = m_Settings.pawCollectableSpawnWait.value;

        m_GameEnding = false;
		// Stays paused during the camera lerp; FinishPrepareGameStart unpauses when it completes.
		m_bGamePaused = true;

		CameraTargetController cameraTarget = Camera.main.GetComponent<CameraTargetController>();

		if ( cameraTarget != null )
		{
			// FinishPrepareGameStart is passed as the completion callback.
			cameraTarget.SetTarget( m_GameCameraTarget, CameraTargetController.ETransitionType.ETT_Lerp, null, new CameraTargetController.CameraTargetInfo.TransitionCompleteFoo( FinishPrepareGameStart ) );
		}

		m_DelayingStart = true;

		return true;
	}

	/// <summary>
	/// Acts only while the delay is pending, so a reset that cleared the flag turns a late callback
	/// into a no-op.
	/// </summary>
	private	void FinishPrepareGameStart()
	{
		if ( m_DelayingStart )
		{
			m_DelayingStart = false;
			m_bGamePaused = false;
			m_Character.animator.SetBool( k_ScaredWalkHash, true );
			m_Character.animator.SetBool( k_FinishedIdleHash, false );
		}
    }
    
	private void PrepareGameOver()
	{
		// Guard so the end sequence runs once per round, however many times the bar hits zero.
		if (m_GameEnding == false)
		{
			m_GameEnding = true;
			m_bGamePaused = true;

			if ( m_LowTimeAudioSource != null )
			{
				m_LowTimeAudioSource.Stop();
				m_LowTimeAudioSource = null;
			}

			//switch off the gui
			GUIController.SwitchToNone();

			//start the game over and go into it after a delay
			StartCoroutine(BeginGameOver());

			//stop threating monster impling the character is safe
			m_Character.animator.SetBool( k_ScaredWalkHash, false );
			m_Character.animator.SetBool( k_FinishedIdleHash, true );

			//begin the collectables on a death spiral
			LinkedList<ClickCollectCollectable>.Enumerator enumerator = m_Collectables.GetEnumerator();

			// Collectables are killed but stay in the list; ActiveUpdate no longer moves them, and
			// GameOver unspawns them.
			while (enumerator.MoveNext())
			{
				enumerator.Current.Kill();
			}

			//if the game features the music during the prepare, start it now
			if ( m_PlayGameOverMusicInPrepare )
			{
				// Only when configured to start the game-over music during this prepare phase.
				VolumeController.FadeTo( m_GameOverMusic, m_FadeTime );
			}
		}
	}
    
	public override bool GameOver()
	{
		if ( !base.GameOver() )
		{
			return false;
		}

		//switch off the animation
		m_Character.animator.SetBool( k_FinishedIdleHash, false );
		m_Character.animator.enabled = false;

		//check if we are using a time spent challenge
		if ( m_TimeSpentChallenge != null )
		{
			TrackedData trackedData = PlayerStats.Instance.GetTrackedData( m_TimeSpentChallenge );

			if ( trackedData != null )
			{
				// Adds played seconds rounded to the nearest whole number; for example, 62.6 adds
				// 63.
				trackedData.value += Mathf.RoundToInt( GameInfo.TimePlayed );
				trackedData.Save();
			}
		}

		//return any assets to their pools
		while ( m_Collectables.Count > 0 )
		{
			// Each collectable is unspawned from the tail before its node is dropped, so every one
			// returns to its pool.
			m_Collectables.Last.Value.Unspawn();
			m_Collectables.RemoveLast();
		}

		m_Collectables.Clear();

		return true;
	}
    
	/// <summary>
	/// Resets the challenge counters too, and unpauses at once with the character walking instead
	/// of waiting for a camera lerp.
	/// </summary>
	public override void OnReset()
	{
		base.OnReset();

		GameInfo.TimePlayed = 0.0f;
		GameInfo.Score = 0;
		m_BadsCollected = 0;
		m_BonusCollected = 0;
		m_PointsSinceLastSpecial = 0;
		m_TimeRemaining = m_Settings.maxBarTime;
		m_TimeToNextCollectable = 0.0f;
		m_CurrentFallRate = 1.0f;
		m_CurrentFrozenTime = -1.0f;
		m_CurrentGoldRushTime = -1.0f;
		m_PawCollectableTimer = 0.0f;
		m_TimeProgressBar.spriteName = m_Settings.progressBar_normal;
		m_Character.animator.enabled = true;
		m_Character.animator.SetBool( k_ScaredWalkHash, true );
		m_Character.animator.SetBool( k_FinishedIdleHash, false );

		m_GameEnding = false;
		m_DelayingStart = false;
		m_bGamePaused = false;
		m_PawCollectionStartTime = m_Settings.pawCollectableSpawnWait.value;
	}

    public override void CleanUpGame()
	{
		base.CleanUpGame();

		//clear everything up
		m_Collectables.Clear();
	}

	/// <summary>
	/// Destroys the character, releases the pooled assets, then marks the leaf-grab interaction
	/// challenge complete.
	/// </summary>
	public override bool CloseGame()
	{
		if ( !base.CloseGame() )
		{
			return false;
		}

		//kill the character
		Destroy( m_Character.gameObject );

		//release all of the assets used from their pools
		m_Settings.DestroyPoolableAssets();

		//grant the leaf grab challenge achievement for completing this aspect of the game loop
		ChallengeManager.Instance.MarkChallengeComplete(ChallengeManager.InteractionType.LeafGrab);
		
		return true;
	}

	/// <summary>
	/// After 2.5 s, GameOver runs only if m_GameEnding is still set; OnReset clears it, which
	/// cancels the real game over.
	/// </summary>
	private IEnumerator BeginGameOver()
	{
		//wait before the real game over
		yield return new WaitForSeconds( 2.5f );

		//if the game has ended
		if ( m_GameEnding )
		{
			//hurray!
			GameOver();
		}
	}

	private	void	SpawnTutorialCollectable()
	{
		ClickCollectCollectable newCollectable = PoolComponent.Spawn<ClickCollectCollectable>( m_Settings.pawCollectablePrefab );
		// The unspawn event restarts the paw cooldown once this collectable is collected or
		// removed.
		newCollectable.OnUnspawnEvent += OnTutorialCollectableUnspawned;

		if ( newCollectable.transform.parent != worldTransform )
		{
			newCollectable.transform.SetParent( worldTransform );
		}

		newCollectable.transform.position = GetCollectableStartPosition();
		m_Collectables.AddLast( newCollectable );
	}

	private	void	OnTutorialCollectableUnspawned()
	{
		// The cooldown is armed only while paw collectables are allowed.
		if ( canSpawnPawCollectables == true)
		{
			m_PawCollectableTimer = m_Settings.pawCollectableCooldown.value;
		}
	}
}
