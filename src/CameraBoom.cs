/*
 * Moves and turns the camera's GameObject each late frame to trail a target transform, either from
 * a fixed offset behind it or circling it at a time-driven angle. LateUpdate calls UpdatePosition
 * then UpdateRotation, so the look rotation is computed from the position just set. Awake stores
 * the inspector values as defaults that ResetToDefaults reapplies through ApplySettings. SetTarget
 * and ApplySettings both disable the component when given no target, and both can snap the boom
 * into place at once.
 */
using UnityEngine;

public sealed class CameraBoom : MonoBehaviour
{
	public enum EBoomType
	{
		Follow, 
		Orbit,
	}

	[System.Serializable]
	public class Settings
	{
		public EBoomType m_BoomType;
		public  Transform m_Target;
		public  float m_Height = 1.7f;
		public  float m_DistanceFromTarget = 5f;
		public  float m_CameraRotationSpeed = 15f;
		public  float m_CameraMovementSpeed = 10f;
		public  Vector3 m_TargetOffset = Vector3.zero;
		public bool m_bShouldUseTargetTransformPosition = true;
	};


	//**********************************************************************
	// Fields
	//**********************************************************************
	
	[SerializeField]  private EBoomType m_BoomType;
	[SerializeField]  private Vector3 m_TargetOffset = Vector3.zero;
	[SerializeField]  private float m_BoomHeight = 1.7f;
	[SerializeField]  private float m_BoomDistance = 5f;
	[SerializeField]  private float m_CameraRotationSpeed = 1f;
	[SerializeField]  private float m_CameraMovementSpeed = 1f;
	/// <summary>
	/// Radians added to the orbit angle per second; at 0.1 one full circle takes about 62.8
	/// seconds.
	/// </summary>
	[SerializeField]  private float m_CameraOrbitRate = 0.1f;
	[SerializeField]  private bool m_bSnapToTarget;
	[SerializeField]  private bool m_bSnapLookAtTarget;
    [SerializeField]  private Transform m_TargetTransform;
	[SerializeField]  private bool m_UseTargetTransformPosition;

	/// <summary>
	/// Boom position used instead of a target-relative one when m_UseTargetTransformPosition is
	/// false; only SetTarget(Vector3) writes it.
	/// </summary>
	private Vector3 m_TargetPosition;
	
	//Components
	private Transform m_Transform;
	
	private Settings m_DefaultSettings;
	private float m_OrbitTime = 0f;

	//**********************************************************************
	// Properties
	//**********************************************************************
	
	public Vector3 targetPosition
	{
		get
		{
			return m_TargetPosition;
		}
	}

	public float distance
	{
		get { return m_BoomDistance; }
		set { m_BoomDistance = value; }
	}

	public float height
	{
		get { return m_BoomHeight; }
		set { m_BoomHeight = value; }
	}
	
	public Vector3 targetOffset
	{
		get { return m_TargetOffset; }
		set { m_TargetOffset = value; }
	}
	
	//**********************************************************************
	// Methods
	//**********************************************************************

	#region Monobehaivor Functions

	private void Awake()
	{		
		m_Transform = transform;

		// Snapshot of the inspector values taken at start-up, so ResetToDefaults can restore that
		// configuration after ApplySettings has changed the fields.
		m_DefaultSettings = new Settings();
		m_DefaultSettings.m_TargetOffset = m_TargetOffset;
		m_DefaultSettings.m_Height = m_BoomHeight;
		m_DefaultSettings.m_DistanceFromTarget = m_BoomDistance;
		m_DefaultSettings.m_CameraRotationSpeed = m_CameraRotationSpeed;
		m_DefaultSettings.m_CameraMovementSpeed = m_CameraMovementSpeed;
		m_DefaultSettings.m_Target = m_TargetTransform;
		m_DefaultSettings.m_bShouldUseTargetTransformPosition = m_UseTargetTransformPosition;

		
		SetTarget(m_TargetTransform, m_UseTargetTransformPosition);
	}	

	private void LateUpdate()
	{
		if( m_TargetTransform != null )
		{
			UpdatePosition(m_bSnapToTarget); 
			UpdateRotation(m_bSnapLookAtTarget);
		}

		if (m_BoomType == EBoomType.Orbit)
		{
			m_OrbitTime += Time.deltaTime * m_CameraOrbitRate;
		}
    }

	#endregion //MonoBehaivor Functions

	#region Private Functions

