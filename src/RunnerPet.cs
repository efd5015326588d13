/*
 * Moves and animates the runner pet through a state machine over ePetState. MoveTowards starts a
 * lane switch, JumpUp starts a jump and PlayGameOverAnimation starts a crash; Update then moves
 * the transform each frame according to the current state. When a switch or jump completes,
 * ResumeRunning resets the animations and calls the minigame's OnReturnedToRunning. The run and
 * lean clips share animation layer 1, and their weights are traded against each other as the pet
 * leans or jumps. Footstep and landing sounds fire once per cycle by watching the clips'
 * normalized time.
 */
using UnityEngine;
using System.Collections.Generic;

public class RunnerPet : MinigamePet<RunnerMain>
{
#region Member Variables

	/// <summary>
	/// Local x units per second during a lane switch.
	/// </summary>
	[Range(1.0f, 100.0f)]
	public float				m_MoveSpeed					= 40;
	[Range(0.1f, 5f)]
	public float				m_RunAnimationSpeedMultiplier	= 1.0f;
	[Range(1,200)]
	public float				m_JumpMaxHeight				= 8;
	[Range(0.5f, 5f)]
	public float				m_JumpDurationInSeconds		= 0.75f;

	public float				m_JumpAnimBlendInTime		= 0.5f;
	/// <summary>
	/// Fraction of the landing clip that plays before the feet touch down; the landing crossfade
	/// starts that much before the jump ends.
	/// </summary>
	public float				m_JumpLandingAnimContactTimePct = 0.4f;

	public float				m_FallSpeedWhenCrashingDuringJump = 30;

	public GameObject			m_AnimationGroupOverride;

	public List<AnimationClip>	m_CrashAnims				= new List<AnimationClip>();
	public float				m_JumpTiltMax				= 45;

	//flags
	public bool					m_ShowParticlesOnCrash		= true;

	public Vector3				m_PetPositionOffset = Vector3.zero;

	public AnimationClip		m_CanterRunAnim = null;
	public AnimationClip		m_CanterJumpAnim = null;
	public AnimationClip		m_CanterJumpLandAnim = null;
	public AnimationClip		m_CanterLeanLeftAnim = null;
	public AnimationClip		m_CanterLeanRightAnim = null;

	public AnimationCurve		m_LeanCurve = null;
	public AnimationCurve		m_JumpTiltCurve = null;

	public string m_PetParticlesBoneName		= "CAT_Head";
	public Vector3 m_PetParticlesOffset			= Vector3.zero;

	public bool m_UseFootStepSounds				= true;
	public float m_FootStepSoundTimePct			= .65f;
	public float m_LandJumpSoundTimePct			= .65f;

	public AudioClip m_FootStepSound			= null;
	public AudioClip m_LandJumpSound			= null;

	private float				m_CurrentJumpTime			= 0;
	private Vector3				m_TargetPosition;
	/// <summary>
	/// Absolute x distance at the start of a switch, used as the denominator for lean progress.
	/// </summary>
	private float				m_DistanceToTargetX; 

	private DodgeAndCollectMain<RunnerSettings>.eMoveDirection		m_MovingDirection;

	private ePetState			m_PetState;

	private float				m_LeanValue;
	private float				m_CurrentAnimSpeed;

	private ePetJumpAnimState	m_JumpAnimState;

	private float				m_JumpTiltCurveDuration;

	//particle systems
	private ParticleSystem		m_PetParticles;
	private Transform			m_PetParticlesBone;

	//foot step / jump sounds
	private bool				m_IsFootStepSoundReady		= false;
	private bool				m_IsLandJumpSoundReady		= false;
	private float				m_LastRunAnimTimePct	= 0.0f;
#endregion

#region Unity Functions

