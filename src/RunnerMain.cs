/*
 * Runs a lane-based runner minigame: each frame a world object is rotated about the vertical axis
 * by m_Speed degrees per second, and pooled obstacles and rewards are moved and tested by their Y
 * Euler angle. Update first advances a full-screen fade, then a state machine that goes
 * PendingPrepare (camera move), Preparing (intro animation and fade), Starting and Started, the
 * last two both running ActiveUpdate. ActiveUpdate rotates the world, moves and tests every live
 * collectable, raises speed and spawn density with play time, and writes the time references shown
 * by the labels. Pattern rows become collectables drawn round-robin from two fixed pools, one kept
 * only for plain rewards. Swipes become jumps or lane changes, with one swipe queued while the pet
 * is busy, and a hit obstacle leads to PreGameOver and a delayed GameOver.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Unity keeps a RunnerSettings component on the same GameObject; RunnerSettings is also the
/// settings type the generic base is closed over.
/// </summary>
[RequireComponent(typeof(RunnerSettings))]
public class RunnerMain : DodgeAndCollectMain<RunnerSettings>, NavigationListener
{ 
        #region MEMBERS
        //Constants
	public const int OBSTACLE_POOL_MAX	= 10;
    /// <summary>
    /// Fixed pool sizes: at most 10 obstacles and high rewards and 30 plain rewards can be alive at
    /// once, and GetFreeCollectable returns null beyond these counts. PreStart also uses
    /// REWARD_POOL_MAX as the number of warmup particles it emits.
    /// </summary>
    public const int REWARD_POOL_MAX 	= 30;
    //End constants.
    
    //Public variables.
    public int m_AccurateCollisionIterations = 3;
    /// <summary>
    /// Collectables whose Y Euler angle is above 360 minus this value are moved in
    /// m_AccurateCollisionIterations substeps, with a collision test after each. Awake caches the
    /// threshold, so the default 2 means angles above 358.
    /// </summary>
    public float m_AccurateCollisionStartAngle = 2f;
    public bool m_TeleportPetToCorrectPosition = true;
    /// <summary>
    /// When false, PlayIntro schedules neither the screen fade nor the music fade, so m_FadeState
    /// stays None for the whole intro.
    /// </summary>
    public bool m_UseFade = true;
    public Color m_FadeToColor = Color.white;
    /// <summary>
    /// Seconds for the overlay alpha to ramp from 0 to 1. PlayIntro starts the fade this long plus
    /// m_FullyOccludedDuration before the intro clip ends.
    /// </summary>
    public float m_FadeInDuration = 1.5f;
    public float m_FullyOccludedDuration = 0.2f;
    /// <summary>
    /// Seconds for the fade-out that Initialize starts once the fade is Full. OnGUI draws it with
    /// alpha 1 minus elapsed time divided by this value.
    /// </summary>
    public float m_FadeOutDuration = 0.8f;
    /// <summary>
    /// Delay passed to Invoke for StartMusicFade, counted from the PlayIntro call. The same value
    /// is subtracted again in the length argument that StartMusicFade builds.
    /// </summary>
    public float m_MusicFadeStartTime = 1.0f; //After fade start
    /// <summary>
    /// Added on top of the intro length and fade timings in the argument that StartMusicFade passes
    /// to VolumeController.FadeTo.
    /// </summary>
    public float m_MusicFadeExtraDuration = 1.2f;

    //GUI
    public UILabel m_TimeLabel;
    public UILabel m_BestTimeLabel;
    public UILabel m_HighScoreLabel;
    /// <summary>
    /// Optional particle object. PreStart fires one burst of REWARD_POOL_MAX particles from it.
    /// </summary>
    public GameObject m_WarmupReward;

    //Camera
    public CameraTarget m_MainCameraTarget;

    //Audio
    public AudioClip m_FadeStartAudio;
    //End public variables.
    
    //Private.
    private RunnerPet m_RunnerPet; //Runner pet reference
    /// <summary>
    /// Child component found in Awake. Its m_WorldObject is the object rotated in UpdateWorld and
    /// the reference Initialize uses to place this transform.
    /// </summary>
    private RunnerWorld m_World;
    /// <summary>
    /// Camera local pose captured in GameStart and written back in OnReset, before the base reset
    /// runs.
    /// </summary>
    private Vector3 m_CameraNormalPosition;
    private Vector3 m_CameraNormalRotation;
    /// <summary>
    /// Set by PlayIntro so that the Preparing state starts the intro once instead of on every
    /// frame. Only CloseGame clears it.
    /// </summary>
    private bool m_IsPlayingIntro = false;    

    //HighScore Ref.
    private IFRef<int> m_rHighScore = new IFRef<int>(0);

    //Time Reference
    private SRef m_rTime = new SRef(string.Empty);

    //BestTime Reference
    private SRef m_rBestTime = new SRef(string.Empty);

    //Navigation.
    private bool m_bNavigationStopped;
    /// <summary>
    /// Makes the navigation block in PendingPrepare run once per wait. OnNavigationStop clears it
    /// again.
    /// </summary>
    private bool m_bNavNextStopListenerAdded;
    /// <summary>
    /// OnNavigationStop accepts a stop only when the target's CameraTargetMarker sits on this
    /// object, and it clears the field when it does.
    /// </summary>
    private GameObject m_NavigationTarget;

   //GameState
    private DodgeAndCollectMain<RunnerSettings>.eGameState m_State = DodgeAndCollectMain<RunnerSettings>.eGameState.Inactive;

    //Variables for fading in and out. (From/to intro)
    public enum eFadeState
    {
        /// <summary>
        /// None draws no overlay. FadingIn and FadingOut ramp m_CurrentFadeAlpha from 0 to 1 over
        /// their durations, and Full keeps the overlay opaque until Initialize switches it to
        /// FadingOut.
        /// </summary>
        None = 0,
        FadingIn = 1,
        Full = 2,
        FadingOut = 3,
    }

    private eFadeState m_FadeState = eFadeState.None;
    /// <summary>
    /// Seconds since the current fade phase began. StartFadeToWhite and Initialize both reset it to
    /// 0, which is why the fade-out ramp starts from zero.
    /// </summary>
    private float m_ScreenFadeTime;    
    /// <summary>
    /// Created lazily in OnGUI and destroyed explicitly in CloseGame, because a Texture2D made in
    /// code is not freed with the component.
    /// </summary>
    private Texture2D m_FadeRectTexture;
    private GUIStyle m_FadeRectStyle;
    /// <summary>
    /// Alpha value last written into the 1x1 texture, which OnGUI compares against before rewriting
    /// it.
    /// </summary>
    private float m_LastFadeAlpha;
    private float m_CurrentFadeAlpha;
    
    //CollectableCreation.    
    public enum eCollectableType
    {
        /// <summary>
        /// These values match the integers stored in the pattern grid m_Data, since
        /// CreateNextCollectables casts each cell straight to this type.
        /// </summary>
        Empty = 0,
        Reward = 1,
        DodgeObstacle = 2,
        JumpObstacle = 3,
        HighReward = 4,
        JumpAndHighReward = 5,
    }
    
    /// <summary>
    /// Used only for Reward. Every other type, HighReward included, comes from m_CollectablePool,
    /// and CheckCollision and CreateCollectable pick the alive counter to change by the same rule.
    /// </summary>
    RunnerCollectable[] m_RewardPool;
    /// <summary>
    /// When true, each reward slot is given a child instance of m_RewardPrefab at the moment the
    /// pool is created.
    /// </summary>
    private bool m_PreFillRewardsPool = true;
    /// <summary>
    /// Next slot that GetFreeCollectable hands out. It cycles from 0 to REWARD_POOL_MAX - 1 and
    /// back to 0.
    /// </summary>
    private int m_FreeRewardPoolIndex = 0;
    /// <summary>
    /// Number of live plain rewards. CreateCollectable raises it, CheckCollision lowers it when one
    /// is killed, and Initialize resets it.
    /// </summary>
    private int m_RewardsAliveCount = 0;
    
    //Optimisation
    private float m_AccurateCollisionStartAngleInverse;
    //End private variables.
    #endregion
    
    #region INHERITED_METHODS
    
    public override void Awake()
    {
        // The base Awake runs first, and m_Pet is then cast to RunnerPet. Each null check below
        // returns early, so one missing reference leaves every later label link and the cached
        // inverse angle unset.
        base.Awake();
        m_RunnerPet = m_Pet as RunnerPet;
        if(LucidStaticUtils.ObjectIsNull(m_RunnerPet, "m_RunnerPet"))
            return;

        m_World = GetComponentInChildren<RunnerWorld>();
        if(LucidStaticUtils.ObjectIsNull(m_World, "m_World"))
            return;

        if(LucidStaticUtils.ObjectIsNull(m_Settings, "m_Settings"))
            return;

        if(LucidStaticUtils.ObjectIsNull(m_Settings.m_CollectablePrefab, "m_Settings.m_CollectablePrefab"))
             return;

        //Score link.
        if(LucidStaticUtils.ObjectIsNull(m_TimeLabel, "m_TimeLabel"))
            return;
        // Links m_rTime to the time label. ActiveUpdate and PreStart only ever write the reference
        // values, never the labels themselves.
        GUILabelLink.SetLink(string.Empty, m_rTime, m_TimeLabel);

        //BestTime link.
        if(LucidStaticUtils.ObjectIsNull(m_BestTimeLabel, "m_BestTimeLabel"))
            return;
        GUILabelLink.SetLink(string.Empty, m_rBestTime, m_BestTimeLabel);

        //HighScore link.
        if(LucidStaticUtils.ObjectIsNull(m_HighScoreLabel, "m_HighScoreLabel"))
            return;

        GUILabelLink.SetLink(string.Empty, m_rHighScore, m_HighScoreLabel);

        // Cached once so that the per-collectable angle test in UpdateCollectables needs only one
        // comparison.
        m_AccurateCollisionStartAngleInverse = 360 - m_AccurateCollisionStartAngle;
    }

    public override void Initialize()
    {
        base.Initialize();

        // Resets the world before the pet is positioned. ActiveUpdate also calls Initialize
        // whenever the game width or lane count in the settings change.
        m_World.InitWorld();

        m_RewardsAliveCount = 0;
        
        //Set character x to lane position (pseudo)
        Vector3 runnerPetPosition = new Vector3(-m_Settings.m_GameWidth * 0.5f + (m_CurrentLane) * m_LaneWidth + m_LaneWidth * 0.5f, 0, 0);
        // Centre of the current lane, measured from the left edge. With game width 6, lane width 2
        // and lane 2: -3 + 2*2 + 1 = 2.
        m_RunnerPet.SetPosition(runnerPetPosition);

        transform.position = m_World.m_WorldObject.transform.position - m_World.transform.localPosition; //Because the world object rotates, but the rotation is relative to the world object
        //-Lanes are the same

        m_ScreenFadeTime = 0f;

        // A fade that reached Full during the intro becomes the fade-out here. m_ScreenFadeTime
        // was just zeroed, so the overlay starts fully opaque and clears over m_FadeOutDuration.
        if(m_FadeState == eFadeState.Full)
        {
            m_FadeState = eFadeState.FadingOut;
        }
    }

    /// <summary>
    /// Builds both pools under a fresh "Runtime Pool" container parented to this transform, and
    /// returns false when the base pool setup fails. A second call first cleans up the existing
    /// obstacle pool and destroys the old reward slots, then instantiates new ones.
    /// </summary>
    public override bool CreateCollectablePool()
    {
        //Create base pool.
        if(!base.CreateCollectablePool())
            return false;

        //If we are already initialized.
        if(m_CollectablePool != null)
        {
            CustomLog.Log("Pool already existed, using it (after killing collectables)!");  
            CleanUpCollectablePool();
        }

        m_PoolContainer = new GameObject();
        m_PoolContainer.name = "Runtime Pool";
        m_PoolContainer.transform.position = transform.position;
        m_PoolContainer.transform.rotation = transform.rotation;
        m_PoolContainer.transform.parent = transform; //Otherwise the aliveCounter will not be used correctly;
        
        //Init normal pool
        m_CollectablePool = new RunnerCollectable[OBSTACLE_POOL_MAX];
        for (int i = 0; i < OBSTACLE_POOL_MAX; i++)
        {
            // Each obstacle slot is a separate instance of the collectable prefab, named with its
            // index and parented to the container.
            m_CollectablePool[i] = Instantiate(m_Settings.m_CollectablePrefab, transform.position, transform.rotation) as RunnerCollectable;
            m_CollectablePool[i].name = m_CollectablePool[i].name + i;
            m_CollectablePool[i].transform.parent = m_PoolContainer.transform;
        }
        
        //Init reward pool
        if(m_RewardPool != null)
            CleanupRewardPool();

        m_RewardPool = new RunnerCollectable[REWARD_POOL_MAX];
        for (int i = 0; i < REWARD_POOL_MAX; i++)
        {
            m_RewardPool[i] = Instantiate(m_Settings.m_CollectablePrefab, Vector3.zero, Quaternion.identity) as RunnerCollectable;
            m_RewardPool[i].name = "R_" + m_RewardPool[i].name + i; //ALl rewards begin with R_ so we can quickly switch
            m_RewardPool[i].transform.parent = m_PoolContainer.transform;

            // Prefilled reward slots already carry a reward model as a child before any reward is
            // spawned.
            if(m_PreFillRewardsPool)
            {
                m_RewardPool[i].m_CollectableInstance = Instantiate(m_Settings.m_RewardPrefab, Vector3.zero, Quaternion.identity) as GameObject;
                m_RewardPool[i].m_CollectableInstance.transform.parent = m_RewardPool[i].transform;
            }
        }

        return true;
    }

    /// <summary>
    /// Destroys each reward slot's GameObject and drops the array, so the next
    /// CreateCollectablePool builds a fresh one. It does nothing when the array is already null.
    /// </summary>
    private void CleanupRewardPool()
    {
        if(m_RewardPool != null)
        {
            for (int i = 0; i < m_RewardPool.Length; i++)
            {
                Destroy(m_RewardPool[i].gameObject);
            }

            m_RewardPool = null;
        }
    }

    //Every frame. Update affects all calculations that need to happen during the game.
    private void Update()
    {
        //Run fade first.
        if(m_FadeState != eFadeState.None)
        {
            //Advance timer
            m_ScreenFadeTime += Time.deltaTime;

            // The alpha is elapsed time over the phase duration. With m_FadeInDuration 1.5, 0.75 s
            // gives 0.5, and at 1.5 s it reaches 1 and the state becomes Full.
            if(m_FadeState == eFadeState.FadingIn)
            {
                m_CurrentFadeAlpha = m_ScreenFadeTime / m_FadeInDuration;

                if(m_CurrentFadeAlpha >= 1)
                {
                    m_FadeState = eFadeState.Full;
                }
            }
            else if(m_FadeState == eFadeState.FadingOut)
            {
                m_CurrentFadeAlpha = m_ScreenFadeTime / m_FadeOutDuration;

                if(m_CurrentFadeAlpha >= 1)
                {
                    // Once the fade-out is complete, the state is None and OnGUI stops drawing the
                    // overlay.
                    m_FadeState = eFadeState.None;
                }
            }
        }

        // PrepareGame sets PendingPrepare, this switch moves it to Preparing, PreStart sets
        // Starting and GameStart sets Started. Inactive and any other state do nothing here.
        switch(m_State)
        {
            case eGameState.PendingPrepare:
            {
                if(PendingPrepare())
                {
                    m_State = eGameState.Preparing;
                }
                break;    
            }
            case eGameState.Preparing:
            {
                // PendingPrepare already sets m_bNavigationStopped, so the intro starts on the
                // first Preparing frame and the flag keeps it from starting again.
                if(m_bNavigationStopped && !m_IsPlayingIntro)
                {
                    PlayIntro();
                }
                break;
            }
            // Starting and Started both run the full update. Its own flags decide whether the
            // world rotates and whether collectables move.
            case eGameState.Starting:
            {
                ActiveUpdate();
                break;
            }
            case eGameState.Started:
            {
                ActiveUpdate();
                break;
            }
        }
    }

    /// <summary>
    /// Per-frame play step. It rotates the world first, then returns when the game is not running,
    /// is paused or is not initialized. Otherwise it reinitializes on a settings change, finds the
    /// pet's lane, moves and tests collectables, and raises difficulty with play time.
    /// </summary>
    private void ActiveUpdate()
    {
        //World Update.
        if(m_WorldUpdateEnabled)
        {
            // This runs before the running check, so the world already rotates during Starting,
            // because PreStart enables world updates.
            UpdateWorld();
        }
        
        //Stop if game is not running.
        if(!m_bGameRunning || m_bGamePaused || !m_IsInitialized)
            return;

        //Reinitialize if necessary.
        if(m_CurrentGameWidth != m_Settings.m_GameWidth || m_CurrentLaneCount != m_Settings.m_LaneCount)
            Initialize();

        //Update pet data.
        m_CurrentLane = LanePetIsIn();
        //--

        //Collection Update.
        if(m_CollectableUpdateEnabled)
        {
            UpdateCollectables();

            // Ratio of current to start speed, so the run animation plays at 1 at the start and
            // faster as speed rises.
            m_RunnerPet.SetAnimationSpeed(m_Speed/m_Settings.m_StartSpeed);
            
            // Play time accumulates only while collectable updates are enabled. PreGameOver turns
            // them off, so the clock stops at the crash.
            GameInfo.TimePlayed += Time.deltaTime;
            // Play time normalized to the difficulty ramp. For example, 30 s with
            // m_TimeToReachMaxDifficulty 60 gives 0.5. The value is not clamped, so without a
            // curve it keeps growing past 1.
            float timePlayed = GameInfo.TimePlayed / m_Settings.m_TimeToReachMaxDifficulty;
            // Without a curve the increase is linear: 0.5 * m_SpeedIncreaseMax. With a curve, the
            // curve's value at the normalized time replaces 0.5.
            float speedIncrease = ((m_Settings.m_SpeedIncreaseCurve != null) ? m_Settings.m_SpeedIncreaseCurve.Evaluate(timePlayed) : timePlayed) * m_Settings.m_SpeedIncreaseMax;
            m_Speed = m_Settings.m_StartSpeed + speedIncrease;
           
            // Density is spawns per second and the interval is its inverse. Start density 2 plus
            // 0.5 * 2 gives 3, so one row spawns every 0.333 s.
            m_SpawnInterval = 1 / (m_Settings.m_StartSpawnDensity + ((m_Settings.m_SpawnDensityCurve != null) ? m_Settings.m_SpawnDensityCurve.Evaluate(timePlayed) : timePlayed) * m_Settings.m_SpawnDensityIncreaseMax);

            // The best-time reference is updated live as soon as the current run passes the stored
            // best time.
            string timeString = FormatTimeToString(GameInfo.TimePlayed);
            if(m_rTime != null)
            {
                m_rTime.Value = timeString;
            }

            //If we have a new record, update besttime.
            if(GameInfo.TimePlayed > GameInfo.BestTimePlayed)
            {
                if(m_rBestTime != null)
                {
                    m_rBestTime.Value = timeString;
                }
            }
        }
        //--

        //Debug
        if(m_DrawDebugLines)
            DrawDebugLines();
    }

    /// <summary>
    /// Splits seconds into minutes, whole seconds and hundredths, each padded to two digits. For
    /// example, 75.25 gives mins 1, secs 15, hundredths 25, which becomes "01:15:25".
    /// </summary>
    private string FormatTimeToString(float inTime)
    {
        int mins = (int)(inTime / 60);
        int secs = (int)(inTime - (mins * 60));

        // The fractional part times 100 gives hundredths of a second, not milliseconds, so the
        // third field stays within 0 to 99.
        int ms   = (int)((inTime-(int)inTime) * 100); //take the part of the seconds and convert to msecs

        //Format
        return (mins<10?"0"+mins:""+mins) + (secs < 10 ? ":0" + secs : ":"+secs) + (ms < 10 ? ":0" + ms : ":"+ms); //Format as mm:ss:ms
    }
    
    //Update runner world.
    public override void UpdateWorld()
    {
        base.UpdateWorld();

        if(m_World != null)
        {
            // Rotation about world up by m_Speed degrees per second. The collectables' Y Euler
            // angles are what CheckCollision compares against its kill and hit angles.
            m_World.m_WorldObject.transform.Rotate(Vector3.up, m_Speed * Time.deltaTime);    
        }
    }

    //Called when player swiped up/down/left/right.
    public override void ProcessSwipe(DodgeAndCollectMain<RunnerSettings>.eSwipeDirection inSwipeDirection)
    {
        // The base handles the swipe first, and no action is taken while paused.
        base.ProcessSwipe(inSwipeDirection);
        if(m_bGamePaused)
            return;
        
        switch(inSwipeDirection)
        {
            case eSwipeDirection.Up:
            {
                //Already in middle of swipe, so we queue one if the setting is true.
                if((m_RunnerPet.IsSwitchingLanes() || m_RunnerPet.IsJumping()) && m_QueueOneSwipe)
                {
                    // Only one swipe is kept; a later queued swipe overwrites it.
                    // OnReturnedToRunning replays it when the pet runs again. A jump is queued
                    // while the pet is switching lanes or jumping.
                    m_QueuedSwipe = inSwipeDirection;
                    return;
                }

                //Perform jump.
                m_RunnerPet.JumpUp();
                NGUITools.PlaySound(m_Settings.m_JumpAudioClip, m_Settings.m_Volume, m_Settings.m_Pitch);
                //-
                break;
            }

            case eSwipeDirection.Down:
            {
                //Handled via tap on pet.
                break;
            }

            case eSwipeDirection.Left:
            {
                //Queue swipe if jumping.
                if(m_RunnerPet.IsJumping() && m_QueueOneSwipe)
                {
                    // Lane switches are queued only while jumping, so a left or right swipe during
                    // a lane switch is passed straight to SwitchLane.
                    m_QueuedSwipe = inSwipeDirection;
                    return;
                }

                //Switch lane.
                SwitchLane(eMoveDirection.Left);
                
                break;
            }

            case eSwipeDirection.Right:
            {
                //Queue swipe if jumping.
                if(m_RunnerPet.IsJumping() && m_QueueOneSwipe)
                {
                    m_QueuedSwipe = inSwipeDirection;
                    return;
                }

                //Switch lane.
                SwitchLane(eMoveDirection.Right);
    
                break;
            }
        }
    }

    //Called whenever the runner returns to the running state.
    public void OnReturnedToRunning()
    {
        //If queued swipe.
        if(m_QueuedSwipe != eSwipeDirection.None)
        {
            // The queued swipe is replayed through ProcessSwipe and cleared afterwards, so any
            // swipe queued during the replay is discarded.
            ProcessSwipe(m_QueuedSwipe);
            m_QueuedSwipe = eSwipeDirection.None;
        }
    }

    //Collectable methods.
    public override void UpdateCollectables()
    {
        base.UpdateCollectables();

        // Obstacles and high rewards are handled here; plain rewards are handled in the next loop
        // with the same logic.
        foreach (RunnerCollectable collectable in m_CollectablePool)
        {
            if(collectable.m_IsAlive)
            {
                //Accurate collision check, If the item is within a certain angle to the camera, we'll do an accurate collision check.
                if(collectable.transform.eulerAngles.y > m_AccurateCollisionStartAngleInverse)
                {
                    // Near the pet the move is split into substeps with a test after each, so
                    // intermediate positions inside the narrow hit window are checked. Move
                    // receives m_Speed divided by the iteration count, for example m_Speed 30 with
                    // 3 iterations gives 10 per step.
                    float speed = m_Speed/m_AccurateCollisionIterations;

                    for(int k = 0; k < m_AccurateCollisionIterations; k++)
                    {
                        //Detection
                        collectable.Move(speed);
                        CheckCollision(collectable);
                    }

                }
                else
                {
                    //Detection
                    collectable.Move(m_Speed);
                    CheckCollision(collectable);
                }
            }
         }

        foreach (RunnerCollectable collectable in m_RewardPool)
        {
            if(collectable.m_IsAlive)
            {
                //Accurate collision check, If the item is within a certain angle to the camera, we'll do an accurate collision check.
                if(collectable.transform.eulerAngles.y > m_AccurateCollisionStartAngleInverse)
                {
                    float speed = m_Speed/m_AccurateCollisionIterations;

                    for(int k = 0; k < m_AccurateCollisionIterations; k++)
                    {
                        //Detection
                        collectable.Move(speed);
                        CheckCollision(collectable);
                    }

                }
                else
                {
                    //Detection
                    collectable.Move(m_Speed);
                    CheckCollision(collectable);
                }
            }
         }

        //If enabled create new collectables
        if(m_CollectableUpdateEnabled)
        {
            // Catch-up loop: a long frame can spawn several rows. For example, 0.7 s accumulated
            // with a 0.3 s interval creates two rows and leaves 0.1 s.
            m_CreationTime += Time.deltaTime;

            while(m_CreationTime > m_SpawnInterval)
            {
                CreateNextCollectables();
                m_CreationTime -= m_SpawnInterval;
            }
        }
    }

    /// <summary>
    /// Sorts a collectable by its Y Euler angle. Between m_KillAngle and 360 minus m_CreationAngle
    /// it is killed and its pool counter drops. In the hit window, 360 minus m_CollectableHitAngle
    /// up to 360 and 0 up to m_PassedAngle, it interacts with the pet when in the pet's lane and
    /// not yet collected.
    /// </summary>
    public void CheckCollision (RunnerCollectable collectable)
    {
        //Kill if passed around 180
        if (collectable.transform.eulerAngles.y > m_Settings.m_KillAngle & collectable.transform.eulerAngles.y < 360 - m_Settings.m_CreationAngle)
        {
            // Kill frees the slot's count. The counter chosen here must match the pool
            // GetFreeCollectable drew from, which only a Reward type separates.
            collectable.Kill();
            if(collectable.m_CollectableType == eCollectableType.Reward)
                m_RewardsAliveCount--;
            else
                m_CollectablesAliveCount--;
        }

        else if (collectable.transform.eulerAngles.y >= 0 && collectable.transform.eulerAngles.y < m_Settings.m_PassedAngle ||
                    collectable.transform.eulerAngles.y >= (360 - m_Settings.m_CollectableHitAngle))
        {
            if (collectable.m_LaneIndex == m_CurrentLane && collectable.m_IsCollected == false)
            {
                // The pet counts as above only while jumping and higher than that collectable's
                // clear height. Plain rewards are taken only when not above, and high rewards only
                // when above.
                bool isAboveHeight = m_RunnerPet.IsJumping() && m_RunnerPet.transform.localPosition.y > collectable.GetSettings().m_JumpClearHeight;

                //Collected collectable	
                if (collectable.m_CollectableType == eCollectableType.Reward)
                {
                    if(isAboveHeight)
                    {
                    }
                    else
                    {
                        collectable.Collect();
                        AddScore(collectable.m_OnCollectedScore);                
                    }
                }

                //Hit obstacle
                else if (collectable.m_CollectableType == eCollectableType.DodgeObstacle)
                {
                    // A dodge obstacle in the pet's lane always hits, whatever the jump height.
                    collectable.Collect();
                    
                    //Move collectable if enabled
                    if(m_Settings.m_MoveCollectablesOnCrash)
                    {
                        // Setting the Y angle to 0 places the obstacle at the pet's spot after a
                        // crash.
                        Vector3 eulerAngles = collectable.transform.eulerAngles;
                        eulerAngles.y = 0;
                        collectable.transform.eulerAngles = eulerAngles;
                    }

                    Animation anim = collectable.GetComponentInChildren<Animation>();
                    if(anim != null)
                        anim.Play();

                    // The cheat setting skips the game-over sequence, so the run continues after a
                    // hit.
                    if(!m_Settings.m_CheatNoDeath)
                        PreGameOver();
                }
                else if (collectable.m_CollectableType == eCollectableType.JumpObstacle)
                {
                    //Above height? Not colliding.
                    if(isAboveHeight)
                    {
                    }
                    else
                    {
                        // A jump obstacle hits only when the pet is not above its clear height.
                        collectable.Collect();

                        //Move collectable if enabled
                        if(m_Settings.m_MoveCollectablesOnCrash)
                        {
                            Vector3 eulerAngles = collectable.transform.eulerAngles;
                            eulerAngles.y = 0;
                            collectable.transform.eulerAngles = eulerAngles;
                        }

                        Animation anim = collectable.GetComponentInChildren<Animation>();
                        if(anim != null)
                            anim.Play();

                        if(!m_Settings.m_CheatNoDeath)
                            PreGameOver();
                    }
                }
                else if(collectable.m_CollectableType == eCollectableType.HighReward)
                {
                    if(isAboveHeight)
                    {
                        //Not collidable
                        collectable.Collect();
                        AddScore(collectable.m_OnCollectedScore);
                    }
                    else
                    {
                        //Collidable
                    }
                }
            }
        }
    }

    //When we've reached the next row.
    public override void CreateNextCollectables()
    {
        // Builds one row across all lanes in the settings from the current pattern row, then
        // advances the row. After the last row it wraps to 0 and loads a new pattern while
        // stepping the creation state from Start to Middle to ImpossibleLoop. In ImpossibleLoop it
        // keeps loading new patterns.
        base.CreateNextCollectables();

        //Spawn collectables
        for (int i = 0; i < m_Settings.m_LaneCount; i++)
        {
            // Lanes beyond the current lane count are read as empty, so a grid narrower than the
            // settings' lane count is not indexed out of range.
            int cell = i < m_CurrentLaneCount ? m_Data[m_CurrentDataRow, i] : 0;
            
            // Cell values outside 0 to 5 match no case and spawn nothing.
            eCollectableType type = (eCollectableType)cell;
            switch(type)
            {
                case eCollectableType.Empty:
                {
                    break;
                }
                case eCollectableType.Reward:
                case eCollectableType.DodgeObstacle:
                case eCollectableType.JumpObstacle:
                case eCollectableType.HighReward:
                {
                    CreateCollectable(type, i);
                    break;
                }
                case eCollectableType.JumpAndHighReward:
                {
                    // Both parts go into the same lane and both come from the obstacle pool.
                    CreateCollectable(eCollectableType.JumpObstacle, i);
                    CreateCollectable(eCollectableType.HighReward, i);
                    break;
                }
            }
        }

        if(m_CurrentDataRow == m_DataRowCount - 1)
        {
            m_CurrentDataRow = 0;

            //Create new patterns if necessary.
            if(m_CreationState == eCollectableCreationState.Start)
            {
                //Continue with difficult stage
                m_CreationState = eCollectableCreationState.Middle;
                LoadNextCollectablesPattern();
            }
            else if(m_CreationState == eCollectableCreationState.Middle)
            {
                m_CreationState = eCollectableCreationState.ImpossibleLoop;
                LoadNextCollectablesPattern();
             }
            else if(m_CreationState == eCollectableCreationState.ImpossibleLoop)
            {
                LoadNextCollectablesPattern();
            }
        }
        else
        {
                m_CurrentDataRow++;
        }
    }

    /// <summary>
    /// Takes a pooled slot, chooses a random model for the type and resets the slot at the creation
    /// angle in the given lane, then raises the matching alive counter. It returns without spawning
    /// when the pool has no slot or the type is unknown.
    /// </summary>
    private void CreateCollectable(eCollectableType inType, int inLaneIndex)
    {
        //Get collectable to spawn.
        RunnerCollectable free = GetFreeCollectable(inType == eCollectableType.Reward);
        // Null when the matching pool is at its alive limit. The lateral offset passed to Reset is
        // lane centre minus the world's local x; with world x 0, width 6, lane width 2 and lane 0
        // that is -3 + 0.5*2 = -2.
        if(free)
        {
            //Use @mesh defined in settings for an obstacle when no custom mesh was specified.
            GameObject collectablePrefab = null;
            free.m_CollectableType = inType;
            if(inType == eCollectableType.Reward)
            {
                if(m_Settings.m_RewardCollectables.Count > 0)
                {
                    // Random.Range with ints excludes its upper bound, so the index always lies
                    // within the list.
                    int rand = UnityEngine.Random.Range(0, m_Settings.m_RewardCollectables.Count);
                    collectablePrefab = m_Settings.m_RewardCollectables[rand];
                }
                else
                    Debug.LogWarning("m_RewardCollectables was empty! Put something there please");
            }
            else if (inType == eCollectableType.DodgeObstacle)
            {
                if(m_Settings.m_DodgeObstacles.Count > 0)
                {
                    int rand = UnityEngine.Random.Range(0, m_Settings.m_DodgeObstacles.Count);
                    collectablePrefab = m_Settings.m_DodgeObstacles[rand];
                }
                else
                    Debug.LogWarning("m_DodgeObstacles was empty! Put something there please");
            }
            else if (inType == eCollectableType.JumpObstacle)
            {
                if(m_Settings.m_JumpObstacles.Count > 0)
                {
                    int rand = UnityEngine.Random.Range(0, m_Settings.m_JumpObstacles.Count);
                    collectablePrefab = m_Settings.m_JumpObstacles[rand];
                }
                else
                    Debug.LogWarning("m_JumpObstacles was empty! Put something there please");
            }
            else if (inType == eCollectableType.HighReward)
            {
                if(m_Settings.m_HighRewardCollectables.Count > 0)
                {
                    int rand = UnityEngine.Random.Range(0, m_Settings.m_HighRewardCollectables.Count);
                    collectablePrefab = m_Settings.m_HighRewardCollectables[rand];
                }
                else if (m_Settings.m_RewardCollectables.Count > 0)
                {
                    // High rewards fall back to the plain reward models when no high-reward models
                    // are set.
                    int rand = UnityEngine.Random.Range(0, m_Settings.m_RewardCollectables.Count);
                    collectablePrefab = m_Settings.m_RewardCollectables[rand];
                }
                else
                    Debug.LogWarning("Both m_HighRewardCollectables and m_RewardCollectables were empty! Put something there please");
            }
            else
            {
                // An unknown type returns before Reset and before any counter change.
                Debug.LogWarning("Unknown data type was read:" + inType);
                return;
            }

            //Activate.
            free.Reset(new Vector3(m_World.transform.localPosition.x, m_Settings.m_CreationHeight), Vector3.zero, Vector3.one, inLaneIndex, m_Settings.m_CreationAngle, collectablePrefab, -m_World.transform.localPosition.x - m_Settings.m_GameWidth * 0.5f + (inLaneIndex +0.5f) * m_LaneWidth);
            //--
            
            //Update alive counter.
            if(inType == eCollectableType.Reward)
                m_RewardsAliveCount++;
            else
                m_CollectablesAliveCount++;
            //--
        }
    }

    /// <summary>
    /// Returns a slot from the reward pool or the obstacle pool, or null when that pool's alive
    /// count already equals its length.
    /// </summary>
    private RunnerCollectable GetFreeCollectable(bool inUseRewardPool = false)
    {
        //Data to parse.
        RunnerCollectable free = null;

        //Get free collectable.
        if(inUseRewardPool)
        {
            //No free reward slot?
            if(m_RewardsAliveCount >= m_RewardPool.Length)
            {
                //Not enough free Runtime collectables allocated: Increase Max.
                Debug.LogWarning("Reward pool is full! Not creating new ones!");  
                return null;  
            }


            //found free.
            if(m_FreeRewardPoolIndex != -1)
            {
                // Slots are handed out in strict rotation: the slot at the index is returned, then
                // the index advances, wrapping from REWARD_POOL_MAX - 1 (29) back to 0.
                free = m_RewardPool[m_FreeRewardPoolIndex];    
            }
            else
            {
                Debug.LogWarning("Could not get m_FreeCollectablePoolIndex so no new Collectable was set! Waiting for new slots..."); 
            }
            
            //Go to next.            
            m_FreeRewardPoolIndex = m_FreeRewardPoolIndex == REWARD_POOL_MAX - 1 ? 0 : m_FreeRewardPoolIndex += 1;
        }
        else
        {
            //No free collectable slot?
            if(m_CollectablesAliveCount >= m_CollectablePool.Length)
            {
                //Not enough free Runtime collectables allocated: Increase Max.
                Debug.LogWarning("Collectable pool is full! Not creating new ones!");  
                return null;  
            }


            //found free.
            if(m_FreeCollectablePoolIndex != -1)
            {
                // Same rotation for obstacles, with the index wrapping from OBSTACLE_POOL_MAX - 1
                // (9) back to 0.
                free = m_CollectablePool[m_FreeCollectablePoolIndex] as RunnerCollectable;    
            }
            else
            {
                Debug.LogWarning("Could not get m_FreeCollectablePoolIndex so no new Collectable was set! Waiting for new slots..."); 
            }
            
            //Go to next.            
            m_FreeCollectablePoolIndex = m_FreeCollectablePoolIndex == OBSTACLE_POOL_MAX - 1 ? 0 : m_FreeCollectablePoolIndex += 1;
        }

        return free;
    }
    //End collectable methods.

    public override void ShowHighScore()
    {
        // Shows the instance's score for this run. PreStart instead shows the stored
        // GameInfo.HighScore.
        m_rHighScore.Value = m_GameInfo.Score;

        EnableHighScoreMarker(true);
    }

    //Whenever the player presses [Try again] after the game over screen.
    public override void OnReset()
    {
        //Reset camera transform.
        Camera.main.transform.localPosition = m_CameraNormalPosition;
        // Restores the camera pose saved in GameStart before the base reset runs.
        Camera.main.transform.localEulerAngles = m_CameraNormalRotation;

        //Reset pet.
        base.OnReset();

        // Restarts the pet's run after the base reset has run.
        m_RunnerPet.ResumeRunning();
    }

    public override bool GameStart()
    {
        if(!base.GameStart())
            return false;

        // Moves the state machine to Started, but only when the base start succeeds.
        m_State = eGameState.Started;

        //Get normal camera position.
        m_CameraNormalPosition = Camera.main.transform.localPosition;
        // Saved at each start so that OnReset can undo the camera shake and any crash camera
        // movement.
        m_CameraNormalRotation = Camera.main.transform.localRotation.eulerAngles;

        // World rotation, collectable movement and input are enabled together here. PreGameOver
        // disables the first two.
        m_WorldUpdateEnabled = true;
        m_CollectableUpdateEnabled = true;
        m_InteractionsEnabled = true;

        return true;
    }

    public override void PreGameOver()
    {
        base.PreGameOver();

        // Freezing world and collectables stops the play clock and spawning while the game-over
        // animation plays.
        m_WorldUpdateEnabled = false;
        m_CollectableUpdateEnabled = false;

        //Shake
        CameraShake camShake = GetComponent<CameraShake>();
        if(camShake)
        {
            camShake.EnableCameraShake(true);
        }
        //--

        Invoke("GameOver", m_RunnerPet.PlayGameOverAnimation());
    }

    /// <summary>
    /// Finishes the game after the base succeeds: cancels pending invokes, stops the camera shake
    /// and disables the component, which stops Update and OnGUI.
    /// </summary>
    public override bool GameOver()
    {
        //Base call.
        if(!base.GameOver())
            return false;

        // CancelInvoke with no argument cancels every pending Invoke on this component, including
        // the timed GameOver when GameOver is reached another way.
        CancelInvoke();

        CameraShake camShake = GetComponent<CameraShake>();
        if(camShake)
        {
            camShake.EnableCameraShake(false);
        }

        enabled = false; 

        return true;
    }

    /// <summary>
    /// Schedules PreStart after the intro animation and, when fading is on, the screen and music
    /// fades. For example, with a 5 s clip, 1.5 s fade-in and 0.2 s occlusion, the fade starts at
    /// 3.3 s and is fully opaque from 4.8 s.
    /// </summary>
    private void PlayIntro()
    {
        m_IsPlayingIntro = true;   
        
        // PreStart runs after the time PlayIntroAnimation returns. Its Initialize call turns a
        // Full fade into the fade-out.
        Invoke("PreStart", m_Pet.PlayIntroAnimation());                  

        if(m_UseFade)
        {
            //Begin white fade anim
            Invoke("StartFadeToWhite", m_Pet.animIntro.length - m_FadeInDuration - m_FullyOccludedDuration);

            //Begin Music fade. 
            Invoke("StartMusicFade", m_MusicFadeStartTime);            
        }
    }

    /// <summary>
    /// Starts the fade-in from zero alpha and plays the optional fade sound.
    /// </summary>
    private void StartFadeToWhite()
    {
        m_FadeState = eFadeState.FadingIn;
        m_ScreenFadeTime = 0f;
        m_CurrentFadeAlpha = 0f;

        if(m_FadeStartAudio != null)
            NGUITools.PlaySound(m_FadeStartAudio, m_Settings.m_Volume, m_Settings.m_Pitch);
    }

    private void StartMusicFade()
    {
        // With a 5 s clip, 1.5 s fade-in, 0.2 s occlusion, 1.0 s start and 1.2 s extra, the
        // argument is 5 + 1.5 + 0.2 - 1.0 + 1.2 = 6.9.
        VolumeController.FadeTo(m_Music, m_Pet.animIntro.length + m_FadeInDuration + m_FullyOccludedDuration - m_MusicFadeStartTime + m_MusicFadeExtraDuration);
    }

    /// <summary>
    /// Draws the fade overlay as a full-screen box whose style background is a 1x1 texture in
    /// m_FadeToColor, using the alpha worked out in Update.
    /// </summary>
    private void OnGUI()
    {
        if(m_FadeState != eFadeState.None)
        {
            if(m_FadeRectTexture == null)
            {
                m_FadeRectTexture = new Texture2D(1,1);
            }

            if(m_FadeRectStyle == null)
            {
                m_FadeRectStyle = new GUIStyle();
            }

            // Full keeps the colour's own alpha. FadingOut inverts the ramp, so the overlay goes
            // from opaque to clear.
            Color usedColor = m_FadeToColor;
            switch(m_FadeState)
            {
                case eFadeState.FadingIn:
                {
                    usedColor.a = m_CurrentFadeAlpha;
                    break;
                }
                case eFadeState.Full:
                {
                    break;
                }
                case eFadeState.FadingOut:
                {
                    usedColor.a = 1f-m_CurrentFadeAlpha;
                    break;
                }
            }

            // The 1x1 texture is only rewritten when alpha moved more than 0.01 since the last
            // rewrite, which avoids an Apply on every OnGUI pass. While the state is Full, alpha
            // stays near 1 and the last colour is reused.
            if(Mathf.Abs(m_CurrentFadeAlpha - m_LastFadeAlpha) > 0.01f)
            {
                m_FadeRectTexture.SetPixel(0, 0, usedColor);
                m_FadeRectTexture.Apply();
                m_FadeRectStyle.normal.background = m_FadeRectTexture;
                m_LastFadeAlpha = m_CurrentFadeAlpha;
            }

            // One box covering the whole screen, drawn with no content.
            GUI.Box (new Rect(0, 0, Screen.width, Screen.height), GUIContent.none, m_FadeRectStyle);
        }
    }

    /// <summary>
    /// Only starts the pending preparation. When the component is disabled, it stores the camera
    /// controller, shows the logo-only GUI, sets PendingPrepare and enables itself. It always
    /// returns false; the base PrepareGame runs later, from PreStart.
    /// </summary>
    public override bool PrepareGame()
    {
        if(!enabled)
        {
            m_CameraController = Camera.main.GetComponent<CameraTargetController>();
            
            GUIController.SwitchToGroup("JustLogo");

            //Pend state and go to prestart.
            m_State = eGameState.PendingPrepare;

            enabled = true;
        }

        return false;
    }

    /// <summary>
    /// Returns true once the camera transition to m_MainCameraTarget has been queued, which lets
    /// Update move to Preparing. It returns false and is retried the next frame when the target is
    /// missing or QueueTarget refuses.
    /// </summary>
    private bool PendingPrepare()
    {
        if(m_MainCameraTarget == null)
        {
            Debug.LogError("Camera target is null.");
            return false;
        }
            
        //Ensure we aren't already moving to the same one as well as the target is specified and camera controller exists!
        //Queue target.
        if(m_MainCameraTarget != null && m_CameraController != null && !m_CameraController.QueueTarget(m_MainCameraTarget,CameraTargetController.ETransitionType.ETT_Lerp))
        {
            return false;
        }
        
        //Position the pet at the chosen start position.
        if(m_TeleportPetToCorrectPosition)
        {
        }

        //Add listener for navigation stop.
        if(m_bNavNextStopListenerAdded == false)
        {
            //So we know
            m_bNavNextStopListenerAdded = true;
            // Marks navigation as stopped straight away, so Preparing moves on to the intro
            // without waiting for OnNavigationStop.
            m_bNavigationStopped = false;
                        
            Debug.LogWarning("Couldn't set NavigationListener for a chore because there was no PlayerMarker for '" + m_MainCameraTarget + "'");
            m_bNavigationStopped = true;
        }
        //

        
        return true;
    }
    
    //Called when camera target has been reached and pet has reached the correct node.
    private bool PreStart()
    {
        // Runs after the intro: it switches the state and GUI, then calls Initialize before the
        // base PrepareGame. It returns false if the base fails, which leaves the state at
        // Starting.
        m_State = eGameState.Starting;
        GUIController.SwitchToGroup(m_InstructionsGUI);
        Initialize();

        if(!base.PrepareGame())
            return false;

        //Initialize the pet.
        m_RunnerPet.InitCharacter(this);

        //Show particels by default
        if(m_Settings.m_ShowParticles)        
            m_Particles.Play ();

        //Show warmup reward.
        if(m_WarmupReward != null)
        {
            ParticleSystem ps = m_WarmupReward.GetComponent<ParticleSystem>();
            if(ps != null)
            {
                ps.Play();
                // Play, Emit and Stop produce one burst of REWARD_POOL_MAX particles with no
                // continuous emission after it.
                ps.Emit(REWARD_POOL_MAX);
                ps.Stop();
            }
        }

        //Show the score and besttime
        m_rHighScore.Value = GameInfo.HighScore;
        // Shows the stored best time in the same mm:ss:hh format ActiveUpdate uses.
        m_rBestTime.Value = FormatTimeToString(GameInfo.BestTimePlayed);
        
        // Only world rotation is enabled here; collectables and input wait for GameStart.
        m_WorldUpdateEnabled = true;

        return true;
    }

    //Navigation Listener:  --------------------------------------
    public virtual void OnNavigationStop(GameObject target)
    {
        // Accepts only a stop whose target carries a CameraTargetMarker on the awaited object. It
        // then allows the intro and clears the wait.
        if(target == null || m_NavigationTarget == null)
        {
            return;
        }

        CameraTargetMarker marker = target.GetComponent<CameraTargetMarker>();

        if(marker == null || m_NavigationTarget != marker.gameObject)
        {
            return;
        }

        m_bNavNextStopListenerAdded = false;
        m_bNavigationStopped = true;
        m_NavigationTarget = null;
    }

    //Whenever the game closes. Use cleanup to remove/reset things.
    public override void CleanUpGame()
    {
        // Frees the reward pool and resets pet and world after the base cleanup, and marks the
        // game uninitialized so ActiveUpdate returns early.
        base.CleanUpGame();

        CleanupRewardPool();

        //CleanUp pet -> Dissables stuff like nePetLogic...
        m_RunnerPet.CleanUpCharacter();
        
        //Cleanup world.
        m_World.CleanUp();
        
        m_IsInitialized = false;
    }

    public override bool CloseGame()
    {
        if(!base.CloseGame())
            return false;

        // Closing destroys the world, resets the intro flag and fade state, disables the component
        // and releases the fade texture, so the next PrepareGame starts over.
        m_World.DestroyWorld();

        //Reset Variables.
        m_IsPlayingIntro = false;
        enabled = false;

        //Fading.
        m_FadeState = eFadeState.None;

        if(m_FadeRectTexture != null)
        {
            // The texture was created in code, so it is destroyed explicitly; OnGUI would create a
            // new one on the next fade.
            Destroy(m_FadeRectTexture);
            m_FadeRectTexture = null;
        }

        if(m_FadeRectStyle != null)
        {
            m_FadeRectStyle = null;
        }

        return true;
    }
    //End inherited methods
    
    #endregion

    #region DEBUG_FUNCTIONS

    //Debug lines for arrow keys
    public override void DrawDebugLines()
    {
        // Left and right screen side and lane dividers.
        Vector3 bottom, top;
        // The Y rotation is converted to radians. (cos, 0, -sin) is the horizontal right direction
        // for that yaw, and lane offsets are laid along it.
        float angle = transform.rotation.eulerAngles.y * Mathf.PI / 180;
        Vector3 rotNorm = new Vector3(Mathf.Cos(angle), 0, - Mathf.Sin(angle));

        // Left & Right
        bottom = transform.position + rotNorm.MultV3AndFloat(-m_Settings.m_GameWidth * 0.5f);
        top = bottom + new Vector3(0, 20.0f, 0);
        Debug.DrawLine(bottom, top, Color.red, 0);

        bottom = transform.position + rotNorm.MultV3AndFloat(m_Settings.m_GameWidth * 0.5f);
        top = bottom + new Vector3(0, 20.0f, 0);
        Debug.DrawLine(bottom, top, Color.red, 0);

        for (int i = 0; i < m_Settings.m_LaneCount; i++)
        {
            Vector3 cross;

            // Lines between lanes
            if (i != 0)
            {
                // Green lines mark the borders between lanes, so there is none before the first
                // lane.
                cross = transform.position + rotNorm.MultV3AndFloat(-m_Settings.m_GameWidth * 0.5f + (i) * m_LaneWidth);
                top = cross + new Vector3(0, 20.0f, 0);
                Debug.DrawLine(cross, top, Color.green, 0);
            }
   
            // Draw borders of allowed lane.
            cross = transform.position + rotNorm.MultV3AndFloat(-m_Settings.m_GameWidth * 0.5f + (i + 0.5f - m_Settings.m_InLanePct * 0.5f) * m_LaneWidth);
            // Blue lines mark the in-lane band around each lane centre. With m_InLanePct 0.5 and
            // lane width 2, lane 0's band runs from 0.5 to 1.5 units right of the left edge.
            top = cross + new Vector3(0, 12, 0);
            Debug.DrawLine(cross, top, Color.blue, 0);
                    
            cross = transform.position + rotNorm.MultV3AndFloat(-m_Settings.m_GameWidth * 0.5f + (i + 0.5f + m_Settings.m_InLanePct * 0.5f) * m_LaneWidth);
            top = cross + new Vector3(0, 12, 0);
            Debug.DrawLine(cross, top, Color.blue, 0);
        }

        // Position of runnerpet
        if (m_CurrentLane != -1)
        {
            // The pet marker is drawn only when it has a lane, that is when m_CurrentLane is not
            // -1.
            Vector3 petPos = m_RunnerPet.transform.position;
            top = petPos + new Vector3(0, 8, 0);
            Debug.DrawLine(petPos, top, Color.blue, 0);
        }
        //--

        //Jump height.
        bottom = transform.position + rotNorm.MultV3AndFloat(-m_Settings.m_GameWidth * 0.5f);
        // A red horizontal line across the full game width marks the debug jump clear height.
        bottom.y += m_DebugJumpClearHeight;

        top = transform.position + rotNorm.MultV3AndFloat(m_Settings.m_GameWidth * 0.5f);
        top.y = bottom.y;
        Debug.DrawLine(bottom, top, Color.red, 0);
    }
    #endregion
}
