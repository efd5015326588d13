/*
 * Final lane piece that plays an end sequence. When a runner enters, a timer starts and advances
 * each frame. The timer drives the camera along the piece's curve plus a height offset. The door
 * closes and the chaser stops at set progress points. Spawn reset clears the timer, the flags and
 * the door pose, so a pooled piece can play again.
 */
using UnityEngine;

public sealed class RunnerJigsawEndPiece : RunnerJigsawPiece 
{
	public AnimationCurve m_CameraAnimation = AnimationCurve.Linear( 0.0F, 0.0F, 1.0F, 0.0F );
	public AnimationCurve m_CameraHeightAnimation = AnimationCurve.Linear( 0.0F, 0.0F, 1.0F, 0.0F );
	/// <summary>
	/// This value and the door slam point are compared with a runner's lastEvaluatedt on a 0 to 1
	/// scale.
	/// </summary>
	[Range(0.0F, 1.0F)][SerializeField] private float m_BearEndPoint;
	[SerializeField] private Shake.C_ShakeInfo m_DoorSlamShake;
	[SerializeField] private AudioVariationAsset m_DoorSlamAudio;
	[Range(0.0F, 1.0F)][SerializeField] private float m_DoorSlamPoint;

	[SerializeField] private Animation m_DoorAnimation;

	private bool m_PlayedDoorAnim		= false;
	private float m_SequenceTime		= 0.0F;
	private float m_AnimationT			= 0.0F;
	private bool m_IsPlaying			= false;

	public bool finished
	{ 
		get{ return m_AnimationT >= m_SequenceTime; }
	}

	public float bearEndPoint
	{
		get{ return m_BearEndPoint; }
	}

	protected override void Awake()
	{
		base.Awake();

		//Find the longest sequence
		float camAnimTime 		= m_CameraAnimation.keys[ m_CameraAnimation.length - 1 ].time;
		float camHeightAnimTime = m_CameraHeightAnimation.keys[ m_CameraHeightAnimation.length - 1 ].time;
		// The sequence length is the later of the two curves' last key times; for example, 2.0 and
		// 3.5 give 3.5. Each curve needs at least one key.
		m_SequenceTime = camAnimTime > camHeightAnimTime ? camAnimTime : camHeightAnimTime;
	}

	public override void OnEnter( RunnerJigsawMain.RunnerData p_Player )
	{
		// Only the first entry restarts the timer, so later runners entering do not reset it.
		if( !m_IsPlaying )
		{
			m_IsPlaying = true;
			m_AnimationT = 0.0F;
		}

		// A follower character runner drops its target character at the end piece.
		if( p_Player.isFollower && p_Player.isCharacter )
		{
			p_Player.m_TargetCharacter = null;
		}
	}

	public override void OnUpdate( RunnerJigsawMain.RunnerData p_Player )
	{
		switch( p_Player.m_RunnerType )
		{
			case RunnerJigsawMain.ERunnerType.Player:
			{
				// The door plays once per spawn. The flag is set even without an animation, and
				// OnDoorClose is timed to the clip's length.
				if( !m_PlayedDoorAnim && p_Player.lastEvaluatedt >= m_DoorSlamPoint )
				{
					if( m_DoorAnimation != null )
					{
						Invoke( "OnDoorClose", m_DoorAnimation.clip.length );
						m_DoorAnimation.Play();

						if( m_DoorSlamAudio != null )
						{
							m_DoorSlamAudio.Play();
						}
					}
					m_PlayedDoorAnim = true;
				}
				break;
			}
			case RunnerJigsawMain.ERunnerType.Chaser:
			{
				// The Epsilon tolerance lets the chaser stop at, or just before, the end point.
				if( p_Player.lastEvaluatedt >= m_BearEndPoint - Mathf.Epsilon )
				{
					p_Player.m_Character.SetSpeed( 0.0F );
					p_Player.m_AllowUpdate = false;
				}
				break;
			}
		}
	}

	protected override void OnSpawnReset()
	{
		base.OnSpawnReset();

		m_IsPlaying = false;
		m_PlayedDoorAnim = false;
		m_AnimationT = 0.0F;

		ResetDoorAnim();
	}

	public Vector3 GetCameraPosition()
	{
		Vector3 t_Position = Vector3.zero;

		// The camera curve maps the timer to a parameter on the piece's curve, and the height
		// curve then adds a vertical offset.
		t_Position = curve.Evaluate( m_CameraAnimation.Evaluate( m_AnimationT ) );
		t_Position.y += m_CameraHeightAnimation.Evaluate( m_AnimationT );

		return t_Position;
	}

	private void Update()
	{
		if( m_IsPlaying )
		{
			// The timer advances only after OnEnter, by frame time, so finished compares it
			// against curve key times.
			m_AnimationT += Time.deltaTime;
		}
	}

	private void OnDoorClose()
	{
		Shake t_Shaker = Camera.main.GetComponent( typeof(Shake) ) as Shake;

		if( t_Shaker != null )
		{
			t_Shaker.Play( m_DoorSlamShake, false );
		}
	}

	private void ResetDoorAnim()
	{
		if( m_DoorAnimation != null )
		{
			// Samples the clip at time zero with full weight so the door takes its starting pose,
			// then Stop leaves it posed there.
			string clipName		= m_DoorAnimation.clip.name;
			AnimationState state= m_DoorAnimation[ clipName ];
			state.time			= 0.0F;
			state.normalizedTime= 0.0F;
			state.enabled		= true;
			state.weight		= 1.0F;
			m_DoorAnimation.Sample();
			m_DoorAnimation.Stop();
		}
	}
}
