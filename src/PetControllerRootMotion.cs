/*
 * Follows the same path as the base class, but leaves the moving to animator root motion on a
 * separate Target object. Position, rotation and axes are all read from Target, so Target must be
 * assigned first. Steering nudges the animator's "Direction" float toward the side the desired
 * heading lies on. Distance travelled is measured from Target's actual movement between steps.
 * SetState also sets the sit and stand bools.
 */
using UnityEngine;

public class PetControllerRootMotion : PetController
{
	public override Vector3 Position
	{
		get { return Target.transform.position; }
	}

	public override Quaternion Rotation
	{
		get { return Target.transform.rotation; }
	}
	
	public override Vector3 Forward
	{
		get { return Target.transform.forward; }
	}

	public override Vector3 Right
	{
		get { return Target.transform.right; }
	}

	/// <summary>
	/// Target's position at the last step. Teleport sets it so the first measured step does not
	/// start from a stale value.
	/// </summary>
	private Vector3 m_PreviousPosition;

	/// <summary>
	/// Idle and Stopping leave the two bools as they were.
	/// </summary>
	public override void SetState(eState p_NewState)
	{
		base.SetState(p_NewState);
		switch(p_NewState)
		{
			case eState.Sitting:
				if (Animator != null)
				{
					Animator.SetBool("Sit", true);
					Animator.SetBool("StandOnHind", false);
				}
				break;
			case eState.Standing:
				if (Animator != null)
				{
					Animator.SetBool("Sit", false);
					Animator.SetBool("StandOnHind", true);
				}
				break;
			case eState.Walking:
				if (Animator != null)
				{
					Animator.SetBool("Sit", false);
					Animator.SetBool("StandOnHind", false);
				}
				break;
		}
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
		if (m_Speed > 0.0f)
		{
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
			// A pet already at rest has reached the target at once.
			OnReachedTarget();
		}
	}

	private void UpdateWalking()
	{
		if (Animator == null)
			return;
		
		// Skip y axis
		Vector3 currentPosition = Position;
		currentPosition.y = 0.0f;
		Vector3 currentTargetPosition = m_CurrentTarget.m_Position;
		currentTargetPosition.y = 0.0f;
	
		// Calculate Direction based on bezier curve
		float distToTarget = (currentTargetPosition - currentPosition).magnitude;
		Vector3 previousTargetPosition = m_PreviousTarget.m_Position;
		previousTargetPosition.y = 0.0f;
		float distFromBezierStart = (currentPosition - previousTargetPosition).magnitude;
		// With a segment 2 long and the pet 0.5 from its start, progress is 0.25.
		float bezierLerpTime = Mathf.Clamp01(distFromBezierStart / m_CurrentTarget.m_DistanceFromLast);
		
		Vector3 bezierDirection;
		bezierDirection.x = Mathf.Lerp(m_PreviousTarget.m_Direction.x, m_CurrentTarget.m_Direction.x, bezierLerpTime);
		bezierDirection.y = Mathf.Lerp(m_PreviousTarget.m_Direction.y, m_CurrentTarget.m_Direction.y, bezierLerpTime);
		bezierDirection.z = Mathf.Lerp(m_PreviousTarget.m_Direction.z, m_CurrentTarget.m_Direction.z, bezierLerpTime);

		
		Vector3 direction = bezierDirection.normalized;

		//Debug Draw
		Vector3 position = Position; position.y += 1;
		Vector3 targetPosition = m_CurrentTarget.m_Position; targetPosition.y += 1;
		Debug.DrawLine(position, targetPosition, Color.green);
		Debug.DrawLine(position, position + Forward * 4, Color.blue);
		Debug.DrawLine(position, position + Right * 4, Color.red);

		//Handle Stopping, this is here for smooth stopping
		float animDirection = Animator.GetFloat("Direction");
		// Runs in Stopping as well as Walking, so SlowToStop is reached here every step while the
		// pet is within range of the last node.
		if (m_TargetsQueue.Count == 0 &&
			distToTarget <= m_TargetReachedDistance)
		{
			SetState(eState.Stopping);
			SlowToStop();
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

			//Check steering between right and left
			float inputRight = 0.0f;

			// The sign of this dot product picks the turn side; an exact 0 leaves Direction
			// unchanged.
			float rightToPosition = Vector3.Dot (Right, direction);
			if (rightToPosition < 0)
			{
				inputRight = -1.0f;
			}
			else 
			if (rightToPosition > 0)
			{
				inputRight = 1.0f;
			}

			// Changes by m_TurnRate per second. At the default 0.1, going from 0 to full 1 takes
			// 10 seconds.
			animDirection = Mathf.Clamp(animDirection + inputRight * m_TurnRate * Time.deltaTime, -1.0f, 1.0f);
			Animator.SetFloat("Direction", animDirection);

			// Counts the movement the animation actually produced, not a planned step.
			m_DistanceTravelled += (Position - m_PreviousPosition).magnitude;

			if (m_DistanceTravelled > m_TotalDistance + (m_TotalDistance * m_DistanceTravelledBuffer))
				SetState(eState.Stopping);
			
			m_PreviousPosition = Position;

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
	/// Moves both this transform, through base, and Target, so the two start together. It also
	/// zeroes the Direction and Speed parameters before rebinding.
	/// </summary>
	public override void Teleport(Vector3 p_Position, Quaternion p_Rotation)
	{
		base.Teleport (p_Position, p_Rotation);

		Target.transform.position = p_Position;
		Target.transform.rotation = p_Rotation;
		m_PreviousPosition = p_Position;
		
		if (Animator != null)
		{
			Animator.SetFloat("Direction", 0.0f);
			m_Speed = 0.0f;
			Animator.SetFloat("Speed", m_Speed);
			Animator.Rebind();
		}
	}
}
