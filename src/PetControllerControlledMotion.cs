/*
 * Moves the pet by writing its transform directly in each physics step while it is Walking or
 * Stopping. Its heading is a blend of the tangents at the previous and current nodes, weighted by
 * how far along the segment the pet is. Ground speed follows m_Speed, which grows by
 * m_Acceleration until it reaches m_WalkingSpeed or 1. Stopping hands over to SlowToStop, which
 * calls OnReachedTarget once speed reaches zero; that may force the ambient interaction to play.
 * Teleport zeroes speed, rebinds the animator and resets bone attachments.
 */
using UnityEngine;

public class PetControllerControlledMotion : PetController
{
	/// <summary>
	/// World units per second at full speed, before m_SpeedModifier.
	/// </summary>
	public float m_GroundSpeed = 1.0f;
	
	/// <summary>
	/// Adds nothing to the base; no animator bools are set on state changes here.
	/// </summary>
	public override void SetState(eState p_NewState)
	{
		base.SetState(p_NewState);
	}
	
	public override void FixedUpdate()
	{
		switch (m_CurrentState)
		{
		case eState.Walking:
		case eState.Stopping:
			UpdateWalking();
			break;
		};
	}
	
	private void SlowToStop()
	{
		// Speed is clamped to 0..1, so OnReachedTarget fires once, on the frame speed reaches 0 or
		// at once when it is already 0.
		if (m_Speed > 0.0f)
		{
			// With speed 0.5, a deceleration of 0.1 and a step of 0.02 s, speed drops 0.002 per
			// step and reaches zero after 250 steps.
			m_Speed = Mathf.Clamp01(m_Speed - m_Deceleration * Time.deltaTime);
			Animator.SetFloat("Speed", m_Speed);
			
			if (m_Speed <= 0.0f)
			{
				m_Speed = 0.0f;
				OnReachedTarget();
			}
		}
		else
		{
			OnReachedTarget();
		}
	}
	
	private void UpdateWalking()
	{
		if (Animator == null)
			return;
		
		// Skip y axis
		Vector3 currentPosition = Position;
		// Heights are flattened so that slopes don't change distances or segment progress.
		currentPosition.y = 0.0f;
		Vector3 currentTargetPosition = m_CurrentTarget.m_Position;
		currentTargetPosition.y = 0.0f;
		
		// Calculate Direction based on bezier curve
		float distToTarget = (currentTargetPosition - currentPosition).magnitude;
		Vector3 previousTargetPosition = m_PreviousTarget.m_Position;
		previousTargetPosition.y = 0.0f;
		float distFromBezierStart = (currentPosition - previousTargetPosition).magnitude;

		Vector3 bezierDirection;
		float bezierLerpTime = 0.0f;
		// A zero-length segment would divide by zero, so progress stays at 0 and the previous
		// node's tangent is used. A segment 2 long with the pet 0.5 from its start gives 0.25.
		if (m_CurrentTarget.m_DistanceFromLast != 0.0f)
			bezierLerpTime = Mathf.Clamp01(distFromBezierStart / m_CurrentTarget.m_DistanceFromLast);
		else
			bezierLerpTime = 0.0f;


		bezierDirection.x = Mathf.Lerp(m_PreviousTarget.m_Direction.x, m_CurrentTarget.m_Direction.x, bezierLerpTime);
		bezierDirection.y = Mathf.Lerp(m_PreviousTarget.m_Direction.y, m_CurrentTarget.m_Direction.y, bezierLerpTime);
		bezierDirection.z = Mathf.Lerp(m_PreviousTarget.m_Direction.z, m_CurrentTarget.m_Direction.z, bezierLerpTime);


		Vector3 direction;
		// Opposite tangents can cancel to zero partway along a segment; the previous tangent then
		// stands in.
		if (bezierDirection.sqrMagnitude == 0.0f)
			direction = m_PreviousTarget.m_Direction;
		else
			direction = bezierDirection.normalized;
	
		//Debug Draw
		Vector3 position = Position; position.y += 1;
		Vector3 targetPosition = m_CurrentTarget.m_Position; targetPosition.y += 1;
		Debug.DrawLine(position, targetPosition, Color.green);
		Debug.DrawLine(position, position + Forward * 4, Color.blue);
		Debug.DrawLine(position, position + Right * 4, Color.red);
		
		//Handle Stopping, this is here for smooth stopping
		if (m_CurrentState == eState.Walking &&
		    m_TargetsQueue.Count == 0 &&
		    distToTarget <= m_TargetReachedDistance)
		{
			SetState (eState.Stopping);
			SlowToStop ();
		}
		else
		{
			//Check to initiate path switch
			if (m_TargetsQueue.Count > 0 &&
			    distToTarget <= m_TargetPathReachedDistance)
			{
				//Switch to next target
				m_PreviousTarget = m_CurrentTarget;
				m_CurrentTarget = m_TargetsQueue [0];
				m_TargetsQueue.RemoveAt (0);
			}

			//This is where the pet doesn't move over location because of animations
			float groundSpeed = Mathf.Clamp01(m_Speed / m_WalkingSpeed) * m_GroundSpeed;
			transform.forward = direction;
			Vector3 currentMoveVector = direction * groundSpeed * m_SpeedModifier * Time.deltaTime;

			m_DistanceTravelled += currentMoveVector.magnitude;

			// Starts stopping when the pet overruns the path, even if nodes are still queued.
			if (m_DistanceTravelled > m_TotalDistance + (m_TotalDistance * m_DistanceTravelledBuffer))
				SetState(eState.Stopping);

			transform.position += direction * groundSpeed * m_SpeedModifier * Time.deltaTime;

			if (m_CurrentState == eState.Stopping)
			{
				SlowToStop();
			}
			else
			if (m_Speed < m_WalkingSpeed)
			{
				m_Speed = Mathf.Clamp01(m_Speed + m_Acceleration*Time.deltaTime);
				Animator.SetFloat("Speed", m_Speed);
			}
		}

		Debug.DrawLine(m_CurrentTarget.m_Position, m_CurrentTarget.m_Position + new Vector3(1,2,1), Color.red);
		Debug.DrawLine(m_CurrentTarget.m_Position, m_CurrentTarget.m_Position + new Vector3(-1,2,-1), Color.red);
		Debug.DrawLine(m_CurrentTarget.m_Position, m_CurrentTarget.m_Position + new Vector3(1,2,-1), Color.red);
		Debug.DrawLine(m_CurrentTarget.m_Position, m_CurrentTarget.m_Position + new Vector3(-1,2,1), Color.red);
	}

	/// <summary>
	/// The arrive animation plays at most once per spline GoToTarget; any later stop leaves it off
	/// until the next call.
	/// </summary>
	public override void OnReachedTarget(bool inInformNavigationListeners = true)
	{
		base.OnReachedTarget(inInformNavigationListeners);
		// Trigger Naturally Idle
		if (m_PlayArriveAnimation && m_AmbientInteraction != null)
		{
			m_AmbientInteraction.ForcePlay();
		}
		m_PlayArriveAnimation = false;
	}

	public override void Teleport(Vector3 p_Position, Quaternion p_Rotation)
	{
		base.Teleport (p_Position, p_Rotation);
		
		if (Animator != null)
		{
			m_Speed = 0.0f;
			Animator.SetFloat("Speed", m_Speed);
			// Rebind resets the animator; the Speed value is written first.
			Animator.Rebind();
		}

		AnimationEventBoneAttachment[] attachments = GetComponentsInChildren<AnimationEventBoneAttachment>();
		for (int i = 0; i < attachments.Length; ++i)
			attachments[i].Reset();
	}
}
