/*
 * Drives a camera between CameraTarget placements through a queue of CameraTargetInfo entries.
 * SetTarget and the QueueTarget overloads add entries, the latter after passing the target through
 * the tutorial override; swipe messages queue the left or right neighbour of the last queued or
 * current target. Each Update works on the queue head: the first target is applied at once, later
 * ones snap or blend over Duration scaled by the leaving target's transitionDurationScale,
 * optionally starting a screen fade. On completion the head's callbacks fire, it becomes the
 * current target, and any transitionToTarget it names is queued next.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public sealed class CameraTargetController : MonoBehaviour
{
    public const ETransitionType m_kDefaultTransitionType = ETransitionType.ETT_Lerp;

    /// <summary>
    /// Upper bound on pending entries checked by the second QueueTarget overload; with the default
    /// 1, a new target is refused while any transition is still pending. SetTarget does not check
    /// it.
    /// </summary>
    public int m_MaxQueueSize = 1;
    public CameraTarget m_StartTarget;
    public bool m_InverseSwipe = true;
    /// <summary>
    /// Largest angle in degrees between a swipe and the horizontal that still counts; steeper
    /// swipes are ignored.
    /// </summary>
    public float m_MinSwipeAngle = 45f;
    
    public float m_Duration = 1f;   // The length in seconds of a transition.
    public float m_AccelerationExpo = 2f;   // The ease in/out functions use a Power function for acceleration and deceleration,
	public float m_DecelerationExpo = 2f;   //  this field sets the exponents for each function.
    public AudioClip m_SwipeAudioClip;
    public float m_Volume = 1f;
    public float m_Pitch = 1f;
    
    /// <summary>
    /// ~0 sets every bit, so all layers count as touchable until the property is set.
    /// </summary>
    private LayerMask m_TouchableLayers = ~0;    // 'Everything' layer mask, by default

    /// <summary>
    /// Eased blend value at which a blending entry's state flips from LerpingIn_Under to
    /// LerpingIn_Over; it is also passed to CameraTarget.LerpConfigureCamera.
    /// </summary>
    public float m_LerpTipAmt = 0.5f;
    public float m_LerpTellPetToMoveAmt = 0.5f;

    // Represents a camera state, the function to ease in and out, the callback for
    //  when the camera changes state TO this target(e.g. start a new fade), and a callback
    //  for when the camera is fully transitioned.
    public class CameraTargetInfo
    {
        /// <summary>
        /// Keeps the fade object passed in, which may be null; the transition code checks for null
        /// before using it and clears m_Enable on it once the fade starts.
        /// </summary>
        public CameraTargetInfo(CameraTarget target, ETransitionType type, ScreenFade.ScreenFadeParams screenFade, StateChangeFoo callback = null, TransitionCompleteFoo completeCallback = null)
        {
            State = ECameraTargetState.UnAssigned;
            Target = target;
            Type = type;
            m_StateChangeCallback = callback;
            m_TransitionCompleteCallback = completeCallback;
            m_ScreenFade = screenFade;
        }

        public CameraTargetInfo(CameraTarget target, ETransitionType type, StateChangeFoo callback = null, TransitionCompleteFoo completeCallback = null)
        {
            State = ECameraTargetState.UnAssigned;
            Target = target;
            Type = type;
            m_StateChangeCallback = callback;
            m_TransitionCompleteCallback = completeCallback;
            // This overload keeps the field's own fade object and turns it off, so no fade plays
            // for entries made by SetTarget or the implicit conversion.
            m_ScreenFade.m_Enable = false;
        }

        public delegate void StateChangeFoo(ECameraTargetState src, ECameraTargetState dst);
        public delegate void TransitionCompleteFoo();
        private ECameraTargetState m_State;
        public CameraTarget Target;
        public ETransitionType Type;
        public StateChangeFoo m_StateChangeCallback;
        public TransitionCompleteFoo m_TransitionCompleteCallback;
        public ScreenFade.ScreenFadeParams m_ScreenFade = new ScreenFade.ScreenFadeParams();

        /// <summary>
        /// Called while this entry is still the queue head, just before it becomes the current
        /// target. The delegate runs first, then the target's receiver gets a message: with no
        /// custom name it is MESSAGE_TransitionComplete with Unity's default send options, while a
        /// name such as Intro becomes MESSAGE_Intro, carries this entry as its argument and
        /// tolerates a missing handler.
        /// </summary>
        public void SetTransitionComplete()
        {
            if (m_TransitionCompleteCallback != null)
            {
                m_TransitionCompleteCallback();
            }

            if (Target != null && Target.m_TransitionCompleteReceiver != null)
            {
                if (string.IsNullOrEmpty(Target.m_TransitionCompleteMessage))
                {
                    Target.m_TransitionCompleteReceiver.SendMessage("MESSAGE_TransitionComplete");
                }
                else
                {
                    Target.m_TransitionCompleteReceiver.SendMessage("MESSAGE_" + Target.m_TransitionCompleteMessage, this, SendMessageOptions.DontRequireReceiver);
                }
            }
        }

        public ECameraTargetState State
        {
            get
            {
                return m_State;
            }
            set
            {
                // Assigning the same state again fires nothing; a real change calls the callback
                // with the old and new states before storing the new one.
                if( m_State != value )
                {
                    OnStateChange(value);
                }
            }
        }

        private void OnStateChange(ECameraTargetState toState)
        {
            if (m_StateChangeCallback != null)
            {
                m_StateChangeCallback(m_State, toState);
            }
            m_State = toState;
        }


        public static implicit operator CameraTargetInfo(CameraTarget target)
        {
            return new CameraTargetInfo(target, CameraTargetController.ETransitionType.ETT_Lerp);
        }

        public static implicit operator CameraTarget(CameraTargetInfo targetAndType)
        {
            return targetAndType.Target;
        }
    };

	/// <summary>
	/// Lifecycle of an entry: UnAssigned on creation, Queued when enqueued, LerpingIn_Under or
	/// LerpingIn_Over on each blending frame depending on m_LerpTipAmt, and Assigned once it
	/// becomes the current target.
	/// </summary>
	public enum ECameraTargetState
	{
		UnAssigned,
		Queued,
        LerpingIn_Under,
        LerpingIn_Over,
		Assigned,
	};


    /// <summary>
    /// Snap completes on the first Update that handles it; Lerp blends and then tells the new
    /// target to move; LerpNoMove blends the same way but skips that TellPetToMove call on
    /// completion.
    /// </summary>
    public enum ETransitionType
    {
        ETT_Snap,
        ETT_Lerp,
        ETT_LerpNoMove,
    };


    // Public Properties -----------------------------------------
    public CameraTarget PreviousTarget
    {
        get
        {
            // While an entry is pending, the current target is the one being left, so it is
            // reported as previous; otherwise the source of the last completed transition is.
            return bIsTransitioning ? m_CurrentTarget : m_PreviousTarget;
        }
    }

	public CameraTarget CurrentTarget
	{
		get
		{
			return m_CurrentTarget;
		}
    }

    public CameraTargetInfo NextTargetInfo
    {
        get
        {
            return (m_TargetQueue.Count > 0) ? m_TargetQueue.Peek() : null;
        }
    }

    public CameraTarget NextTarget
    {
        get
        {
            return (m_TargetQueue.Count > 0) ? m_TargetQueue.Peek().Target : null;
        }
    }

    public bool bIsTransitioning
    {
        get
        {
            return (m_TargetQueue.Count > 0);
        }
    }

	public LayerMask TouchableLayers
	{
		get
		{
			return m_TouchableLayers;
		}
		set
		{
			m_TouchableLayers = value;
		}
    }

    bool m_bOneShotDurationChange = false;
    float m_OneShotDuration = 0.0f;

    /// <summary>
    /// Overrides Duration until the next transition completes, at which point the flag is cleared.
    /// </summary>
    public void OneShotDuration(float p_Duration)
    {
        m_bOneShotDurationChange = true;
        m_OneShotDuration = p_Duration;
    }
    float Duration
    {
        get
        {
            return m_bOneShotDurationChange ? m_OneShotDuration : this.m_Duration;
        }
    }

    /// <summary>
    /// Refuses null targets and any call while an entry is pending, so it never interrupts a
    /// transition. Unlike QueueTarget it neither applies the tutorial override nor checks
    /// m_MaxQueueSize, and its entry carries no fade.
    /// </summary>
    public bool SetTarget(CameraTarget target, ETransitionType trasitionType = ETransitionType.ETT_Lerp, CameraTargetInfo.StateChangeFoo callback = null, CameraTargetInfo.TransitionCompleteFoo completeCallback = null)
	{
        if ((target == null) || (bIsTransitioning))
        {
            return false;
        }
		
		m_TargetQueue.Clear();

        CameraTargetInfo info = new CameraTargetInfo(target, trasitionType, callback, completeCallback);
        m_TargetQueue.Enqueue(info);

		// Recording the queue end lets swipes step on from the target the camera is heading to
		// rather than the one it currently shows.
		m_TargetQueueEnd = target;
        info.State = ECameraTargetState.Queued;
		return true;
    }

    bool IsInTargetQueue(CameraTarget p_Target)
    {
        for (int i = 0; i < m_TargetQueue.Count; ++i)
        {
            if (m_TargetQueue.ToArray()[i].Target == p_Target)
            {
                return true;
            }
        }
        return false;
    }

    public bool QueueTarget(CameraTarget target, ETransitionType trasitionType = ETransitionType.ETT_Lerp, 
        CameraTargetInfo.StateChangeFoo callback = null, 
        CameraTargetInfo.TransitionCompleteFoo completeCallback = null, 
        bool isPrevious = false)
    {
        if (m_MobileInput == null)
            m_MobileInput = Camera.main.GetComponent<MobileInput>();
        if (m_MobileInput)
            m_MobileInput.ClearVisualTouches();

        CameraTarget overrideTarget = TutorialContext.Instance.GetCameraTargetOverride(target);

        // Duplicates are refused unless isPrevious is set, so swiping toward a target that is
        // current or already pending does nothing.
        if (overrideTarget == m_CurrentTarget ||
            IsInTargetQueue(overrideTarget))
        {
            if(!isPrevious)
                return false;
        }

        target = overrideTarget;

        ScreenFade.ScreenFadeParams screenFade = null;

        if (target != null && target.m_ScreenFade != null &&
            target.m_ScreenFade.m_Enable)
        {
            screenFade = new ScreenFade.ScreenFadeParams(target.m_ScreenFade.m_FadeInDuration, target.m_ScreenFade.m_FadeOutDuration, target.m_ScreenFade.m_FullyOccludedDuration, target.m_ScreenFade.m_FadeToColor);
        }

        return QueueTarget(target, screenFade, trasitionType, callback, completeCallback, isPrevious);
    }

    public bool QueueTarget(CameraTarget target, ScreenFade.ScreenFadeParams screenFade, ETransitionType trasitionType = ETransitionType.ETT_Lerp, 
        CameraTargetInfo.StateChangeFoo callback = null, 
        CameraTargetInfo.TransitionCompleteFoo completeCallback = null, 
        bool isPrevious = false)
    {
        CameraTarget overrideTarget = TutorialContext.Instance.GetCameraTargetOverride(target);
        // The override is applied again for callers of this overload, but it is ignored when the
        // override's transitionToTarget is the requested target itself.
        if (overrideTarget != null && overrideTarget.transitionToTarget != target)
        {
            target = overrideTarget;
        }

        if ( (target == null) || 
             (m_TargetQueue.Count >= m_MaxQueueSize) || (m_CurrentTarget == target && !isPrevious) )
        {
            return false;
        }

        // When going back to the target already shown, any pending head is finished at once so the
        // new entry starts from a settled camera.
        if (m_CurrentTarget == target && isPrevious)
        {
            ForceFinishTransition();
        }

        if (m_TargetQueue.Count > 0 && target.FromDirection != CameraTarget.eDirection.None)
        {
            // Can't replace a targed that is already targeted to swipe into.
            return false;
        }

        CameraTargetInfo info = new CameraTargetInfo(target, trasitionType, screenFade, callback, completeCallback);

        m_TargetQueue.Enqueue(info);

        m_TargetQueueEnd = target;

        info.State = ECameraTargetState.Queued;
        return true;
    }

    public bool SetPreviousTarget(ETransitionType trasitionType = ETransitionType.ETT_Lerp)
    {
        return SetTarget(PreviousTarget, trasitionType);
    }

    public bool QueuePreviousTarget(ETransitionType trasitionType = ETransitionType.ETT_Lerp)
    {
        // Going back uses LerpNoMove for a lerp request and Snap for anything else, and passes
        // isPrevious so the duplicate checks let it through.
        return QueueTarget(PreviousTarget, (trasitionType == ETransitionType.ETT_Lerp) ? ETransitionType.ETT_LerpNoMove : ETransitionType.ETT_Snap, null, null, true);
    }

    /// <summary>
    /// Jumps straight to the queue head, drops every other entry and resets blend progress. No
    /// completion callback, message or state change fires for the skipped entry, and the stored
    /// previous target is left unchanged; returns false when nothing is pending.
    /// </summary>
    public bool ForceFinishTransition()
    {
        CameraTarget target = NextTarget;
        if(target)
        {
            m_TargetQueue.Clear();
            m_CurrentTarget = target;
            m_CurrentTarget.ConfigureCamera(m_CameraComponent, true, true);
            m_LerpAmt = 0f;
            m_LerpTime = 0f;

            return true;
        }

        return false;
    }


    //**********************************************************************
    // Methods
    //**********************************************************************
    #region MonoBehaviour Functions

    private void Awake()
    {
		m_CameraComponent = base.GetComponent(typeof(Camera)) as Camera;
		if (m_CameraComponent == null)
		{
			Debug.LogError("Cannot use a CameraTargetController on a GameObject that has no Camera component.");
			enabled = false;
        }
    }

    private void Start()
    {
        // Goes through SetTarget with the tutorial override applied by hand; a null start target
        // is refused and the camera stays unconfigured until something is queued.
        SetTarget(TutorialContext.Instance.GetCameraTargetOverride(m_StartTarget), ETransitionType.ETT_Lerp);
    }

    private void Update()
    {
        if (m_TargetQueue.Count > 0)
        {
            TrasitionToTargetHead();
        }
    }

    #endregion //MonoBehaviour Functions

    #region Private Functions

	private void TrasitionToTargetHead()
	{
		// With no current target there is nothing to blend from, so the head is applied in the
		// same frame whatever its transition type; only the flag passed to TellPetToMove reflects
		// the type.
		if( m_CurrentTarget == null )
        {
            // Set the intial target.
            CameraTargetInfo info = m_TargetQueue.Dequeue();
			m_CurrentTarget = info.Target;
			m_CurrentTarget.ConfigureCamera( m_CameraComponent, true, false );
			m_CurrentTarget.TellPetToMove( info.Type == ETransitionType.ETT_Snap );
            info.State = ECameraTargetState.Assigned;
        }
        else if (NextTarget != null)
        {
            bool bTransitionFinished = false;
            float camLerp = m_LerpAmt;
            
            switch( NextTargetInfo.Type )
            {
                case ETransitionType.ETT_Lerp:
                case ETransitionType.ETT_LerpNoMove :
                    // Lerp the position and orientation from one target to the next.
                    m_LerpTime += Time.deltaTime;

                    // The fade starts when the remaining blend time equals its fade-in, so the
                    // screen is fully covered as the blend ends. With Duration 1, scale 1 and
                    // fade-in 0.3 it starts at 0.7 s; m_Enable is then cleared so it starts only
                    // once.
                    if( NextTargetInfo.m_ScreenFade != null && 
                        NextTargetInfo.m_ScreenFade.m_Enable &&
                        m_LerpTime >= (m_CurrentTarget.transitionDurationScale * Duration - NextTargetInfo.m_ScreenFade.m_FadeInDuration ))
                    {
                        ScreenFade.Instance.StartFade(
                            NextTargetInfo.m_ScreenFade.m_FadeInDuration,
                            NextTargetInfo.m_ScreenFade.m_FadeOutDuration,
                            NextTargetInfo.m_ScreenFade.m_FullyOccludedDuration,
                            NextTargetInfo.m_ScreenFade.m_FadeToColor);

                        NextTargetInfo.m_ScreenFade.m_Enable = false;
                    }

                    // Progress grows by deltaTime divided by the total blend time; with Duration 1
                    // and a scale of 2, a 0.02 s frame adds 0.01, so the blend takes 2 seconds.
                    m_LerpAmt += (1.0f / (m_CurrentTarget.transitionDurationScale * Duration)) * Time.deltaTime;
                    camLerp = EaseInOut01(m_LerpAmt, m_AccelerationExpo, m_DecelerationExpo);

					if( m_LerpAmt < 1.0f )
					{
						NextTargetInfo.State = (camLerp < m_LerpTipAmt) ? ECameraTargetState.LerpingIn_Under : ECameraTargetState.LerpingIn_Over;
						CameraTarget.LerpConfigureCamera( m_CameraComponent, m_CurrentTarget, NextTarget, camLerp, m_LerpTipAmt, m_LerpTellPetToMoveAmt );
					}
					else
					{
						// The frame where progress reaches 1 does not blend; ConfigureCamera on
						// the new target below puts the camera in its final place.
						bTransitionFinished = true;
                        m_LerpAmt = 0f;
                        m_LerpTime = 0f;
					}
                    break;
                
                case ETransitionType.ETT_Snap:
					bTransitionFinished = true;

                    if (NextTargetInfo.m_ScreenFade != null &&
                        NextTargetInfo.m_ScreenFade.m_Enable)
                    {
                        ScreenFade.Instance.StartFade(
                            NextTargetInfo.m_ScreenFade.m_FadeInDuration,
                            NextTargetInfo.m_ScreenFade.m_FadeOutDuration,
                            NextTargetInfo.m_ScreenFade.m_FullyOccludedDuration,
                            NextTargetInfo.m_ScreenFade.m_FadeToColor);

                        NextTargetInfo.m_ScreenFade.m_Enable = false;
                    }

                    NextTarget.TellPetToMove(true);

                    break;
                
                default:
                    break;
            }

            if (bTransitionFinished)
            {
                m_bOneShotDurationChange = false;   // Restore the duration
                m_OneShotDuration = this.m_Duration;

                NextTargetInfo.SetTransitionComplete();

                CameraTargetInfo newInfo = m_TargetQueue.Dequeue();

                m_CurrentTargetInfo = newInfo;

                // Previous and current shift only here, on completion; during the blend
                // m_CurrentTarget still names the target being left.
                m_PreviousTarget = m_CurrentTarget;
                m_CurrentTarget = newInfo.Target;

                if (m_TargetQueue.Count == 0)
                {
                    // With nothing left pending, swipes fall back to the current target's
                    // neighbours.
                    m_TargetQueueEnd = null;
                }

                if (newInfo.Type != ETransitionType.ETT_LerpNoMove)
                {
                    m_CurrentTarget.TellPetToMove(newInfo.Type == ETransitionType.ETT_Snap);
                }

                m_CurrentTarget.ConfigureCamera(m_CameraComponent, true, false);
                newInfo.State = ECameraTargetState.Assigned;

                // Transition to another target if one is specified
                if (m_CurrentTarget.transitionToTarget != null)
                {

                    // Chained targets go through QueueTarget, so the tutorial override and the max
                    // queue size both apply. A transitionDurationScale of 0 on the current target
                    // makes the chained step a snap. The fade is copied, as in QueueTarget, so the
                    // target's own fade stays enabled for the next time the chain runs.
                    ScreenFade.ScreenFadeParams fade = m_CurrentTarget.transitionToTarget.m_ScreenFade;
                    QueueTarget(m_CurrentTarget.transitionToTarget,
                        (fade != null && fade.m_Enable) ? new ScreenFade.ScreenFadeParams(fade.m_FadeInDuration, fade.m_FadeOutDuration, fade.m_FullyOccludedDuration, fade.m_FadeToColor) : null,
                        m_CurrentTarget.transitionDurationScale == 0.0f ? ETransitionType.ETT_Snap : ETransitionType.ETT_Lerp);
                }
            }
        }
	}

    /// <summary>
    /// Power-based ease: the first half rises as (2t)^a / 2 and the second mirrors it with exponent
    /// d, meeting at 0.5 when t is 0.5. With a and d both 2, t of 0.25 gives 0.125 and t of 0.75
    /// gives 0.875.
    /// </summary>
    private float EaseInOut01(float t, float a, float d)
    {
        return t < 0.5f ? Mathf.Pow(t*2f, a) * 0.5f : 1f - Mathf.Pow((1f-t)*2f, d) * 0.5f;
    }

    private void MESSAGE_OnSwipe(Vector2 swipeVec)
    {
        // Guard against vertical swipes
        Vector2 normSwipeVec = swipeVec.normalized;
        // Taking the absolute x folds left and right swipes onto one side, so the angle is
        // measured from the horizontal whatever the direction. A swipe of (-3, 1) gives about 18.4
        // degrees and passes the default 45; (1, 2) gives about 63.4 and is ignored.
        float angle = Mathf.Abs(Mathf.Acos(Vector2.Dot(new Vector2(Mathf.Abs(normSwipeVec.x), normSwipeVec.y), Vector2.right)) * Mathf.Rad2Deg);
        if (angle > m_MinSwipeAngle)
        {
            return;
        }
        
        if (TutorialContext.Instance.LockOutInput())
        {
            return;
        }

        // Going right means dragging to the left.
        if (m_InverseSwipe)
        {
            // With inversion, a positive-x drag becomes negative and goes to OnSwipeRight; without
            // it, a negative-x drag does.
            swipeVec.x = -swipeVec.x;
        }

        if( swipeVec.x < 0 )
        {
            OnSwipeRight();
        }
        else
        {
            OnSwipeLeft();
        }
    }

	private void OnSwipeRight()
	{
		CameraTarget target = null;

        // Neighbours are taken from the last queued target when one is pending, else from the
        // current one; with neither the swipe is ignored.
        if( m_TargetQueueEnd )
        {
            target = m_TargetQueueEnd.neighbourRight;
        }
        else if( m_CurrentTarget )
        {
            target = m_CurrentTarget.neighbourRight;
        }
        else
        {
            return;
        }

        if (target != null)
        {
            // FromDirection is set before queueing, so QueueTarget refuses this target if another
            // entry is still pending.
            target.SetFromDirection(CameraTarget.eDirection.Left);
        }

        if( QueueTarget( target, CameraTargetController.ETransitionType.ETT_Lerp ) )
        {
            if( m_SwipeAudioClip )
            {
                NGUITools.PlaySound( m_SwipeAudioClip, m_Volume, m_Pitch );
            }
        }
	}

	private void OnSwipeLeft()
	{
		CameraTarget target = null;
		if( m_TargetQueueEnd )
		{
			target = m_TargetQueueEnd.neighbourLeft;
		}
		else if( m_CurrentTarget )
		{
			target = m_CurrentTarget.neighbourLeft;
        }
		else
		{
			return;
        }

        if (target != null)
        {
            target.SetFromDirection(CameraTarget.eDirection.Right);
        }

        if( QueueTarget( target, ETransitionType.ETT_Lerp ) )
        {
            if( m_SwipeAudioClip )
            {
                NGUITools.PlaySound( m_SwipeAudioClip, m_Volume, m_Pitch );
            }
        }
    }

    #endregion //Private Functions

    private Camera m_CameraComponent;
    private CameraTargetInfo m_CurrentTargetInfo;
    private CameraTarget m_CurrentTarget;
    private CameraTarget m_PreviousTarget;
	/// <summary>
	/// Last target added to the queue, cleared when the queue empties; the base for swipe
	/// neighbours.
	/// </summary>
	private CameraTarget m_TargetQueueEnd;
    private float m_LerpAmt;
    private float m_LerpTime;
    private MobileInput m_MobileInput;
    private Queue<CameraTargetInfo> m_TargetQueue = new Queue<CameraTargetInfo>();
}