	public override void InitCharacter(IMiniGame inMiniGame)
	{
		base.InitCharacter(inMiniGame);
		
		m_PetInstance.transform.localPosition += m_PetPositionOffset;

		// The run and lean clips are dereferenced by name, so all of them must be assigned.
		// Putting them on layer 1 and syncing that layer keeps the lean clips in step with the run
		// cycle as weights shift.
		m_PetAnimation[m_CanterRunAnim.name].layer = 1;
		m_PetAnimation[m_CanterLeanLeftAnim.name].layer = 1;
		m_PetAnimation[m_CanterLeanRightAnim.name].layer = 1;
		m_PetAnimation.SyncLayer(1);


		if(m_JumpTiltCurve != null)
		{
			// The tilt curve's length in time is taken from its last key; tilt is only applied
			// while the jump's time fraction is within it.
			m_JumpTiltCurveDuration = m_JumpTiltCurve[m_JumpTiltCurve.length - 1].time;
		}

		if(m_CanterRunAnim)
		{
			m_PetAnimation.Play(m_CanterRunAnim.name);
		}

		m_PetAnimation[m_CanterLeanLeftAnim.name].enabled = true;
		m_PetAnimation[m_CanterLeanRightAnim.name].enabled = true;

		SetAnimationSpeed(1.0f);

		m_PetState = ePetState.Running;
		m_IsFootStepSoundReady = true;
		m_LastRunAnimTimePct = 0.0f;
	}