	/// <summary>
	/// Updates the position of the boom.
	/// </summary>
	/// <param name='bSnap'>
	/// A flag to set the boom position immediately.
	/// </param>
	private void UpdatePosition(bool bSnap)
	{
		Vector3 boomPosition = m_TargetPosition;

		if(m_UseTargetTransformPosition)
		{
			Vector3 relativeBoomPosition = Vector3.zero;
			
			if( m_BoomType == EBoomType.Follow )
			{
				// TransformPoint applies the target's rotation and scale to the local offset (0,
				// height, -distance); subtracting the target's position leaves that offset in
				// world space, so the boom sits above and behind the way the target faces.
				relativeBoomPosition = 
					m_TargetTransform.TransformPoint( new Vector3( 0f, m_BoomHeight, -m_BoomDistance) )
						- m_TargetTransform.position;
			}
			else
			{
				// Orbit ignores the target's rotation: the local offset (-distance, height,
				// -distance) is turned about the vertical axis toward (cos t, 0, sin t). With
				// distance 5 and height 1.7 the boom stays 1.7 up and about 7.07 away horizontally
				// at every angle.
				Quaternion rotation = Quaternion.LookRotation( new Vector3( Mathf.Cos( m_OrbitTime ), 0, Mathf.Sin( m_OrbitTime ) ) );
				Matrix4x4 matrix = Matrix4x4.TRS( Vector3.zero, rotation, Vector3.one );
				
				relativeBoomPosition =  matrix.MultiplyPoint( new Vector3( -m_BoomDistance, m_BoomHeight, -m_BoomDistance ) );
			}
			
			boomPosition = m_TargetTransform.transform.position + relativeBoomPosition;
		}

		// A speed below Epsilon, such as 0, means the boom is placed directly rather than never
		// moving.
		if( bSnap || m_CameraMovementSpeed < Mathf.Epsilon)
		{
			m_Transform.position = boomPosition;
		}
		else
		{
			// Frame-rate dependent smoothing: with speed 10 and a 0.016 s frame the boom covers
			// 16% of the remaining gap; once speed times deltaTime reaches 1 the clamped Lerp
			// lands on the goal.
			m_Transform.position = Vector3.Lerp( m_Transform.position, boomPosition, Time.deltaTime * m_CameraMovementSpeed );
		}
	}

	/// <summary>
	/// Updates the rotation of the boom.
	/// </summary>
	/// <param name='bSnap'>
	/// A flag to set the boom rotation immediately.
	/// </param>
	private void UpdateRotation(bool bSnap)
	{
		Vector3 targetPosition = m_TargetTransform.position + m_TargetOffset;
		
		// The rotation faces the target's position plus m_TargetOffset and always reads the target
		// transform, even when the boom position comes from m_TargetPosition.
		Quaternion lookAtRotation = Quaternion.LookRotation(targetPosition - m_Transform.position);
		if( bSnap || m_CameraRotationSpeed < Mathf.Epsilon)
		{
			m_Transform.rotation = lookAtRotation;
		}
		else
		{
			// RotateTowards limits the turn to speed degrees per second, so the inspector default
			// of 1 turns far slower than the Settings default of 15.
			m_Transform.rotation = Quaternion.RotateTowards(m_Transform.rotation, lookAtRotation , Time.deltaTime * m_CameraRotationSpeed);
		}
	}
	
	#endregion //Private Functions

	#region Public Functions
	
	/// <summary>
	/// Apply default settings
	/// </summary>
	public void ApplySettings(Settings in_Settings)
	{
		m_BoomType = in_Settings.m_BoomType;
		m_BoomHeight = in_Settings.m_Height;
		m_BoomDistance = in_Settings.m_DistanceFromTarget;
		m_CameraRotationSpeed = in_Settings.m_CameraRotationSpeed;
		m_CameraMovementSpeed = in_Settings.m_CameraMovementSpeed;
		m_TargetTransform = in_Settings.m_Target;
		m_TargetOffset = in_Settings.m_TargetOffset;
		m_UseTargetTransformPosition = in_Settings.m_bShouldUseTargetTransformPosition;
		
		// Without a target the component stays disabled and LateUpdate stops; m_OrbitTime restarts
		// at zero so an orbit begins from the same angle each time settings are applied.
		enabled = m_TargetTransform != null;

		m_OrbitTime = 0f;

		if (enabled)
		{
			UpdatePosition(true);
			UpdateRotation(true);
		}
	}

	public void ResetToDefaults()
	{
		ApplySettings(m_DefaultSettings);
	}

	public void SetTarget(Transform newTarget, bool bUseTargetPosition, bool bSnap = false)
	{
		m_TargetTransform = newTarget;
		enabled = m_TargetTransform != null;
		m_UseTargetTransformPosition = bUseTargetPosition;

		// A null target disables the component, and the snap is skipped as in ApplySettings.
		if(bSnap && enabled)
		{
			UpdatePosition(true);
			UpdateRotation(true);
		}
	}

	public void SetTarget(Vector3 targetPosition)
	{
		m_TargetPosition = targetPosition;
	}
	
	#endregion //Public Functions
}
