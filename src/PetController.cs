/*
 * Drives a pet along a short path and keeps its animator flags in step. GoToTarget with a spline
 * samples eight points on the curve and teleports the pet to the first one. It makes the second
 * point the current target, queues points one to seven, and sums their chord lengths into
 * m_TotalDistance. The subclasses' FixedUpdate then walks that queue, moving m_PreviousTarget and
 * m_CurrentTarget forward. When the pet comes to rest, OnReachedTarget sets Idle and tells each
 * listener added with AddNextStopListener. Start picks the ambient and outfit interactions from
 * children by trigger name.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class PetController : MonoBehaviour
{
	/// <summary>
	/// The base class only stores this value. Both subclasses here move the pet only in Walking and
	/// Stopping, and the root-motion subclass also maps Sitting, Standing and Walking to animator
	/// bools.
	/// </summary>
	public enum eState
	{
		Idle,
		Walking,
		Stopping,
		Sitting,
		Standing
	};

	/// <summary>
	/// Each value maps to one animator bool parameter in SetAnimFlag and GetAnimFlag; Stand maps to
	/// "StandOnHind".
	/// </summary>
	public enum eAnimFlag
	{
		Stand,
		Sit,
		Wave
	};

	protected eState m_CurrentState;
	protected float m_Speed;

	// Relevant information for Target Point
	public class TargetNode
	{
		public Vector3 m_Position;
		public Vector3 m_Direction;
		/// <summary>
		/// Straight-line length from the node before it. The walking updates divide by it to get
		/// how far along the current segment the pet is.
		/// </summary>
		public float m_DistanceFromLast;

		public TargetNode(){}
		public TargetNode(Vector3 p_Position, Vector3 p_Direction, float p_DistToLast)
		{
			m_Position = p_Position;
			m_Direction = p_Direction;
			m_DistanceFromLast = p_DistToLast;
		}
	}

	/// <summary>
	/// These two nodes bound the segment being walked. Both are read every walking update, so a
	/// spline GoToTarget must run first to set them.
	/// </summary>
	protected TargetNode m_PreviousTarget, m_CurrentTarget;
	protected List<TargetNode> m_TargetsQueue = new List<TargetNode>();
	/// <summary>
	/// Movement stops once m_DistanceTravelled passes m_TotalDistance plus the buffer fraction of
	/// it. With a total of 10 and the default 0.05, the limit is 10.5.
	/// </summary>
	protected float m_TotalDistance, m_DistanceTravelled;
	protected float m_DistanceTravelledBuffer = 0.05f;

	protected GameObject m_TargetGameObject;
	public GameObject Target
	{
		set { m_TargetGameObject = value; }
		get { return m_TargetGameObject; }
	}

	/// <summary>
	/// Listeners here are told about the next stop only; OnReachedTarget empties the list each time
	/// it informs them.
	/// </summary>
	private List<NavigationListener> m_NextStopListeners = new List<NavigationListener>();
	
	private float m_DistanceToNext;
	private float m_Direction;
	/// <summary>
	/// Set by the spline GoToTarget; the controlled-motion OnReachedTarget reads it and then resets
	/// it to false.
	/// </summary>
	protected bool m_PlayArriveAnimation = true;
	/// <summary>
	/// Scales only the ground movement in the controlled-motion subclass.
	/// </summary>
	protected float m_SpeedModifier = 1;

	protected AmbientInteraction m_AmbientInteraction;
	public AmbientInteraction AmbientInteraction
	{
		get{ return m_AmbientInteraction; }
	}

	protected AmbientInteraction m_OutfitInteraction;
	public AmbientInteraction OutfitInteraction
	{
		get{ return m_OutfitInteraction; }
	}

	/// <summary>
	/// m_Speed is clamped to 0..1 when it accelerates, so a walking speed above 1 is never reached
	/// and speed settles at 1.
	/// </summary>
	public float m_WalkingSpeed = 1.0f;
	public float m_TurnRate = 0.1f;
	public float m_RotationAngleFix = 5.0f;
	/// <summary>
	/// The larger radius stops the pet at the last node; the smaller one advances it to the next
	/// queued node.
	/// </summary>
	public float m_TargetReachedDistance = 0.3f;
	public float m_TargetPathReachedDistance = 0.1f;	

	/// <summary>
	/// Both are per-second changes to m_Speed, applied each physics step and scaled by
	/// Time.deltaTime.
	/// </summary>
	public float m_Acceleration = 0.1f;
	public float m_Deceleration = 0.1f;

	private Animator m_Animator;
	public Animator Animator
	{
		get { return m_Animator; } 
		set
		{
			m_Animator = value;
		} 
	}

	public float SpeedModifer
	{
		set { m_SpeedModifier = value; }
		get { return m_SpeedModifier; }
	}

	/// <summary>
	/// Virtual so the root-motion subclass can report the transform of its Target object instead of
	/// this one.
	/// </summary>
	public virtual Vector3 Position
	{
		get { return transform.position; }
	}

	public virtual Quaternion Rotation
	{
		get { return transform.rotation; }
	}

	public virtual Vector3 Forward
	{
		get { return transform.forward; }
	}

	public virtual Vector3 Right
	{
		get { return transform.right; }
	}

	public virtual void SetState(eState p_NewState)
	{
		m_CurrentState = p_NewState;
	}

	/// <summary>
	/// Does nothing when no Animator is assigned, so it is safe to call before setup.
	/// </summary>
	public virtual void SetAnimFlag(eAnimFlag p_Flag, bool p_Value)
	{
		if (Animator == null)
			return;
	
		switch (p_Flag)
		{
		case eAnimFlag.Stand: 
			Animator.SetBool("StandOnHind", p_Value);
			break;
		case eAnimFlag.Sit: 
			Animator.SetBool("Sit", p_Value);
			break;
		case eAnimFlag.Wave: 
			Animator.SetBool("Wave", p_Value);
			break;
		}
	}
	
	public virtual void SetAnimFlag(string p_Name, bool p_Value)
	{
		if (Animator == null)
			return;

		Animator.SetBool(p_Name, p_Value);
	}

	public virtual bool GetAnimFlag(string p_Name)
	{
		if (Animator == null)
			return false;

		return Animator.GetBool(p_Name);
	}

	public virtual bool GetAnimFlag(eAnimFlag p_Flag)
	{
		if (Animator == null)
			return false;

		switch (p_Flag)
		{
		case eAnimFlag.Stand:	
			return Animator.GetBool("StandOnHind");
		case eAnimFlag.Sit:	
			return Animator.GetBool("Sit");
		case eAnimFlag.Wave:	
			return Animator.GetBool("Wave");
		}

		// Reached only for values outside the three named flags.
		return false;
	}

	/// <summary>
	/// Each overload finds the first state behaviour of the matching type on the Animator and hands
	/// it the callback. The Animator must already be assigned. A null callback leaves the existing
	/// one in place.
	/// </summary>
	public void SetStateBehaviourCallback(IAnimBehaviourSitIdleState p_Callback)
	{
		if (p_Callback == null)
			return;

		AnimStateBehaviourSitIdle behaviour = Animator.GetBehaviour<AnimStateBehaviourSitIdle>();
		if (behaviour != null)
			behaviour.m_Object = p_Callback;
	}
	
	public void SetStateBehaviourCallback(IAnimBehaviourStandIdleState p_Callback)
	{
		if (p_Callback == null)
			return;

		AnimStateBehaviourStandIdle behaviour = Animator.GetBehaviour<AnimStateBehaviourStandIdle>();
		if (behaviour != null)
			behaviour.m_Object = p_Callback;
	}

	public void SetStateBehaviourCallback(IAnimBehaviourStandHindIdleState p_Callback)
	{
		if (p_Callback == null)
			return;

		AnimStateBehaviourStandHindIdle behaviour = Animator.GetBehaviour<AnimStateBehaviourStandHindIdle>();
		if (behaviour != null)
			behaviour.m_Object = p_Callback;
	}

	public void SetStateBehaviourCallback(IAnimBehaviourGoodChoreState p_Callback)
	{
		if (p_Callback == null)
			return;

		AnimStateBehaviourGoodChoreState behaviour = Animator.GetBehaviour<AnimStateBehaviourGoodChoreState>();
		if (behaviour != null)
			behaviour.m_Object = p_Callback;
	}

	public void SetStateBehaviourCallback(IAnimBehaviourBadChoreState p_Callback)
	{
		if (p_Callback == null)
			return;
		
		AnimStateBehaviourBadChoreState behaviour = Animator.GetBehaviour<AnimStateBehaviourBadChoreState>();
		if (behaviour != null)
			behaviour.m_Object = p_Callback;
	}

	public void SetStateBehaviourCallback(IAnimBehaviourStandGoodChoreState p_Callback)
	{
		if (p_Callback == null)
			return;
		
		AnimStateBehaviourStandGoodChoreState behaviour = Animator.GetBehaviour<AnimStateBehaviourStandGoodChoreState>();
		if (behaviour != null)
			behaviour.m_Object = p_Callback;
	}

	public void SetStateBehaviourCallback(IAnimBehaviourStandBadChoreState p_Callback)
	{
		if (p_Callback == null)
			return;
		
		AnimStateBehaviourStandBadChoreState behaviour = Animator.GetBehaviour<AnimStateBehaviourStandBadChoreState>();
		if (behaviour != null)
			behaviour.m_Object = p_Callback;
	}

	public void SetStateBehaviourCallback(IAnimBehaviourNeedWashState p_Callback)
	{
		if (p_Callback == null)
			return;
		
		AnimStateBehaviourNeedWashState behaviour = Animator.GetBehaviour<AnimStateBehaviourNeedWashState>();
		if (behaviour != null)
			behaviour.m_Object = p_Callback;
	}

	public void SetStateBehaviourCallback(IAnimBehaviourStandHindScratchEar p_Callback)
	{
		if (p_Callback == null)
			return;
		
		AnimStateBehaviourStandHindScratchEar behaviour = Animator.GetBehaviour<AnimStateBehaviourStandHindScratchEar>();
		if (behaviour != null)
			behaviour.m_Object = p_Callback;
	}

	public void SetStateBehaviourCallback(IAnimBehaviourCombChoreBadState p_Callback)
	{
		if (p_Callback == null)
			return;
		
		AnimStateBehaviourCombChoreBad behaviour = Animator.GetBehaviour<AnimStateBehaviourCombChoreBad>();
		if (behaviour != null)
			behaviour.m_Object = p_Callback;
	}

	public void SetStateBehaviourCallback(IAnimBehaviourBearShakeState p_Callback)
	{
		if (p_Callback == null)
			return;

		AnimStateBehaviourBearShakeState behaviour = Animator.GetBehaviour<AnimStateBehaviourBearShakeState>();
		if (behaviour != null)
			behaviour.m_Object = p_Callback;
	}

	// Use this for initialization
	void Start ()
	{
		// If several children share a trigger name, the last one in GetComponentsInChildren order
		// is kept.
		AmbientInteraction[] interactions = GetComponentsInChildren<AmbientInteraction>();

		for (int i = 0; i < interactions.Length; ++i)
			if (interactions[i].m_TriggerName == "AmbientInteraction")
				m_AmbientInteraction = interactions[i];
			else if (interactions[i].m_TriggerName == "OutfitChange")
				m_OutfitInteraction = interactions[i];
	}

	/// <summary>
	/// Empty here; the subclasses drive movement from it.
	/// </summary>
	public virtual void FixedUpdate()
	{
	}

	/// <summary>
	/// Goes through the virtual SetState, so subclass state handling also runs on a teleport.
	/// </summary>
	public virtual void Teleport(Vector3 p_Position, Quaternion p_Rotation)
	{
		transform.position = p_Position;
		transform.rotation = p_Rotation;
		SetState(eState.Idle);
	}

	public void GoToTarget(BezierSpline p_ApproachCurve, bool p_PlayArriveAnimation = true)
	{
		m_PlayArriveAnimation = p_PlayArriveAnimation;

		m_TargetsQueue.Clear();
		m_DistanceTravelled = 0.0f;
		m_TotalDistance = 0.0f;

		// Samples at t = i / 7: 0, 0.142…, up to 1. The float divisor keeps t from truncating to
		// 0.
		int count = 8;
		for (int i = 0; i < count; ++i)
		{
			TargetNode node = new TargetNode();
			float cTime = i / (count - 1.0f);
			node.m_Position = p_ApproachCurve.GetPoint(cTime);
			node.m_Direction = p_ApproachCurve.GetDirection(cTime).normalized;
			
			if (i == 0)
			{
				// Node 0 is never queued. The pet is placed on it facing the curve tangent, and
				// Teleport sets Idle before Walking is set here.
				Teleport(node.m_Position, Quaternion.LookRotation(node.m_Direction));
				m_CurrentTarget = node;
				
				SetState(eState.Walking);
			}
			else
			{
				// First actual target
				if (i == 1)
				{
					// Node 1 becomes the current target, with node 0 as the previous one. It is
					// also added to the queue below, so the queue holds nodes 1 to 7.
					node.m_DistanceFromLast = (node.m_Position - m_CurrentTarget.m_Position).magnitude;
					m_DistanceTravelled = 0.0f;
					m_TotalDistance += node.m_DistanceFromLast;

					m_PreviousTarget = m_CurrentTarget;
					m_CurrentTarget = node;
				}
				else
				{
					// Each later node measures its chord from the node queued just before it.
					// m_TotalDistance therefore ends as the sum of seven chords from node 0 to
					// node 7.
					node.m_DistanceFromLast = (node.m_Position - m_TargetsQueue[m_TargetsQueue.Count-1].m_Position).magnitude;
					m_TotalDistance += node.m_DistanceFromLast;

				}

				m_TargetsQueue.Add(node);
			}
		}
	}

	// Will start walking or stop dependent on if it's close enough to the target
	public void GoToTarget(GameObject inTarget)
	{
		// Measures full 3D distance, including height, from Position. Either way the current
		// target is moved to the object. Needs m_CurrentTarget from an earlier spline GoToTarget,
		// and leaves the queue and distance totals as they were.
		float dist = Vector3.Distance(Position, inTarget.transform.position);
		if (dist > m_TargetReachedDistance)
		{
			m_CurrentTarget.m_Position = inTarget.transform.position;
			SetState(eState.Walking);
		}
		else
		{
			m_CurrentTarget.m_Position = inTarget.transform.position;
			OnReachedTarget(true);
		}
	}

	// When it reaches a target
	public virtual void OnReachedTarget(bool inInformNavigationListeners = true)
	{
		SetState(eState.Idle);
		if (inInformNavigationListeners)
		{
			// Listeners are one-shot: each is told once, from a copy of the list cleared first, so
			// one that registers again or sends the pet on waits for the next stop.
			List<NavigationListener> listeners = new List<NavigationListener>(m_NextStopListeners);
			m_NextStopListeners.Clear();
			foreach (var listener in listeners)
			{
				listener.OnNavigationStop(gameObject);
			}
		}
	}

	// Add a listener to listen for the next stop this pet makes
	// if duplicates are not allowed, it will find an existing one and replace it
	public void AddNextStopListener(NavigationListener listener, bool addDuplicates = false)
	{
		// if no duplicates are allowed, check if this listener already exists
		if (!addDuplicates)
		{
			// Remove takes out only the first match, and the listener is then added again at the
			// end of the list. Copies added earlier with duplicates allowed stay in the list.
			m_NextStopListeners.Remove(listener);
		}

		// Add the listener
		m_NextStopListeners.Add(listener);
	}
}