	void Update()
	{
		if(m_PetInstance == null)
		{
			return;
		}

		// Works on a copy of the position and writes it back at the end, after the y value is
		// clamped to the ground.
		Vector3 inOutPos = transform.localPosition;

		if(m_PetState == ePetState.Running)
		{
			UpdateFootStepSounds();
		}
		else if(m_PetState == ePetState.SwitchingLanes)
		{
			UpdateFootStepSounds();

			if(m_MovingDirection == DodgeAndCollectMain<RunnerSettings>.eMoveDirection.Right)
			{
				inOutPos.x += m_MoveSpeed	* Time.deltaTime;

				// Lean progress is the fraction of the distance already covered: with a distance
				// of 1.6 and 0.4 moved, remaining is 0.75 and the lean is 0.25.
				float remainingFraction = Mathf.Abs(m_TargetPosition.x - inOutPos.x)/ m_DistanceToTargetX;
				m_LeanValue = 1.0f - remainingFraction;

				float lean = m_LeanCurve.Evaluate(m_LeanValue);

				m_PetAnimation[m_CanterLeanRightAnim.name].weight	= lean;
				m_PetAnimation[m_CanterRunAnim.name].weight			= 1.0f - lean;

				//have we gone too far?
				if(inOutPos.x >= m_TargetPosition.x)
				{
					inOutPos.x = m_TargetPosition.x;
					OnReachedTarget();
				}
			}
			else if(m_MovingDirection == DodgeAndCollectMain<RunnerSettings>.eMoveDirection.Left)
			{
				inOutPos.x -= m_MoveSpeed	* Time.deltaTime;

				float remainingFraction = Mathf.Abs(m_TargetPosition.x - inOutPos.x) / m_DistanceToTargetX;
				m_LeanValue = 1.0f - remainingFraction;

				float lean = m_LeanCurve.Evaluate(m_LeanValue);

				m_PetAnimation[m_CanterLeanLeftAnim.name].weight	= lean;
				m_PetAnimation[m_CanterRunAnim.name].weight			= 1.0f - lean;

				//have we gone too far?
				if(inOutPos.x <= m_TargetPosition.x)
				{
					inOutPos.x = m_TargetPosition.x;
					OnReachedTarget();
				}
			}	
		}
		else if(m_PetState == ePetState.Jumping)
		{
			m_CurrentJumpTime += Time.deltaTime;

			//Get the jump curve
			float timePct = m_CurrentJumpTime / m_JumpDurationInSeconds;

			// t − t² is 0 at t=0 and t=1 and peaks at 0.25 at t=0.5; multiplying by 4 makes the
			// peak equal m_JumpMaxHeight. With 8, t=0.25 gives 6 and t=0.5 gives 8. Past t=1 the
			// value goes negative and is clamped to 0 below.
			float currentJumpHeight = -(timePct * timePct) + timePct;

			inOutPos.y = currentJumpHeight * 4.0f * m_JumpMaxHeight;

			//play our jump tilt animation
			if(m_JumpTiltCurve != null && timePct <= m_JumpTiltCurveDuration)
			{
				float jumpTilt = m_JumpTiltCurve.Evaluate(timePct);
				jumpTilt *= m_JumpTiltMax;

				transform.localRotation = Quaternion.identity;
				transform.Rotate(jumpTilt, 0.0f, 0.0f);
			}

			if(m_JumpAnimState == ePetJumpAnimState.None)
			{
				m_PetAnimation[m_CanterJumpAnim.name].enabled = true;

				//calculate the amount of time we want the animation to take based on the length of the jump
				m_PetAnimation[m_CanterJumpAnim.name].speed = 1.0f/(m_JumpDurationInSeconds/m_PetAnimation[m_CanterJumpAnim.name].length);
				m_JumpAnimState = ePetJumpAnimState.BlendingIn;
			}

			if(m_JumpAnimState == ePetJumpAnimState.BlendingIn)
			{
				// Cross-fades linearly from run to jump over the blend time; with a 0.5 s blend,
				// at 0.25 s both weights are 0.5.
				float jumpAnimWeight = m_CurrentJumpTime / m_JumpAnimBlendInTime;

				m_PetAnimation[m_CanterJumpAnim.name].weight = jumpAnimWeight;
				m_PetAnimation[m_CanterRunAnim.name].weight = 1.0f - jumpAnimWeight;

				if(m_CurrentJumpTime > m_JumpAnimBlendInTime)
				{
					m_PetAnimation[m_CanterJumpAnim.name].weight = 1.0f;
					m_PetAnimation[m_CanterRunAnim.name].weight = 0.0f;
					m_JumpAnimState = ePetJumpAnimState.Looping;
				}
			}

			if(m_JumpAnimState == ePetJumpAnimState.Looping)
			{
				// Contact time is in seconds at the current speed; for example, a 1 s landing clip
				// at speed 1 with 0.4 starts landing 0.4 s before the jump's end.
				float jumpLandingContactTime = (m_PetAnimation[m_CanterJumpLandAnim.name].length / m_CurrentAnimSpeed) * m_JumpLandingAnimContactTimePct;

				if(m_CurrentJumpTime > (m_JumpDurationInSeconds - jumpLandingContactTime))
				{
					m_PetAnimation[m_CanterJumpLandAnim.name].speed = m_CurrentAnimSpeed;
					m_PetAnimation.CrossFade(m_CanterJumpLandAnim.name, 0.1f);
					m_IsLandJumpSoundReady = true;
					m_JumpAnimState = ePetJumpAnimState.BlendingOut;
				}
			}

			if(m_JumpAnimState == ePetJumpAnimState.BlendingOut)
			{
				if(m_IsLandJumpSoundReady && m_PetAnimation[m_CanterJumpLandAnim.name].normalizedTime > m_LandJumpSoundTimePct)
				{
					if(m_LandJumpSound != null)
					{
						NGUITools.PlaySound(m_LandJumpSound, m_MiniGame.miniGameSettings.m_Volume, m_MiniGame.miniGameSettings.m_Pitch);
					}

					m_IsLandJumpSoundReady = false;
				}

				// The jump finishes once the landing clip's state is disabled; the run and lean
				// clips restart from time 0 so running resumes at the start of its cycle.
				if(m_PetAnimation[m_CanterJumpLandAnim.name].enabled == false)
				{
					m_PetAnimation[m_CanterRunAnim.name].time		= 0.0f;
					m_PetAnimation[m_CanterLeanLeftAnim.name].time	= 0.0f;
					m_PetAnimation[m_CanterLeanRightAnim.name].time	= 0.0f;

					ResumeRunning();
				}
			}

		}
		else if(m_PetState == ePetState.GameOver)
		{
			// A crash in mid-air drops the pet at a fixed speed until the ground clamp below stops
			// it.
			if(inOutPos.y > 0.0f)
			{
				inOutPos.y -= m_FallSpeedWhenCrashingDuringJump * Time.deltaTime;
			}

			//reset our rotation
			transform.localRotation = Quaternion.identity;

			if(m_ShowParticlesOnCrash)
			{
				//update the position of the particle system
				m_PetParticles.transform.position = m_PetParticlesBone.transform.position + m_PetParticlesOffset;
			}
		}

		if(inOutPos.y <= 0.0f)
		{
			inOutPos.y = 0.0f;
		}

		transform.localPosition = inOutPos;
	}

#endregion

#region Audio System Controls

