/*
 * Runs a lane-based chase minigame: a player character runs along a chain of pooled track pieces,
 * and a chaser and the camera follow it at set distances along the same curves. RunnerData moves
 * one runner through the shared LinkedList of pieces by a normalized curve parameter; followers
 * work out their point from the player's distance along its current curve. On each active frame
 * the code adds a piece once any runner reaches the last one and retires queued pieces behind the
 * player once they are off camera and unoccupied. It then checks pickups and obstacles, moves
 * player, chaser and camera in that order, and advances ambience fades and voice-line timers.
 * PrepareGame must build the world and initial pieces before CreateRunnerCharacters, because
 * runners are reset onto the first piece. Mistakes pull the chaser in and may switch environment;
 * reaching the maximum starts the ending, which trims off-screen pieces and attaches an end piece
 * whose completion calls GameOver.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent (typeof(RunnerJigsawSettings))]
public sealed class RunnerJigsawMain : RunnerMiniGameBase<RunnerJigsawSettings, RunnerCharacter>
{
	#region Member Variables

	/// <summary>
	/// Hashed once per instance so OnMistakeCommited can fire the stumble trigger without a string
	/// lookup. This works even though the const is declared below, because a const is a
	/// compile-time value.
	/// </summary>
	private readonly int k_StumbleTriggerHash = Animator.StringToHash(k_StumbleTriggerName);

	/// <summary>
	/// Base speed along a curve in world units per second, scaled by the speed multiplier curve.
	/// UpdateCamera also uses it as the largest step MoveTowards may take in one call.
	/// </summary>
	private const float kCharacterSpeed = 8.0f;
	/// <summary>
	/// Speed handed to the chaser's RunnerCharacter when play starts; the player gets m_MoveSpeed
	/// instead.
	/// </summary>
	private const float kChaserVelValue = 1.0f;

	private const string k_StumbleTriggerName = "Stumble";	
	
	[GroupHeader("Game")]
	[SerializeField] private Transform m_ChaserPrefab;
	[GroupHeader("Game")]
	[SerializeField] private Transform m_PlayerPrefab;

	[GroupHeader("GUI")]
	[SerializeField] private DialoguePlayer m_DialogBox;
	[GroupHeader("GUI")]
	[SerializeField] private NonInteractiveSlider m_MistakeSlider;
	[GroupHeader("GUI")]
	[SerializeField] private GameObject m_MultiplierPanel;	
	[GroupHeader("GUI")]
	[SerializeField] private GameObject m_PipLockGameObject;
	[GroupHeader("GUI")]
	[SerializeField] private UILabel m_PipLockTimeRemaining;

	[GroupHeader("Challenges")]
	[SerializeField] private TrackingInfo m_TimePlayedTracker;
	[GroupHeader("Challenges")]
	[SerializeField] private TrackingInfo m_RushHomeCompleteTracker;


    /// <summary>
    /// Values double as indices into m_Runners, and Count sizes that array, giving three slots.
    /// </summary>
    public enum ERunnerType
    {
        Player,
        Chaser,
        Camera,
        Count
    }

    /// <summary>
    /// Tracks one moving object along the linked pieces. A runner without a follow target advances
    /// its own curve parameter over time. A follower places itself at a signed distance from its
    /// target's point along the curve, crossing into the next or previous piece when that distance
    /// runs past a curve end.
    /// </summary>
    public sealed class RunnerData
    {
        public RunnerCharacter m_Character;
        /// <summary>
        /// Length of the current ground piece's curve, refreshed whenever the ground node changes;
        /// followers read their target's value to turn its parameter into a distance.
        /// </summary>
        public float m_CurveLength;
        /// <summary>
        /// A non-null value makes this runner a follower and switches UpdateTargetPosition to the
        /// distance-based branch.
        /// </summary>
        public RunnerData m_TargetCharacter;
        /// <summary>
        /// Desired signed offset along the curve from the target's point; a negative value lands
        /// before the target's point. m_DistanceFromTarget eases toward it in Update.
        /// </summary>
        public float m_TargetDistanceFromTarget;
	    public ERunnerType m_RunnerType;
        public Transform m_Transform;

        /// <summary>
        /// Set by Reset; while false, UpdateTargetPosition and Update leave the runner where it is.
        /// </summary>
        public bool m_AllowUpdate;

        // Read-Only
        public LinkedListNode<RunnerJigsawPiece> currentGroundNode { get { return m_CurrentGroundNode; } }
        private LinkedListNode<RunnerJigsawPiece> m_CurrentGroundNode;

        /// <summary>
        /// Normalized parameter on the current curve; it may sit at or above 1 for a frame when no
        /// next piece exists yet.
        /// </summary>
        public float lastEvaluatedt { get { return m_LastEvaluatedT; } }
        /// <summary>
        /// Previous and current centre-line targets; their difference is the forward direction
        /// Update uses to offset sideways into a lane.
        /// </summary>
        private Vector3 m_LastTargetPosition;
        private Vector3 m_TargetPosition;
	    private float m_LastEvaluatedT;
	    /// <summary>
	    /// Last centre-line point CalculateTargetPosition returned, used to drop targets that have
	    /// not moved.
	    /// </summary>
	    private Vector3 m_LastMidLanePosition;
	    /// <summary>
	    /// Smoothed lane offset in lane widths, from -1 (left) through 0 (centre) to 1 (right).
	    /// </summary>
	    private float m_LaneSwitchPosition;
	    /// <summary>
	    /// Ground height from the latest raycast hit; kept unchanged when the raycast misses.
	    /// </summary>
	    private float m_yOffset;
	    /// <summary>
	    /// Current eased distance from the target, which followers add to the target's distance
	    /// along the curve.
	    /// </summary>
	    private float m_DistanceFromTarget;
        public bool isCharacter { get { return m_Character != null; } }
        public bool isFollower { get { return m_TargetCharacter != null; } }

        public  Vector3 targetPosition { get { return m_TargetPosition; } }

        /// <summary>
        /// Restricts the ground raycast to colliders on the "Footstep" layer.
        /// </summary>
        private readonly int k_LayerMask = LayerMask.GetMask("Footstep");

        /// <summary>
        /// Only Player and Chaser look up a RunnerCharacter, so the Camera runner has isCharacter
        /// false and skips character calls in Update.
        /// </summary>
        public RunnerData(Transform p_Transform, ERunnerType p_Type, RunnerData p_FollowTarget = null)
        {
            m_Transform = p_Transform;
            m_RunnerType = p_Type;
            if(p_Type == ERunnerType.Chaser || p_Type == ERunnerType.Player)
            {
                m_Character =  p_Transform.GetComponent(typeof(RunnerCharacter)) as RunnerCharacter;
            }

            m_TargetCharacter = p_FollowTarget;
        }

		/// <summary>
		/// Returns false and keeps the current node when given null. Otherwise it calls OnExit on
		/// the old piece before OnEnter on the new one and caches the new curve length.
		/// </summary>
		private bool SetCurrentGroundNode(LinkedListNode<RunnerJigsawPiece> newPiece)
        {
            if(newPiece == null)
            {
                return false;
            }

            if(m_CurrentGroundNode != null)
            {
                m_CurrentGroundNode.Value.OnExit(this);
            }

            m_CurrentGroundNode = newPiece;
            m_CurrentGroundNode.Value.OnEnter(this);
            m_CurveLength = m_CurrentGroundNode.Value.curve.CurveLength();
            return true;
        }
        
        /// <summary>
        /// Requires a current node. On success it carries the overshoot into the next curve: t of
        /// 1.03 becomes 0.03. The clamp keeps the result in 0..1, and without a next node t is left
        /// as it was.
        /// </summary>
        private bool IncrementGroundNode()
        {
	        var bIncremented = SetCurrentGroundNode(m_CurrentGroundNode.Next);
	        if (bIncremented)
	        {
                m_LastEvaluatedT = Mathf.Clamp01(m_LastEvaluatedT - 1.0f);
            }
	        return bIncremented;
        }

        /// <summary>
        /// Skipping an identical position keeps the last/current pair distinct, so Update's forward
        /// direction does not collapse to zero.
        /// </summary>
        private void SetNewTarget(Vector3 newTargetPosition)
        {
            if (newTargetPosition == m_TargetPosition) return;
            m_LastTargetPosition = m_TargetPosition;
            m_TargetPosition = newTargetPosition;
        }

        /// <summary>
        /// The first piece must not be null because its curve is read directly. A follower's target
        /// must already be reset, which is why CreateRunnerCharacters and OnReset reset the player
        /// before chaser and camera.
        /// </summary>
        public void Reset(LinkedListNode<RunnerJigsawPiece> p_FirstPiece, float p_yOffset, float p_InitialT = 0f)
        {
            // Stops the character's run speed until SetPlayingState gives it a speed again.
            if (m_Character != null)
            {
                m_Character.SetSpeed(0.0f);
            }
            SetCurrentGroundNode(p_FirstPiece);
            m_AllowUpdate = true;
            var runnerCurve = p_FirstPiece.Value.curve;
            m_yOffset = p_yOffset;
            // A leader starts at p_InitialT, with all three remembered positions equal so it
            // starts without accumulated motion. It faces a point 0.2 further along the curve.
            if (!isFollower)
            {
                m_LastEvaluatedT = p_InitialT;
                var initialPos = runnerCurve.Evaluate(m_LastEvaluatedT);
                initialPos.y = p_yOffset;
                m_TargetPosition = initialPos;
                m_LastTargetPosition = initialPos;
                m_LastMidLanePosition = initialPos;
                m_Transform.position = m_TargetPosition;   
                var lookAheadPosition = runnerCurve.Evaluate(m_LastEvaluatedT + 0.2f);
                m_Transform.rotation = Quaternion.LookRotation(lookAheadPosition - m_Transform.position);
            }
            else
            {
                // Followers take the target distance immediately instead of easing toward it, so
                // they start exactly in place.
                m_DistanceFromTarget = m_TargetDistanceFromTarget;
                // The lane and width passed here do not change the centre-line point; Update adds
                // the lane offset later.
                UpdateTargetPosition(1, 1.5f);
                m_Transform.position = m_TargetPosition;                  
                // Faces the followed runner, which is correct for the camera following the player.
                m_Transform.rotation = Quaternion.LookRotation(m_TargetCharacter.m_Transform.position - m_Transform.position);
            }

        }

        /// <summary>
        /// Returns true only when this call moved the runner onto the next node; callers use that
        /// to run their ground-changed handlers. The raycast starts half a unit above the runner
        /// and reaches 5 units down.
        /// </summary>
        public bool UpdateTargetPosition(int lane, float laneWidth, float speedMultiplier = 1.0f)
        {
			var incrementedGroundNode = false;
            if (m_AllowUpdate)
            {
                RaycastHit hit;
                if (Physics.Raycast(m_Transform.position + Vector3.up * 0.5f, -Vector3.up, out hit, 5.0f, k_LayerMask))
                {
                    m_yOffset = hit.point.y;                    
                }

                // Follower path: converts the target's parameter into a distance along its curve,
                // adds the eased offset, and maps the sum back onto whichever curve it falls on.
                if (isFollower)
                {
                    var t = 0f; 
                    var followTarget_CurveLength = m_TargetCharacter.m_CurveLength;
                    var targetDistanceAlongCurve = followTarget_CurveLength * m_TargetCharacter.lastEvaluatedt; //(Character.CurveLength * CurveT) because getting the absolute value along the curve

                    // Example: target curve 20 long at t 0.5 gives 10; an offset of -4 gives 6, so
                    // t becomes 6/20 = 0.3 on the same curve.
                    var distanceAlongCurve = targetDistanceAlongCurve + m_DistanceFromTarget;

                    // Past the end of the target's curve: with the target at 10 of 20 and an
                    // offset of 15, 10 units remain, 5 spill over, and a next curve 25 long gives
                    // t = 0.2.
                    var bDistanceBeyondCurveEnd = distanceAlongCurve > followTarget_CurveLength;
                    if (bDistanceBeyondCurveEnd)
                    {
                        var distanceToCurveEnd = followTarget_CurveLength - targetDistanceAlongCurve;
                        var distLeft = m_DistanceFromTarget - distanceToCurveEnd;
                        // The spill-over point cannot be placed without a next piece, so the call
                        // ends with no new target and no node change.
                        if (m_TargetCharacter.currentGroundNode.Next == null) return false;
                        var nextCurve = m_TargetCharacter.currentGroundNode.Next.Value.curve;
                        var nextCurveInvLength = 1.0f/nextCurve.CurveLength();
                        t = nextCurveInvLength*distLeft;
                        // A follower still on the target's node moves forward so that t is
                        // evaluated on the next curve.
                        if (m_CurrentGroundNode == m_TargetCharacter.currentGroundNode)
                        {
                            IncrementGroundNode();
							incrementedGroundNode = true;
                        }
                    }
                    else
                    {
                        var bBeforeCurveStart = distanceAlongCurve < 0.0f;
                        if (bBeforeCurveStart)
                        {
                            // The point lies on the piece before the target's, so the target's
                            // node must have a predecessor here. Example: distance -2 on a
                            // previous curve 16 long gives t = (16 - 2) / 16 = 0.875.
                            var lastCurve = m_TargetCharacter.currentGroundNode.Previous.Value.curve;
                            var lastCurvelength = lastCurve.CurveLength();
                            t = ( lastCurvelength + distanceAlongCurve ) / lastCurvelength;
                        }
                        else
                        {
                            // The point is on the target's curve; a follower still one node behind
                            // moves up to the target's node so that t matches its curve.
                            t = distanceAlongCurve / followTarget_CurveLength;
                            if (m_CurrentGroundNode == m_TargetCharacter.currentGroundNode.Previous)
                            {
                                IncrementGroundNode();
								incrementedGroundNode = true;
                            }
                        }
                    }

                    // Null means the point did not move, and the old target stays.
                    var newTargetPosition = CalculateTargetPosition(t, 1, laneWidth);
                    if (newTargetPosition != null)
                    {
                        SetNewTarget((Vector3)newTargetPosition);
                    }
                }
                else
                {
                    // Normalize using curve length.
                    var rate = (kCharacterSpeed * speedMultiplier) / m_CurveLength;
                    // The rate turns speed into parameter change by dividing by curve length:
                    // speed 8 with multiplier 1.5 on a curve 24 long gives 0.5 per second, about
                    // 0.0083 per frame at 60 fps.
                    m_LastEvaluatedT += Time.deltaTime * rate;

                    // At the end of the curve it moves to the next piece. With none available, t
                    // stays at or above 1 and CalculateTargetPosition keeps evaluating the current
                    // curve.
                    if (m_LastEvaluatedT >= 1.0f)
                    {
 						incrementedGroundNode = IncrementGroundNode();
                    }
                    var newTargetPosition = CalculateTargetPosition(m_LastEvaluatedT, lane, laneWidth);
                    if (newTargetPosition != null)
                    {                       
                        SetNewTarget((Vector3)newTargetPosition);                       
                    }
                }
            }
            return incrementedGroundNode;
        }

        /// <summary>
        /// Overload that compares against and updates this runner's own last mid-lane position.
        /// </summary>
        public Vector3? CalculateTargetPosition(float t, int lane, float laneWidth)
        {
            return CalculateTargetPosition(t, lane, laneWidth, ref m_LastMidLanePosition);
        }
        /// <summary>
        /// Returns the centre-line point for t with the ground height applied, or null when it is
        /// within Mathf.Epsilon squared distance of the last point. The ref position is updated
        /// only when a point is returned.
        /// </summary>
        public Vector3? CalculateTargetPosition(float t, int lane, float laneWidth, ref Vector3 lastMidLanePosition)
        {
            var targetMidPoint = Vector3.zero;
            // A t at or beyond 1 is read from the next curve at t - 1, so a leader can step past a
            // piece end before its node increments.
            if (t >= 1.0f && m_CurrentGroundNode.Next != null)
            {
                targetMidPoint = m_CurrentGroundNode.Next.Value.curve.Evaluate(t - 1.0f);
            }
            else
            {
                targetMidPoint = m_CurrentGroundNode.Value.curve.Evaluate(t);
            }
            targetMidPoint.y = m_yOffset;
            if ( ( targetMidPoint - lastMidLanePosition ).sqrMagnitude < Mathf.Epsilon)
            {
                return null;
            }
            lastMidLanePosition = targetMidPoint;
                 
            return targetMidPoint;
        }

        /// <summary>
        /// Applies the smoothed lane offset sideways to the target point and turns the transform
        /// toward its displacement since the previous frame.
        /// </summary>
        public void Update(int runnerLane, float laneWidth)
        {
            if (m_AllowUpdate)
            {
 		        // Forward direction of the last target step; the right vector of this direction
 		        // sets the lane side.
 		        var curveForward = m_TargetPosition - m_LastTargetPosition;
                var newLane = 0.0f;
                // Lanes 0, 1 and 2 map to -1, 0 and 1; any other value falls back to centre.
                switch (runnerLane)
                {
                    case 0:
                        newLane = -1.0f;
                        break;
                    case 1:
                        newLane = 0.0f;
                        break;
                    case 2:
                        newLane = 1.0f;
                        break;
                }
                // Moves a share of the remaining gap each frame: at 60 fps the factor is about
                // 0.1, so going from 0 to 1 covers 10% of the gap per frame.
                m_LaneSwitchPosition = Mathf.Lerp(m_LaneSwitchPosition, newLane, Time.deltaTime * 6.0f);
                // Once the smoothed lane is within 0.1 of the target lane, a character in a
                // lane-switch state goes back to running.
                if (isCharacter && m_Character.switchingLanes && Mathf.Abs(newLane - m_LaneSwitchPosition) < 0.1f)
                {
                    m_Character.ResumeRunning();
                }
                // Example: lane 2 fully settled with width 1.5 places the runner 1.5 units to the
                // right of the centre line.
                var offsetToLane = (Quaternion.LookRotation(curveForward) * Vector3.right * (m_LaneSwitchPosition * laneWidth));

                var lastTransformPosition = m_Transform.position;

                m_Transform.position = m_TargetPosition + offsetToLane;
                // Facing follows actual movement, so lane changes tilt the heading slightly.
                m_Transform.rotation = Quaternion.LookRotation(m_Transform.position - lastTransformPosition);
                // Eases the follow distance toward its target at a factor of deltaTime, so mistake
                // or ending adjustments take effect gradually.
                m_DistanceFromTarget = Mathf.Lerp(m_DistanceFromTarget, m_TargetDistanceFromTarget, Time.deltaTime);
            }
	        
        }
    }

	/// <summary>
	/// Moves from PreGameWait to Playing in SetPlayingState, to Ending in BeginGameEnd and to AtEnd
	/// in CharacterOnEndPiece.
	/// </summary>
	enum EGameState
	{
		PreGameWait,
		Playing,
		Ending,
		AtEnd,
	}

	/// <summary>
	/// Volumes captured when a transition starts: the fade-in peak for the new ambience and the
	/// starting level for the old one.
	/// </summary>
	private float m_AmbienceFadeInVolume = 1.0f;
	private float m_AmbienceFadeOutVolume = 1.0f;

    /// <summary>
    /// Equal types in these two mean no environment change is pending, and the ground-changed
    /// handlers skip their transition work.
    /// </summary>
    private RunnerJigsawSettings.EnvironmentInfo m_PreviousEnvironment;
    private RunnerJigsawSettings.EnvironmentInfo m_CurrentEnvironment;
    private Coroutine m_EnvironmentChangeCoroutine;

    /// <summary>
    /// Track pieces from oldest to newest; runners hold nodes of this list as their current ground.
    /// </summary>
    private LinkedList<RunnerJigsawPiece> m_ActivePieces;
	/// <summary>
	/// Nodes already passed by the player, waiting to leave m_ActivePieces once they are off camera
	/// and no runner stands on them.
	/// </summary>
	private Queue<LinkedListNode<RunnerJigsawPiece>> m_DiscardablePieces;
	private RunnerJigsawPiece m_PendingPiece;
	/// <summary>
	/// Set by BeginGameEnd; while null the camera and player treat every piece as normal track.
	/// </summary>
	private RunnerJigsawEndPiece m_EndPiece;

	/// <summary>
	/// Ground obstacles the chaser can smash; cleared on each mistake.
	/// </summary>
	private BetterList<RunnerJigsawCollectable> m_Obstacles;

	/// <summary>
	/// One entry per ERunnerType, indexed by its value.
	/// </summary>
	private RunnerData[] m_Runners;

	/// <summary>
	/// Collectable spawning cursor in curve parameter units. The overshoot past 1 carries into the
	/// next piece so spacing continues across joins.
	/// </summary>
	private float m_LastEvaluatedCollectableT;

	private CameraBoom m_CameraBoom;
	private Camera m_Camera;
	private Shake m_CameraShake;
	private Vector3 m_LastCameraMidLaneTarget;
	
	private RunnerCharacter m_ChaserCharacter;
	
	/// <summary>
	/// Starts in PreGameWait so the first SetPlayingState call goes through.
	/// </summary>
	private EGameState m_GameState = EGameState.PreGameWait;

	private PipBarPanel m_PipBarPanel;

	/// <summary>
	/// Count serves as "no ambience"; the fades in ActiveUpdate run only when these hold a real
	/// environment.
	/// </summary>
	private EEnvironment m_PreviousEnvironmentAmbience = EEnvironment.Count;
	private EEnvironment m_CurrentEnvironmentAmbience = EEnvironment.Count;

	/// <summary>
	/// Remaining and total fade times; each fade runs only while its remaining time is above zero.
	/// </summary>
	private float m_AmbienceFadeInTime = 0;
	private float m_AmbienceFadeOutTime = 0;

	private float m_AmbienceFadeInDuration;
	private float m_AmbienceFadeOutDuration;

	/// <summary>
	/// One source per environment, indexed by enum value and reused when that environment's
	/// ambience plays again.
	/// </summary>
	private AudioSource[] m_EnvironmentAudioSources;

	/// <summary>
	/// Countdown timers for voice lines, where zero means idle.
	/// </summary>
	private float m_IntialEnvironmentVOWait = 0.0f;
	private float m_StartFriendlyVOWait = 0.0f;
	private float m_RunVOReminderWait = 0.0f;
    private float m_MyFriendVOWait = 0.0f;

	#endregion

	#region MonoBehaviour Functions
    #region Game
    /// <summary>
    /// True from the moment the ending begins; piece spawning, discarding and base timers are
    /// suppressed from then on.
    /// </summary>
    public bool gameEnding
	{
		get { return m_GameState == EGameState.Ending || m_GameState == EGameState.AtEnd; }
	}

	public override void Awake()
	{
		base.Awake();
        // Clears any coroutine handle so SetPlayingState only stops a coroutine this instance
        // started.
        m_EnvironmentChangeCoroutine = null;
		// Prealloc our pools
		m_ActivePieces = new LinkedList<RunnerJigsawPiece>();
		m_DiscardablePieces = new Queue<LinkedListNode<RunnerJigsawPiece>>();
		m_Obstacles = new BetterList<RunnerJigsawCollectable>();

		// Camera.main must carry CameraBoom and Shake, and the pip lock object's parent supplies
		// the PipBarPanel.
		m_Camera = Camera.main;
		m_CameraBoom = m_Camera.GetComponent(typeof(CameraBoom)) as CameraBoom;
		m_CameraShake = m_Camera.GetComponent(typeof(Shake)) as Shake;
		m_PipBarPanel = m_PipLockGameObject.transform.parent.GetComponent(typeof(PipBarPanel)) as PipBarPanel;
        // The component stays disabled until SetPlayingState enables it.
        enabled = false;
		m_Runners = new RunnerData[(int)ERunnerType.Count];
		m_EnvironmentAudioSources = new AudioSource[(int)EEnvironment.Count];
		// Subscribes the ending and mistake reactions; BeginGameEnd guards itself against repeated
		// calls.
		OnMaxMistakesReached += BeginGameEnd;
        OnMistake += OnMistakeCommited;

	}

	/// <summary>
	/// Runs one gameplay frame. The order matters: pieces are added and removed first, collisions
	/// are checked against last frame's positions, and the camera moves after the player and chaser
	/// it follows.
	/// </summary>
	protected override void ActiveUpdate()
	{
        TryAddNewPiece();

        TryRemoveOldPieces();

		// Collisions use positions from the previous frame, before the runners move.
		UpdateCollectables();

		UpdatePlayerCharacter();

		UpdateChaserCharacter();

		UpdateCamera();

		// The end piece reports when the sequence on it is done; m_bGameRunning keeps GameOver
		// from being requested twice.
		if (m_EndPiece != null && m_EndPiece.finished && m_bGameRunning)
		{
			GameOver();	
		}


		// Fade-in volume rises with elapsed share: with a duration of 2 and 1.5 remaining, the
		// volume is 0.25 of the captured level.
		if(m_AmbienceFadeInTime > 0.0f && m_CurrentEnvironmentAmbience != EEnvironment.Count && m_EnvironmentAudioSources[(int)m_CurrentEnvironmentAmbience] != null)
		{
			m_AmbienceFadeInTime -= Time.deltaTime;
			m_EnvironmentAudioSources[(int)m_CurrentEnvironmentAmbience].volume = m_AmbienceFadeInVolume * (1.0f - Mathf.Clamp01(m_AmbienceFadeInTime / m_AmbienceFadeInDuration));
			if(m_AmbienceFadeInTime <= 0.0f)
			{
				m_AmbienceFadeInTime= 0.0f;
			}
		}

		// Fade-out is the mirror image, at 0.75 of the start level at the same point, and the
		// source stops when the time runs out.
		if(m_AmbienceFadeOutTime > 0.0f && m_PreviousEnvironmentAmbience != EEnvironment.Count && m_EnvironmentAudioSources[(int)m_PreviousEnvironmentAmbience] != null)
		{
			m_AmbienceFadeOutTime -= Time.deltaTime;
			m_EnvironmentAudioSources[(int)m_PreviousEnvironmentAmbience].volume = m_AmbienceFadeOutVolume * Mathf.Clamp01(m_AmbienceFadeOutTime / m_AmbienceFadeOutDuration);
			if(m_AmbienceFadeOutTime <= 0.0f)
			{
				m_AmbienceFadeOutTime= 0.0f;
				m_EnvironmentAudioSources[(int)m_PreviousEnvironmentAmbience].Stop();
			}
		}

		// Plays the current environment's transition line once, m_InitialEnvironmentVODelay
		// seconds after play starts.
		if(m_IntialEnvironmentVOWait > 0.0f)
		{
			m_IntialEnvironmentVOWait -= Time.deltaTime;
			if(m_IntialEnvironmentVOWait <= 0.0f)
			{
				m_IntialEnvironmentVOWait = 0.0f;
				if(m_CurrentEnvironment.m_TransitionVO != null)
				{
					m_CurrentEnvironment.m_TransitionVO.Play();
				}

			}
		}

		// After the start line plays, the repeating reminder cycle begins with a random interval
		// between the configured minimum and maximum.
		if(m_StartFriendlyVOWait > 0.0f)
		{
			m_StartFriendlyVOWait -= Time.deltaTime;
			if(m_StartFriendlyVOWait <= 0.0f)
			{
				m_StartFriendlyVOWait = 0.0f;

				if(m_Settings.m_StartFriendlyVO != null)
				{
					m_Settings.m_StartFriendlyVO.Play();
				}
				m_RunVOReminderWait = UnityEngine.Random.Range(m_Settings.m_RunVOReminderMinTime, m_Settings.m_RunVOReminderMaxTime);
			}
		}
	    // This countdown only advances while the line is assigned, so a missing clip leaves the
	    // timer untouched.
	    if (m_Settings.m_MyFriendVO != null && m_MyFriendVOWait > 0.0f)
	    {
	        m_MyFriendVOWait -= Time.deltaTime;
	        if (m_MyFriendVOWait <= 0.0f)
	        {
	            m_MyFriendVOWait = 0.0f;
	            m_Settings.m_MyFriendVO.Play();

	        }
	    }

		// Each reminder replays the start line and schedules the next one.
		if(m_RunVOReminderWait > 0.0f)
		{
		m_RunVOReminderWait -= Time.deltaTime;
			if(m_RunVOReminderWait <= 0.0f)
			{
				if(m_Settings.m_StartVO != null)
				{
					m_Settings.m_StartVO.Play();
				}
				m_RunVOReminderWait = UnityEngine.Random.Range(m_Settings.m_RunVOReminderMinTime, m_Settings.m_RunVOReminderMaxTime);

			    // The roll is on a 0–100 scale, so a play chance of 25 schedules the follow-up
			    // line after about a quarter of reminders.
			    float randomNumber = UnityEngine.Random.Range(0f, 100f);
			    if (randomNumber <= m_Settings.m_MyFriendPlayChance)
			    {
			        m_MyFriendVOWait = m_Settings.m_MyFriendPlayDelay;
			    }
	    
			}
		}

	}

    /// <summary>
    /// Base timers freeze once the ending begins. The pip lock label shows invincibility time
    /// rounded to whole seconds, for example 7.6 shows "8".
    /// </summary>
    protected override void UpdateTimers()
    {
        if(!gameEnding)
        {
            base.UpdateTimers();           
        }

	    if (m_PipLockTimeRemaining != null && isInvincible)
	    {
		    m_PipLockTimeRemaining.text = (invincibilityDuration).ToString(invincibilityDuration < 10f ? "0" : "00");
	    }


    }

	/// <summary>
	/// Advances the player. The speed multiplier comes from the fraction of timeTillMaxSpeed played
	/// so far: 30 seconds of 60 samples the curve at 0.5.
	/// </summary>
	private void UpdatePlayerCharacter()
	{
		var playerData = m_Runners[(int) ERunnerType.Player];

		var t = GameInfo.TimePlayed/m_Settings.timeTillMaxSpeed;	
		bool changedNode = playerData.UpdateTargetPosition(runnerLane, m_Settings.laneWidth, m_Settings.speedMultiplierCurve.Evaluate(t));
        // Runs only on the frame the player crosses onto a new piece.
        if(changedNode)
        {
            OnPlayerGroundChanged();
            if(!gameEnding )
            {
	            // Queues the piece just left for removal once. The piece two behind has its
	            // objects cleared at that moment, before its own removal.
	            if (!m_DiscardablePieces.Contains(playerData.currentGroundNode.Previous))
	            {
		            if(playerData.currentGroundNode.Previous != null && playerData.currentGroundNode.Previous.Previous != null)
		            {
			            playerData.currentGroundNode.Previous.Previous.Value.ClearObjects();
		            }
		            m_DiscardablePieces.Enqueue(playerData.currentGroundNode.Previous);
	            }

	            // Spawns the next piece immediately when the player is on the last one, so a next
	            // curve exists for the t overshoot.
	            if (playerData.currentGroundNode.Next == null)
	            {
		            TryAddNewPiece();
	            }
            }
        }
		// Piece update runs after the target step, so the piece sees the player's current node.
		playerData.currentGroundNode.Value.OnUpdate(playerData);
		playerData.Update(runnerLane, m_Settings.laneWidth);
	}

	/// <summary>
	/// The chaser runs in the centre lane (index 1) and follows the player; its piece update runs
	/// before it moves, unlike the player's.
	/// </summary>
	private void UpdateChaserCharacter()
	{
        var chaserData = m_Runners[(int) ERunnerType.Chaser];
        chaserData.currentGroundNode.Value.OnUpdate(chaserData);
		if (chaserData.UpdateTargetPosition(1, m_Settings.laneWidth))
		{
            OnChaserGroundChanged();
		}
        chaserData.Update(1, m_Settings.laneWidth);

	}

	/// <summary>
	/// Camera target follows the player at the camera boom's distance. bSnap skips the MoveTowards
	/// smoothing so setup places the camera directly.
	/// </summary>
	private void UpdateCamera(bool bSnap = false)
	{
		var cameraData = m_Runners[(int) ERunnerType.Camera];
		Vector3 cameraPosition = Vector3.zero;
		// Before the end piece, the camera tracks the camera runner's target raised by the boom
		// height.
		if (cameraData.currentGroundNode.Value != m_EndPiece)
		{
		    if (cameraData.UpdateTargetPosition(1, m_Settings.laneWidth))
			{
				OnCameraGroundChanged();
			}
			cameraData.currentGroundNode.Value.OnUpdate(cameraData);

			cameraPosition = cameraData.targetPosition;
			cameraPosition.y += m_CameraBoom.height;
			

			if(!bSnap)
			{
				// The step limit is kCharacterSpeed world units per call; at ordinary frame rates
				// this only limits large jumps.
				cameraPosition = Vector3.MoveTowards(m_CameraBoom.targetPosition, cameraPosition, kCharacterSpeed);
			}
			m_CameraBoom.SetTarget(cameraPosition);
        } 
		else 
		{
			// On the end piece, the end piece supplies the camera position and the runner no
			// longer advances.
			cameraData.currentGroundNode.Value.OnUpdate(cameraData);

			cameraPosition = m_EndPiece.GetCameraPosition();
			if(!bSnap)
			{
				cameraPosition = Vector3.MoveTowards(m_CameraBoom.transform.position, cameraPosition, kCharacterSpeed);
			}
			m_CameraBoom.SetTarget(cameraPosition);
		}
	}

    /// <summary>
    /// When the player crosses from a piece outside the current environment into one inside it, the
    /// footstep surface switches. Reaching the end piece silences footsteps and starts the end
    /// sequence.
    /// </summary>
    private void OnPlayerGroundChanged()
    {
        var playerData = m_Runners[(int) ERunnerType.Player];
		if(playerData.currentGroundNode.Value != m_EndPiece)
		{
			// Previous always exists here because nodes only change by stepping to Next.
			var bSameEnvironment = m_PreviousEnvironment.type == m_CurrentEnvironment.type;
			if (!bSameEnvironment)
			{
				if (m_CurrentEnvironment.ContainsLaneSegment(playerData.currentGroundNode.Value) && 
				    !m_CurrentEnvironment.ContainsLaneSegment(playerData.currentGroundNode.Previous.Value))
				{
					CharacterFootstepController footstepComponent = playerData.m_Character.GetComponentInChildren<CharacterFootstepController>();
					if(footstepComponent != null)
					{
						footstepComponent.SetSurfaceType(m_CurrentEnvironment.type);
					}
				}
			}
		}
		else
		{
			CharacterFootstepController footstepComponent = playerData.m_Character.GetComponentInChildren<CharacterFootstepController>();
			if(footstepComponent != null)
			{
				footstepComponent.SetSurfaceType(EEnvironment.None);
			}
			CharacterOnEndPiece();
		}

    }

    /// <summary>
    /// Same footstep switching as the player's, without the end sequence.
    /// </summary>
    private void OnChaserGroundChanged()
    {
        var chaserData = m_Runners[(int) ERunnerType.Chaser];
		if(chaserData.currentGroundNode.Value != m_EndPiece)
		{
			var bSameEnvironment = m_PreviousEnvironment.type == m_CurrentEnvironment.type;
			if (!bSameEnvironment)
			{
			    if (m_CurrentEnvironment.ContainsLaneSegment(chaserData.currentGroundNode.Value) && 
				    !m_CurrentEnvironment.ContainsLaneSegment(chaserData.currentGroundNode.Previous.Value))
				{

					CharacterFootstepController footstepComponent = chaserData.m_Character.GetComponentInChildren<CharacterFootstepController>();
					if(footstepComponent != null)
					{
						footstepComponent.SetSurfaceType(m_CurrentEnvironment.type);
					}
				}
			}
		}
		else
		{
			CharacterFootstepController footstepComponent = chaserData.m_Character.GetComponentInChildren<CharacterFootstepController>();
			if(footstepComponent != null)
			{
				footstepComponent.SetSurfaceType(EEnvironment.None);
			}
		}
    }

	/// <summary>
	/// Runs the environment transition when the camera crosses into the new environment's first
	/// piece: transition voice, fog blend and ambience crossfade.
	/// </summary>
	private void OnCameraGroundChanged()
	{
		var cameraData = m_Runners[(int) ERunnerType.Camera];

		var bSameEnvironment = m_PreviousEnvironment.type == m_CurrentEnvironment.type;
		if (!bSameEnvironment)
		{
		    if (m_CurrentEnvironment.ContainsLaneSegment(cameraData.currentGroundNode.Value) && 
			    !m_CurrentEnvironment.ContainsLaneSegment(cameraData.currentGroundNode.Previous.Value))
			{
				if(m_CurrentEnvironment.m_TransitionVO != null)
				{
					m_CurrentEnvironment.m_TransitionVO.Play();
				}
				// Restarts the reminder countdown so the next reminder does not follow the
				// transition line straight away.
				m_RunVOReminderWait = UnityEngine.Random.Range(m_Settings.m_RunVOReminderMinTime, m_Settings.m_RunVOReminderMaxTime);


				BlendFogSettings(m_PreviousEnvironment.type, m_CurrentEnvironment.type);
				// The old ambience fades out from its configured volume over its fade-out time;
				// the source stops in ActiveUpdate when the fade ends.
				var prevEnvAmbient = m_PreviousEnvironment.audioAmbience;
				if(prevEnvAmbient != null)
				{
					m_AmbienceFadeOutTime =  prevEnvAmbient.m_FadeFadeOutTime;
					m_AmbienceFadeOutVolume = prevEnvAmbient.m_Ambience.Volume;
					m_AmbienceFadeOutDuration = m_AmbienceFadeOutTime;
				}

				// The new ambience reuses this environment's source when one exists, or stores the
				// source that Play returns.
				var nextEnvAmbient = m_CurrentEnvironment.audioAmbience;
				if(nextEnvAmbient != null && nextEnvAmbient.m_Ambience != null)
				{
					m_AmbienceFadeInTime = nextEnvAmbient.m_FadeInTime;
					m_AmbienceFadeInVolume = nextEnvAmbient.m_Ambience.Volume;
					m_AmbienceFadeInDuration = m_AmbienceFadeInTime;

				    int ambienceType = (int) m_CurrentEnvironment.type;
				    if (m_EnvironmentAudioSources[ambienceType] != null)
				    {
				        nextEnvAmbient.m_Ambience.Play(m_EnvironmentAudioSources[ambienceType]);
				    }
				    else
				    {
				        m_EnvironmentAudioSources[ambienceType] = nextEnvAmbient.m_Ambience.Play();
				    }
				}

				// These let ActiveUpdate find the sources to fade.
				m_PreviousEnvironmentAmbience = m_PreviousEnvironment.type;
				m_CurrentEnvironmentAmbience = m_CurrentEnvironment.type;
			}
		}

		// On the end piece the boom aims one unit up.
		if(cameraData.currentGroundNode.Value == m_EndPiece)
		{
			m_CameraBoom.targetOffset = Vector3.up;
		}
		
	}

	/// <summary>
	/// Collects items in the player's lane on the player's current piece, then lets the chaser
	/// smash obstacles near it.
	/// </summary>
	private void UpdateCollectables()
	{
		var currentPiece = m_Runners[(int) ERunnerType.Player].currentGroundNode.Value;
		var runnerPosition = m_Runner.transform.position;
		for (var i = 0; i < currentPiece.m_PooledObjects.size; ++i)
		{
			var collectable = currentPiece.m_PooledObjects[i] as RunnerJigsawCollectable;
			if (collectable.collected)
			{
				continue;
			}
			if (collectable.laneIndex != runnerLane)
			{
				continue;
			}
			// Proximity test is squared distance minus squared radius: radius 0.5 at distance 1
			// gives 1 - 0.25 = 0.75, within the limit of 1.
			var radiusSqr = collectable.radius * collectable.radius;
			if ((collectable.transform.position - runnerPosition).sqrMagnitude - radiusSqr > 1.0f)
			{
				continue;
			}
			// A Special_1 item counts as a mistake unless invincibility is active; Collect then
			// runs for every item that passed the checks.
			if (collectable.type == ECollectableType.Special_1)
			{
				if (!isInvincible && collectable.gameObject.activeSelf)
				{
					collectable.Collect(this);
					CommitMistake();
				}
			}
			collectable.Collect(this);
		}

		// The chaser is taken to run in the configured starting lane, and its wider threshold is
		// 2.25 instead of 1.
		var chaserLane = m_Settings.startingLane;
		var chaserPosition = m_Runners[(int) ERunnerType.Chaser].m_Character.transform.position;
		for (int i = 0, count = m_Obstacles.size; i < count; ++i)
		{
			if (m_Obstacles[i].laneIndex != chaserLane)
			{
				continue;
			}
			if (!m_Obstacles[i].collected)
			{
				var radiusSqr = m_Obstacles[i].radius * m_Obstacles[i].radius;
				if ((m_Obstacles[i].transform.position - chaserPosition).sqrMagnitude - radiusSqr > 2.25f)
				{
					continue;
				}
				if (m_Settings.m_ChaserObstacleCrashAudio != null)
				{
					m_Settings.m_ChaserObstacleCrashAudio.Play();
				}
				// Smashed obstacles stay in m_Obstacles until a mistake clears the list.
				m_Obstacles[i].Kill();
			}
		}
	}
	#endregion
	#endregion

	#region PoolableComponent Functions

	#endregion
	#region Functions
    #region Lane
	#endregion
	#region Curve Calculation
	
	/// <summary>
	/// Lays rows of collectables and obstacles along a piece at collectableSpacing intervals, one
	/// pattern row per step and one slot per lane.
	/// </summary>
	private void CreateCollectablesForPiece(RunnerJigsawPiece pieceToAddTo)
	{
		var curve = pieceToAddTo.curve;

		// A piece that still holds pooled objects is skipped with a warning, so it keeps its old
		// items.
		if (pieceToAddTo.m_PooledObjects.size > 0)
		{
			Debug.LogWarning("This piece already has collectables assigned to it. Make sure it was cleaned up correctly");
			return;
		}

		// Step in parameter units: a curve 30 long with spacing 3 gives 0.1.
		float invLength = 1.0f/curve.CurveLength();
		float curveStep = invLength*m_Settings.collectableSpacing;


		var targetMidPoint = Vector3.zero;
		// Starts from the carried-over cursor so spacing continues from the previous piece.
		var lastMidPoint = curve.Evaluate(m_LastEvaluatedCollectableT);

		// Falls back to the piece's height and then to the last raycast hit when a later raycast
		// misses.
		float yOffset = pieceToAddTo.transform.position.y; 
		while (m_LastEvaluatedCollectableT <= 1.0f)
		{
			// The cursor advances before evaluating, and items are placed at the previous step's
			// point facing along the step.
			m_LastEvaluatedCollectableT += curveStep;
			targetMidPoint = curve.Evaluate(m_LastEvaluatedCollectableT);

			var collectableRotationOffset = Quaternion.LookRotation(targetMidPoint - lastMidPoint);
			var objectDirection = collectableRotationOffset*Vector3.right;

			var row = m_PatternData.IncrementDataRow();
            RaycastHit hit;
            Ray ray = new Ray(targetMidPoint + Vector3.up * 3.0f, -Vector3.up);
            // Casts from 3 units above the point down 5 units against all layers to find the
            // ground height.
            if (Physics.Raycast(ray, out hit, 5.0f))
            {
                yOffset = hit.point.y;
            }

		    lastMidPoint.y = yOffset;

            for (var i = 0; i < m_Settings.laneCount; ++i)
			{
				// This is the ID of the collectable to actually spawn.
				int collectable = m_PatternData[row, i];
				if (collectable == 0)
					continue;
				
                RunnerJigsawCollectable collectableObject = null;
				// Positive IDs spawn configured collectables. Negative IDs spawn a random ground
				// obstacle from the current environment, skipped when there is none or it is not a
				// RunnerJigsawCollectable.
				switch (collectable > 0)
                {
                    case true:
            			// The collectable prefab to spawn resides at this index - 1, since we
            			// have used '0' as a NoSpawn row.
						collectableObject = PoolComponent.Spawn<RunnerJigsawCollectable>(m_Settings.m_CollectableData[collectable - 1].m_Collectable);
                        break;
                    case false:
                        var prefab = m_CurrentEnvironment.GetRandomGroundObstacle();
                        if (prefab == null) continue;
                        collectableObject = PoolComponent.Spawn<PoolComponent>(prefab) as RunnerJigsawCollectable;
                        if (collectableObject == null) continue;
                        // Obstacles are registered once so the chaser and mistake handling can
                        // reach them.
                        if(!m_Obstacles.Contains(collectableObject))
                        {
                            m_Obstacles.Add(collectableObject);
                        }
                        break;
                }
			    
                if(collectableObject != null)
                {
                    if (collectableObject.transform.parent != m_World.m_WorldObject.transform)
                    {
                        collectableObject.transform.SetParent(m_World.m_WorldObject.transform);
                    }
                    collectableObject.laneIndex = i;
                    // Lane i sits (i - 1) lane widths to the right, so lanes 0, 1 and 2 fall at
                    // left, centre and right.
                    collectableObject.transform.position = lastMidPoint + objectDirection.normalized*((i - 1)*m_Settings.laneWidth);
			        pieceToAddTo.AddPoolObject(collectableObject);

                }
			}
			
			lastMidPoint = targetMidPoint;
		}

		// The overshoot carries on: ending at 1.05 starts the next piece at 0.05.
		m_LastEvaluatedCollectableT -= 1.0f;
	}

	/// <summary>
	/// Spawns player and chaser under this object, registers their RunnerData, then resets player,
	/// chaser and camera onto the first piece in that order.
	/// </summary>
	private void CreateRunnerCharacters()
	{
		var petMaterials = new BetterList<Material>();
		if (LucidStaticUtils.ObjectIsNull(m_PlayerPrefab) == false)
        {
			var prefab = m_PlayerPrefab.gameObject;
			// When the secondary pet has a Pet component, its model replaces the configured player
			// prefab.
			Pet petComponent = PetManager.SecondaryPet.GetComponent<Pet>();
			if(petComponent != null)
            {
				prefab = petComponent.m_ModelPrefab;
            }
			var prefabGO = Instantiate(prefab, Vector3.zero, Quaternion.identity, transform) as GameObject;
			m_Runner = prefabGO.AddComponent<RunnerCharacter>();
			m_Runner.ApplyWearables(PetManager.SecondaryPet);
			// Root motion is off so the animator does not move the transforms that RunnerData
			// sets.
			m_Runner.animator.applyRootMotion = false;
            m_Runners[(int) ERunnerType.Player] = new RunnerData(prefabGO.transform, ERunnerType.Player);

            var renderers = prefabGO.GetComponentsInChildren<SkinnedMeshRenderer>();
            for (var i = 0; i < renderers.Length; i++)
            {
                var materials = renderers[i].materials;
                for (var j = 0; j < materials.Length; j++)
                {
                    petMaterials.Add(materials[j]);
                }
            }
        }
		if (LucidStaticUtils.ObjectIsNull(m_ChaserPrefab) == false)
        {
			var prefabGO = Instantiate(m_ChaserPrefab.gameObject, Vector3.zero, Quaternion.identity, transform) as GameObject;
			m_ChaserCharacter = prefabGO.AddComponent<RunnerCharacter>();
			m_ChaserCharacter.ApplyWearables(PetManager.MainPet);
			m_ChaserCharacter.animator.applyRootMotion = false;

            // The chaser follows the player's RunnerData at the configured chaser distance.
            m_Runners[(int) ERunnerType.Chaser] = new RunnerData(prefabGO.transform, ERunnerType.Chaser, m_Runners[(int)ERunnerType.Player])
                {
                    m_TargetDistanceFromTarget = m_Settings.chaserDistanceFromTarget
                };
			// The camera boom's settings target the chaser's transform.
			m_Settings.cameraBoomSettings.m_Target = m_ChaserCharacter.transform;

        }
        var playerData = m_Runners[(int) ERunnerType.Player];
        var chaserData = m_Runners[(int) ERunnerType.Chaser];
        // Relies upon runners being created first.
        if (playerData != null)
        {
            // The player starts 0.4 along the first piece so followers with a negative offset
            // still land on that curve.
            playerData.Reset(m_ActivePieces.First, m_World.transform.position.y, 0.4f);
            playerData.m_Character.gameObject.SetActive(true);
        }

        if (chaserData != null)
        {
            chaserData.m_TargetDistanceFromTarget = m_Settings.chaserDistanceFromTarget;
            chaserData.Reset(m_ActivePieces.First, m_World.transform.position.y);
            chaserData.m_Character.gameObject.SetActive(true);
        }
		
        // A new camera runner is created on each call and follows the player at the boom's
        // configured distance.
        m_Runners[(int) ERunnerType.Camera] = new RunnerData(m_Camera.transform, ERunnerType.Camera, playerData);
        var cameraData = m_Runners[(int) ERunnerType.Camera];
        if(cameraData != null)
        {
            cameraData.m_TargetDistanceFromTarget = m_Settings.cameraBoomSettings.m_DistanceFromTarget;
            cameraData.Reset(m_ActivePieces.First, m_World.transform.position.y);
        }
	}
	#endregion
	#region Helpers
	/// <summary>
	/// Sets up the world and shifts this object by the world's local offset from the world object.
	/// </summary>
	private void InitializeWorld()
	{
		m_World.InitWorld();
    	transform.position = m_World.m_WorldObject.transform.position - m_World.transform.localPosition;
	}

	private void CreateInitialEnvironmentPieces()
	{
		// Returns any pieces from an earlier run to the pool before building new ones.
		CleanUpGame(); 
		// Previous and current are set equal so no transition fires on the first pieces.
		m_CurrentEnvironment = m_Settings.GetStartingEnvironment();
        m_PreviousEnvironment = m_CurrentEnvironment;
		for(int i = 0; i < m_Settings.m_FogSettings.Count; ++i)
		{
			if(m_Settings.m_FogSettings[i].m_Environment == m_CurrentEnvironment.type)
			{
				m_Settings.m_FogSettings[i].ActivateParticleSystem(true);
			}
		}
		m_AmbienceFadeInTime = 0.0f;
		m_AmbienceFadeOutTime = 0.0f;
		

		m_PreviousEnvironmentAmbience = m_PreviousEnvironment.type;
		m_CurrentEnvironmentAmbience = m_CurrentEnvironment.type;
		// Starts the environment's ambience at once, reusing a stored source when one exists.
		if(m_CurrentEnvironment.hasAudioAmbience)
		{
			int ambienceType = (int)m_CurrentEnvironment.type;
			if(m_EnvironmentAudioSources[ambienceType] != null)
			{
				m_CurrentEnvironment.audioAmbience.m_Ambience.Play(m_EnvironmentAudioSources[ambienceType]);
			}
			else
			{
				m_EnvironmentAudioSources[ambienceType] = m_CurrentEnvironment.audioAmbience.m_Ambience.Play();
			}
		}
		

		// The starting piece is anchored to the world object and the first random piece attaches
		// to its end connection.
		var playerPiece = PoolComponent.Spawn<RunnerJigsawPiece>(m_Settings.startingPiece);
	    playerPiece.gameObject.SetActive(true);
	    playerPiece.startConnection.SetParent(m_World.m_WorldObject.transform, true);
        playerPiece.Activate(m_World.m_WorldObject.transform);


		var nextPiece = PoolComponent.Spawn<RunnerJigsawPiece>(m_CurrentEnvironment.GetRandomPiece());
	    nextPiece.gameObject.SetActive(true);
	    nextPiece.startConnection.SetParent(m_World.m_WorldObject.transform, true);
        nextPiece.Activate(playerPiece.endConnection);

		// Only the second piece gets collectables, starting with a fresh cursor.
		m_LastEvaluatedCollectableT = 0.0f;
		CreateCollectablesForPiece(nextPiece);
		
		m_ActivePieces.AddLast(playerPiece);
		m_ActivePieces.AddLast(nextPiece);

		// Sets the first matching fog directly rather than blending.
		for(int i = 0; i < m_Settings.m_FogSettings.Count; ++i)
		{
			if(m_Settings.m_FogSettings[i].m_Environment == m_CurrentEnvironment.type)
			{
				FogController.Instance.Current = m_Settings.m_FogSettings[i].m_FogSettings;
				break;
			}
		}
	}
    
    /// <summary>
    /// Retires queued pieces oldest first. It stops at the first one a runner stands on or the
    /// camera can still see, so later pieces wait their turn.
    /// </summary>
    private void TryRemoveOldPieces()
    {
		if (m_DiscardablePieces.Count > 0)
		{
		    var newBounds = new Bounds();
            var cameraFrustum = GeometryUtility.CalculateFrustumPlanes(Camera.main);
		    while( m_DiscardablePieces.Count > 0)
		    {
		        var toRemove = m_DiscardablePieces.Peek();
                // The camera runner is checked too, so a piece under the camera's follow point
                // stays.
                for (int i = 0; i < m_Runners.Length; i++)
                {
                    if(m_Runners[i] != null && m_Runners[i].currentGroundNode == toRemove)
                    {
                        return;
                    }
                }

                toRemove.Value.GetPieceBounds(ref newBounds);
                if (GeometryUtility.TestPlanesAABB(cameraFrustum, newBounds))
                {
                    break;
                }
                // The peeked node is the one dequeued, so the list removal and the deactivation
                // refer to the same piece.
                m_ActivePieces.Remove(m_DiscardablePieces.Dequeue());
                DeactivateJigsawPiece(toRemove.Value);
		    }

		}
    }
    
    /// <summary>
    /// Adds at most one random piece per call, when any runner stands on the last piece; no pieces
    /// are added once the ending begins. All three runner slots must be filled.
    /// </summary>
    private void TryAddNewPiece()
    {
        if(!gameEnding)
        {
            var last = m_ActivePieces.Last;
            for (int i = 0; i < m_Runners.Length; i++)
            {
                if(m_Runners[i].currentGroundNode == last)
                {
                    m_PendingPiece = PoolComponent.Spawn<RunnerJigsawPiece>(m_CurrentEnvironment.GetRandomPiece());
                    m_PendingPiece.startConnection.SetParent(m_World.m_WorldObject.transform, true);
                    m_PendingPiece.Activate(last.Value.endConnection);

                    CreateCollectablesForPiece(m_PendingPiece);
                    m_ActivePieces.AddLast(m_PendingPiece);
				    // A transition environment contributes this one piece, then switches straight
				    // to its destination environment.
				    if(m_CurrentEnvironment.isTransition)
				    {
					    ChangeEnvironment();
				    }

                    break;
                }
            }
        }

    }
   #endregion
    #region Game
	/// <summary>
	/// Starts play only from PreGameWait, so repeated calls do nothing.
	/// </summary>
	private void SetPlayingState()
	{
        if(m_GameState != EGameState.PreGameWait)
        {
            return;
        }
		if(m_Settings.m_StartVO != null)
		{
            m_Settings.m_StartVO.Play();
        }
		m_IntialEnvironmentVOWait = m_Settings.m_InitialEnvironmentVODelay;
		m_StartFriendlyVOWait = m_Settings.m_StartFriendlyVODelay;
		m_GameState = EGameState.Playing;
		// Sets speeds for both characters, enables the component, and zeroes the mistake bar and
		// score.
		m_MoveSpeed = 1.0f;
        m_Runners[(int)ERunnerType.Player].m_Character.SetSpeed(m_MoveSpeed);
        m_Runners[(int)ERunnerType.Chaser].m_Character.SetSpeed(kChaserVelValue);
        enabled = true;
		if(m_MistakeSlider != null)
		{
			m_MistakeSlider.Set(0);
		}
        
		GameInfo.Score = 0;

        // Restarts the environment timer when the Timer flag is set in the bitmask.
        if(m_EnvironmentChangeCoroutine != null)
        {
            StopCoroutine(m_EnvironmentChangeCoroutine);
        }
        if ((m_Settings.environmentChangeConditionals & RunnerJigsawSettings.EEnvironmentChangeConditional.Timer) != 0)
        {
            m_EnvironmentChangeCoroutine = StartCoroutine(ChangeEnvironmentCoroutine());
        }
		m_bGameRunning = true;

	}
	
	#region Override Functions
	/// <summary>
	/// Builds a fresh run. The world and initial pieces come before the characters, which are reset
	/// onto the first piece, and the camera snaps before and after the boom settings are applied.
	/// </summary>
	public override bool PrepareGame ()
	{
		if(!base.PrepareGame())
		{
			return false;
		}

		m_Settings.PrePoolPoolableAssets();
        m_GameState = EGameState.PreGameWait;
		InitializeWorld();
		CreateInitialEnvironmentPieces();
		CreateRunnerCharacters();

        // make sure we've finished any last blending
        CameraTargetController camTargetControl =  Camera.main.GetComponent(typeof(CameraTargetController)) as CameraTargetController;
        // Any camera blend still in progress is finished before the boom takes over.
        if(camTargetControl != null && camTargetControl.bIsTransitioning)
        {
            camTargetControl.ForceFinishTransition();
        }
        CameraBoom.Settings cameraBoomSettings = m_Settings.cameraBoomSettings;
        cameraBoomSettings.m_bShouldUseTargetTransformPosition = false;

        UpdateCamera(true);
        m_CameraBoom.ApplySettings(cameraBoomSettings);
		
		// Get all our pieces on screen
        UpdateCamera(true);

		// Adds up to three more pieces while the newest one is still visible, so the view starts
		// filled.
		var cameraFrustum = GeometryUtility.CalculateFrustumPlanes(Camera.main);
        for (int i = 0; i < 3; i++)
        {
            if (!GeometryUtility.TestPlanesAABB(cameraFrustum, m_ActivePieces.Last.Value.GetPieceBounds()))
                break;
            var nextPiece = PoolComponent.Spawn<RunnerJigsawPiece>(m_CurrentEnvironment.GetRandomPiece());
	        nextPiece.gameObject.SetActive(true);
	        nextPiece.startConnection.SetParent(m_World.m_WorldObject.transform, true);
            nextPiece.Activate(m_ActivePieces.Last.Value.endConnection);

            CreateCollectablesForPiece(nextPiece);
            m_ActivePieces.AddLast(nextPiece);
        }
        var playerData = m_Runners[(int)ERunnerType.Player];
        var chaserData = m_Runners[(int)ERunnerType.Chaser];
        CharacterFootstepController footstepComponent = playerData.m_Character.GetComponentInChildren<CharacterFootstepController>();
		if(footstepComponent != null)
		{
			footstepComponent.SetSurfaceType(m_CurrentEnvironment.type);
		}
        CharacterFootstepController footstepChaserComponent = chaserData.m_Character.GetComponentInChildren<CharacterFootstepController>();
		if(footstepChaserComponent != null)
		{
			footstepChaserComponent.SetSurfaceType(m_CurrentEnvironment.type);
		}
		return true;
	}

	/// <summary>
	/// Enables swiping, enters play and hides the pip lock and how-to-play popup.
	/// </summary>
	public override bool GameStart()
	{
		if(!base.GameStart())
		{
			return false;
		}
		m_AllowSwiping = true;
        SetPlayingState();

        if (m_PipLockGameObject != null)
        {
            m_PipLockGameObject.SetActive(false);
        }

        if (m_Settings.m_HowToPlayPopUp != null)
        {
            m_Settings.m_HowToPlayPopUp.Play("none");
        }

		return true;
	}

	/// <summary>
	/// Rebuilds pieces and resets runners and camera. The state goes back to PreGameWait first so
	/// the later SetPlayingState call is accepted.
	/// </summary>
	public override void OnReset()
	{
		base.OnReset();
		m_GameState = EGameState.PreGameWait;
		m_AllowSwiping = true;
		m_bDidGameOver = false;
		CreateInitialEnvironmentPieces();

        var playerData = m_Runners[(int)ERunnerType.Player];
        if(playerData != null)
        {
            playerData.Reset(m_ActivePieces.First, m_World.transform.position.y, 0.4f);
            CharacterFootstepController footstepComponent = playerData.m_Character.GetComponentInChildren<CharacterFootstepController>();
		    if(footstepComponent != null)
		    {
			    footstepComponent.SetSurfaceType(m_CurrentEnvironment.type);
		    }
        }
        var chaserData = m_Runners[(int)ERunnerType.Chaser];
        if(chaserData != null)
        {
			chaserData.m_TargetDistanceFromTarget = m_Settings.chaserDistanceFromTarget;
			// Reattaches the chaser to the player's RunnerData before resetting it as a follower.
			chaserData.m_TargetCharacter = playerData;
            chaserData.Reset(m_ActivePieces.First, m_World.transform.position.y);
            CharacterFootstepController footstepChaserComponent = chaserData.m_Character.GetComponentInChildren<CharacterFootstepController>();
		    if(footstepChaserComponent != null)
		    {
			    footstepChaserComponent.SetSurfaceType(m_CurrentEnvironment.type);
		    }
        }
        var cameraData = m_Runners[(int)ERunnerType.Camera];
        if(cameraData != null)
        {
            cameraData.Reset(m_ActivePieces.First, m_World.transform.position.y);
        }
        CameraBoom.Settings cameraBoomSettings = m_Settings.cameraBoomSettings;
        cameraBoomSettings.m_bShouldUseTargetTransformPosition = false;

        UpdateCamera(true);
        m_CameraBoom.ApplySettings(cameraBoomSettings);
        UpdateCamera(true);
		if (m_PipLockGameObject != null)
		{
			m_PipLockGameObject.SetActive(false);
		}

        // With instructions enabled, play waits behind the instructions screen instead of starting
        // immediately.
        if(m_Settings.instructionsOnReset)
        {
            enabled = false;
            if (GUIController.ActiveGroup.m_Name != m_InstructionsGUI)
            {
                GUIController.SwitchToGroup(m_InstructionsGUI);
            }
        }
        else
        {
            SetPlayingState();
        }

	}

	/// <summary>
	/// Stops characters, clears objects on every active piece and records time played and the
	/// rush-home count when the run beat the configured time.
	/// </summary>
	public override bool GameOver()
	{
		if(!base.GameOver())
		{
			return false;
		}

		if (m_PipLockGameObject != null)
		{
			m_PipLockGameObject.SetActive(false);
		}
		for (int i = 0; i < m_Runners.Length; ++i )
		{
		    if (m_Runners[i] != null && m_Runners[i].m_Character != null)
            {
			    m_Runners[i].m_Character.SetSpeed(0.0f);
            }
		}
        for (var weakPiece = m_ActivePieces.First; weakPiece != null; weakPiece = weakPiece.Next)
        {
            weakPiece.Value.ClearObjects();
        }

		if(m_TimePlayedTracker != null)
		{
			PlayerStats.Instance.IncreaseTrackableValue(m_TimePlayedTracker, Mathf.RoundToInt(GameInfo.TimePlayed));
		}


		if(m_RushHomeCompleteTracker != null)
		{
		    if(GameInfo.TimePlayed < m_Settings.ach_rushHomeTime)
			{
				PlayerStats.Instance.IncreaseTrackableValue(m_RushHomeCompleteTracker, 1);
			}
		}

		if(m_Settings.onGameEndedAudio != null)
		{
			m_Settings.onGameEndedAudio.Play();
		}
		return true;
	}

	/// <summary>
	/// Deactivates active and queued pieces, empties the collections and silences fog particles and
	/// ambience.
	/// </summary>
	public override void CleanUpGame()
	{
		base.CleanUpGame();
		var weakIter = (IEnumerator) m_ActivePieces.GetEnumerator();
		while (weakIter.MoveNext())
		{
			DeactivateJigsawPiece(weakIter.Current as RunnerJigsawPiece);
		}
		
		weakIter = (IEnumerator) m_DiscardablePieces.GetEnumerator();
		while (weakIter.MoveNext())
		{
			DeactivateJigsawPiece((weakIter.Current as LinkedListNode<RunnerJigsawPiece>).Value);
		}

		// Clearing happens after deactivation because the loops above walk these same collections.
		m_ActivePieces.Clear();
		m_DiscardablePieces.Clear();
		m_Obstacles.Clear();
		m_PendingPiece = null;
		m_EndPiece = null;

		for(int i = 0; i < m_Settings.m_FogSettings.Count; ++i)
		{
			m_Settings.m_FogSettings[i].ActivateParticleSystem(false);
		}
		for(int i = 0; i < m_EnvironmentAudioSources.Length; ++i)
		{
			if(m_EnvironmentAudioSources[i] != null)
			{
				m_EnvironmentAudioSources[i].Stop();
			}
		}

		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// After a game over, the fade runs first and DeferredCloseGame is its callback; otherwise
	/// closing happens at once.
	/// </summary>
	public override bool CloseGame()
	{
		const float kFadeInTime = 0.5f, kFadeHoldTime = 0.2f, kFadeOutTime = 0.5f;

		if( m_bDidGameOver )
		{
			// fade out first so we don't see all the crud getting cleaned up
			ScreenFade.Instance.StartFadeWithCallback(kFadeInTime, kFadeOutTime, kFadeHoldTime, DeferredCloseGame);
		}
		else
		{
			DeferredCloseGame();
		}

		return true;
	}

	/// <summary>
	/// After a game over it resets happiness and restarts the chooser, then tears down characters,
	/// pieces, pooled assets and world children. It stops early when the base close refuses.
	/// </summary>
	private void DeferredCloseGame()
	{
		if( m_bDidGameOver )
		{
			PlayerStats.Instance.ResetHappiness();
			CharacterChooser.Instance.Restart();
		}

		if( !base.CloseGame() )
			return;

		enabled = false;
		m_CameraBoom.SetTarget(null, false);

		Object.Destroy(m_Runner.gameObject);
		Object.Destroy(m_ChaserCharacter.gameObject);

		CleanUpGame();

		m_Settings.DestroyPoolableAssets();

		// Destroys pools found under the world object and then every remaining child.
		var poolComponents = m_World.m_WorldObject.GetComponentsInChildren<PoolComponent>();
		for (var i = 0; i < poolComponents.Length; ++i )
		{
			if (poolComponents[i] == null)
			{
				continue;
			}
			PoolComponent.DestroyAll(poolComponents[i]);
		}

		var weakIt = (IEnumerator) m_World.m_WorldObject.transform.GetEnumerator();
		
		while (weakIt.MoveNext())
		{
			var child = weakIt.Current as Transform;
			Object.Destroy(child.gameObject);
		}
		
		m_World.CleanUp();
	}

	/// <summary>
	/// Pausing freezes character animators and the camera boom.
	/// </summary>
	public override void SetPause(bool bPause)
	{
		base.SetPause(bPause);

        for (int i = 0; i < m_Runners.Length; ++i)
        {
            if (m_Runners[i] != null && m_Runners[i].m_Character != null)
            {
                m_Runners[i].m_Character.animator.enabled = !m_bGamePaused;
            }

        }

		m_CameraBoom.enabled = !m_bGamePaused;

	}

	protected override void OnScoreMultiplierChanged()
	{
		if(m_MultiplierPanel != null)
		{
            if(HasScoreMultiplier)
            {
                var multiplierText = m_MultiplierPanel.GetComponentInChildren<UILabel>();
                // Formats as a whole number, so a multiplier of 2 shows "x2".
                multiplierText.text = string.Format("x{0:0}", ScoreMultiplier);
                m_MultiplierPanel.SetActive(true);
			}
			else
			{
				m_MultiplierPanel.SetActive(false);
			}
		}
	}
	#endregion
	#endregion

    #region GameEnd
    /// <summary>
    /// Starts the ending once. It drops pieces from the far end while they are off camera, attaches
    /// the end piece to the last remaining one, and sets the chaser's target distance to 1.5 times
    /// the configured value.
    /// </summary>
    private void BeginGameEnd()
    {
        if(gameEnding)
        {
            return;
        }
		m_GameState = EGameState.Ending;
		m_PendingPiece = null;
		// Delete all the active pieces that are off screen
        Plane[] cameraFrustum = GeometryUtility.CalculateFrustumPlanes(Camera.main);
        while(m_ActivePieces.Count > 0)
        {
			var weakIt = m_ActivePieces.Last;
            if (GeometryUtility.TestPlanesAABB(cameraFrustum, weakIt.Value.GetPieceBounds()))
                break;
			DeactivateJigsawPiece(m_ActivePieces.Last.Value);
			m_ActivePieces.RemoveLast();
        }
        // Spawn and attach our end game to the last active piece.
        m_EndPiece = PoolComponent.Spawn<RunnerJigsawEndPiece>(m_Settings.endPiece);
        m_EndPiece.startConnection.SetParent(m_World.m_WorldObject.transform);
        m_EndPiece.Activate(m_ActivePieces.Last.Value.endConnection);
        m_ActivePieces.AddLast(m_EndPiece);
        m_Runners[(int)ERunnerType.Chaser].m_TargetDistanceFromTarget = m_Settings.chaserDistanceFromTarget * 1.5f; 

    }
    /// <summary>
    /// A null piece is logged and ignored; otherwise it is deactivated before returning to the
    /// pool.
    /// </summary>
    private void DeactivateJigsawPiece(RunnerJigsawPiece pieceObject)
    {
        if(pieceObject == null)
        {
            Debug.LogError("pieceObject is null");
            return;
        }
        pieceObject.Deactivate();
        pieceObject.Unspawn();

    }
	#endregion
    #region Environment
    /// <summary>
    /// Waits timePerEnvironment seconds and changes once; ChangeEnvironment restarts it, giving a
    /// repeating cycle.
    /// </summary>
    private IEnumerator ChangeEnvironmentCoroutine()
    {
        yield return new WaitForSeconds(m_Settings.timePerEnvironment);
        ChangeEnvironment();
    }

	/// <summary>
	/// Turns off the current environment's fog particles, turns on the next one's and blends to its
	/// fog settings.
	/// </summary>
	private void BlendFogSettings(EEnvironment p_Current, EEnvironment p_Next)
	{
        for(int i = 0; i < m_Settings.m_FogSettings.Count; ++i)
        {
			if(m_Settings.m_FogSettings[i].m_Environment == p_Current)
			{
				m_Settings.m_FogSettings[i].ActivateParticleSystem(false);
			}
			if(m_Settings.m_FogSettings[i].m_Environment == p_Next)
			{
				m_Settings.m_FogSettings[i].ActivateParticleSystem(true);
                FogController.Instance.Blend(m_Settings.m_FogSettings[i].m_FogSettings, m_Settings.m_FogSettings[i].m_BlendTime);
			}
        }
	}
    /// <summary>
    /// Moves in two steps. From a regular environment it picks the transition entry with the same
    /// type; from a transition it picks the regular entry matching transitionType. The first match
    /// wins, and with none the environment stays.
    /// </summary>
    private void ChangeEnvironment()
    {
        var changingToTransitionPiece = m_CurrentEnvironment.isTransition;
        RunnerJigsawSettings.EnvironmentInfo[] newEnvironments = null;
        m_Settings.GetEnvironments(ref newEnvironments);
        for (int i = 0; i < newEnvironments.Length; i++)
        {
			var bTarget = false;
			if(changingToTransitionPiece)
			{
			    bTarget = newEnvironments[i].type == m_CurrentEnvironment.transitionType;
			}
			else
			{
			  	bTarget = newEnvironments[i].type == m_CurrentEnvironment.type;
			}
			// A candidate qualifies only when its transition flag differs from the current
			// environment's.
			var bThisChange = changingToTransitionPiece != newEnvironments[i].isTransition;

			
			if(!bThisChange)
			{
				continue;
			}
			if(bTarget)
			{
			    m_PreviousEnvironment = m_CurrentEnvironment;
			    m_CurrentEnvironment = newEnvironments[i];
                if( (m_Settings.environmentChangeConditionals & RunnerJigsawSettings.EEnvironmentChangeConditional.Timer) != 0 )
                {
                    // StopAllCoroutines stops every coroutine on this component before the timer
                    // restarts.
                    StopAllCoroutines();
			        m_EnvironmentChangeCoroutine = StartCoroutine( ChangeEnvironmentCoroutine() );
                }
			    break;
			}			
		}
    }
    
    #endregion
	
    #region CallBacks
	/// <summary>
	/// Reacts to a mistake: optional environment change, a dialogue line chosen by pet name and
	/// mistake count, obstacle clearing, feedback effects, and the chaser moving closer.
	/// </summary>
	private void OnMistakeCommited()
	{
	    var resetEnvironment = (m_Settings.environmentChangeConditionals & RunnerJigsawSettings.EEnvironmentChangeConditional.OnMistake) != 0;
        if(resetEnvironment)
        {
            ChangeEnvironment();
        }

	    const string kDialoguePortrait = "BH_stan_head";
        string mistakeLineBase = "Runner_Dialog_Mistake_" + PetManager.SecondaryPet.m_PetName + "_";
        string mistakeLine = mistakeLineBase + mistakeCount;
        DialoguePlayer.Dialogue dialogue = new DialoguePlayer.Dialogue(kDialoguePortrait, mistakeLine);
        m_DialogBox.Play(dialogue, m_Settings.dialogShowTime);

		// Every registered obstacle is killed and the list emptied.
		for(int i = 0; i < m_Obstacles.size; ++i)
		{
			m_Obstacles[i].Kill();
		}
		m_Obstacles.Clear();
		if(m_MistakeSlider != null)
		{
			m_MistakeSlider.Set(mistakeCount);
		}
		if(m_Settings.m_StumbleAudio != null)
		{
			m_Settings.m_StumbleAudio.Play();
		}
		// Zero stops the reminder cycle until a transition or the start line restarts it.
		m_RunVOReminderWait = 0.0f;

		m_CameraShake.Play();
        m_Runner.animator.SetTrigger(k_StumbleTriggerHash);
		// Each mistake moves the target a twentieth of the configured distance toward zero:
		// configured d gives d, 0.95d, 0.9d.
		m_Runners[(int)ERunnerType.Chaser].m_TargetDistanceFromTarget += -m_Settings.chaserDistanceFromTarget * 0.05f;
	}
	
	/// <summary>
	/// Marks the run as at the end, silences footsteps, stops swiping and returns the runner to its
	/// starting lane.
	/// </summary>
	private void CharacterOnEndPiece()
	{
		m_GameState = EGameState.AtEnd;
		CharacterFootstepController footstepComponent = m_Runner.GetComponentInChildren<CharacterFootstepController>();
		if(footstepComponent != null)
		{
			footstepComponent.SetSurfaceType(EEnvironment.None);
		}
		m_AllowSwiping = false;
		ReturnToStartLane();
	}

	/// <summary>
	/// Keeps the pip bar's lock display in step with mistakes and invincibility.
	/// </summary>
	protected override void OnInvincibilityChanged()
	{
		base.OnInvincibilityChanged();
		if(m_PipBarPanel != null)
		{
			m_PipBarPanel.ChangeLockState(mistakeCount, isInvincible);
		}
	}
    #endregion

	#endregion
}