	private void UpdateFootStepSounds()
	{
		if(!m_UseFootStepSounds || m_FootStepSound == null || m_MiniGame.IsPaused)
		{
			return;
		}

		float normTime = m_PetAnimation[m_CanterRunAnim.name].normalizedTime;

		// Looping clips let normalizedTime grow past 1, and the modulo by its integer part keeps
		// only the fraction; 2.3 becomes 0.3.
		float normTimePct = (normTime>1.0f) ? normTime%(int)normTime : normTime;

		// Plays once when the cycle passes the threshold, then re-arms when the fraction wraps
		// below the previous frame's value. With 0.65, it plays at about 0.66 and re-arms on a
		// step such as 0.95 to 0.05.
		if(normTimePct >= m_FootStepSoundTimePct && m_IsFootStepSoundReady)
		{
			NGUITools.PlaySound(m_FootStepSound, m_MiniGame.miniGameSettings.m_Volume, m_MiniGame.miniGameSettings.m_Pitch);
			m_IsFootStepSoundReady = false;
		}
		else if(normTimePct < m_LastRunAnimTimePct)
		{
			m_IsFootStepSoundReady = true;
		}

		m_LastRunAnimTimePct = normTimePct;


	}

#endregion

#region Action Controls

	public void SetAnimationSpeed(float inSpeed)
	{
		// m_CurrentAnimSpeed is also used for the landing clip, so the landing matches the run
		// tempo.
		m_CurrentAnimSpeed = inSpeed * m_RunAnimationSpeedMultiplier;
		m_PetAnimation[m_CanterRunAnim.name].speed			= m_CurrentAnimSpeed;
		m_PetAnimation[m_CanterLeanLeftAnim.name].speed		= m_CurrentAnimSpeed;
		m_PetAnimation[m_CanterLeanRightAnim.name].speed	= m_CurrentAnimSpeed;
	}

	//put the pet back into running mode
	public void ResumeRunning()
	{
		// ResumeDefaultState leaves the state at Default, which is overwritten with Running; the
		// minigame is told afterwards so any queued swipe sees a pet that is running again.
		ResumeDefaultState();
		m_PetState = ePetState.Running;

		m_MiniGame.OnReturnedToRunning();
	}

	public override void ResumeDefaultState()
	{
		m_LeanValue = 0.0f;
		m_CurrentJumpTime = 0.0f;

		//reset our rotation
		transform.localRotation = Quaternion.identity;

		m_PetAnimation[m_CanterJumpAnim.name].enabled = false;
		m_PetAnimation[m_CanterJumpLandAnim.name].enabled = false;
		
		foreach(AnimationClip anim in m_CrashAnims)
		{
			m_PetAnimation[anim.name].enabled = false;
		}

		m_PetAnimation[m_CanterRunAnim.name].enabled	= true;
		m_PetAnimation[m_CanterLeanLeftAnim.name].enabled	= true;
		m_PetAnimation[m_CanterLeanRightAnim.name].enabled	= true;

		// m_LeanValue was zeroed above, so this restores full run weight and zero lean weight.
		m_PetAnimation[m_CanterRunAnim.name].weight		= 1.0f - m_LeanValue;
		m_PetAnimation[m_CanterLeanLeftAnim.name].weight	= m_LeanValue;
		m_PetAnimation[m_CanterLeanRightAnim.name].weight	= m_LeanValue;

		m_PetState							= ePetState.Default;
		m_JumpAnimState						= ePetJumpAnimState.None;

	}
	//we've reached our target position, put us back into running mode
	private void OnReachedTarget()
	{
		ResumeRunning();
	}

	public override void MoveTowards(Vector3 inTargetPosition)
	{
		base.MoveTowards(inTargetPosition);

		m_TargetPosition = inTargetPosition;
		

		// The sign of the offset picks the direction, and the opposite lean clip is stopped. A
		// zero offset leaves the state unchanged. Because the distance is measured from the
		// current x, a new target mid-switch restarts the lean from there.
		float xOffset			= m_TargetPosition.x - transform.localPosition.x;
		m_DistanceToTargetX		= Mathf.Abs(xOffset);

		if(xOffset > 0.0f)
		{
			m_MovingDirection = DodgeAndCollectMain<RunnerSettings>.eMoveDirection.Right;
			m_PetAnimation.Stop(m_CanterLeanLeftAnim.name);

			m_PetAnimation[m_CanterLeanRightAnim.name].weight = 0.0f;
			m_PetAnimation[m_CanterLeanRightAnim.name].enabled = true;

			m_LeanValue = 0.0f;
			m_PetState = ePetState.SwitchingLanes;
		}
		else if(xOffset < 0.0f)
		{
			m_MovingDirection = DodgeAndCollectMain<RunnerSettings>.eMoveDirection.Left;
			m_PetAnimation.Stop(m_CanterLeanRightAnim.name);
			
			m_PetAnimation[m_CanterLeanLeftAnim.name].weight = 0.0f;
			m_PetAnimation[m_CanterLeanLeftAnim.name].enabled = true;

			m_LeanValue = 0.0f;
			m_PetState = ePetState.SwitchingLanes;
		}
		else
		{
			//do nothing, we're already there! 
		}
	}

	public void JumpUp()
	{
		// A repeat call while jumping is ignored; any other state, including a lane switch in
		// progress, is replaced by the jump.
		if(m_PetState != ePetState.Jumping)
		{
			m_PetState = ePetState.Jumping;
			m_JumpAnimState = ePetJumpAnimState.None;
		}
	}

	public override bool IsInDefaultState()
	{
		return (m_PetState == ePetState.Default);
	}

	public bool IsJumping()
	{
		return (m_PetState == ePetState.Jumping);
	}

	public bool IsSwitchingLanes()
	{
		return (m_PetState == ePetState.SwitchingLanes);
	}

	public override void CleanUpCharacter()
	{
		m_PetAnimation.Stop();

		ResumeDefaultState();

		//stop our particle systems
		if(m_ShowParticlesOnCrash && m_PetParticles != null)
		{
			m_PetParticles.Stop();
		}
	}

#endregion

#region Retrieval Functions

	/// <summary>
	/// Picks a random crash clip (the Range upper bound is exclusive, so every index can be chosen)
	/// and returns its length so the caller can wait for it; returns 0 when the list is empty.
	/// </summary>
	public override float	PlayGameOverAnimation()
	{
		//fetch the particle system
		if(m_ShowParticlesOnCrash)
		{
			m_PetParticles			= GetComponentInChildren<ParticleSystem>();
			m_PetParticlesBone		= LucidStaticUtils.SearchHierarchyForBone(m_PetInstance.transform, m_PetParticlesBoneName);

			//start the system
			m_PetParticles.Play();
		}

		//then play our animation
		m_PetState = ePetState.GameOver;

		if(m_CrashAnims.Count > 0)
		{
			//fade out our running animation
			m_PetAnimation[m_CanterRunAnim.name].weight			= 0.0f;
			m_PetAnimation[m_CanterLeanLeftAnim.name].weight	= 0.0f;
			m_PetAnimation[m_CanterLeanRightAnim.name].weight	= 0.0f;

			m_PetAnimation[m_CanterLeanLeftAnim.name].enabled	= false;
			m_PetAnimation[m_CanterLeanRightAnim.name].enabled	= false;


			//fetch a random animation
			AnimationClip anim		= m_CrashAnims[UnityEngine.Random.Range(0, m_CrashAnims.Count)];
			m_PetAnimation[anim.name].time = 0.0f;
			m_PetAnimation.CrossFade(anim.name, 0.2f);

			return anim.length;
		}
		else
		{
			//no animations in the list, just return 0
			return 0.0f;
		}
	}

	public override float	PlayIntroAnimation()
	{
		// Update has no branch for Intro, so in this state only the ground clamp touches the
		// position.
		m_PetState = ePetState.Intro;
		return base.PlayIntroAnimation();
	}

#endregion

#region Internal Types

	public enum ePetJumpAnimState
	{
		None,
		BlendingIn,
		Looping,
		BlendingOut
	}

	public enum ePetState
	{ 
		Default = 0,
		Running,
		SwitchingLanes,
		Jumping,
		GameOver,
		Intro
	}

#endregion

}
