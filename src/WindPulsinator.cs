/*
 * Produces a pulsing wind speed along a fixed direction. When a random countdown expires, a new
 * target speed is drawn and acceleration starts. Once the speed reaches the target, it switches to
 * deceleration and slows until it is clamped at zero to wait for the next pulse. Size scales the
 * speed by the largest possible target.
 */
using UnityEngine;

public class WindPulsinator : MonoBehaviour
{
	public Vector3 m_Direction = Vector3.zero;

	public float m_PulseFrequencyMin = 1.0f;
	public float m_PulseFrequencyMax = 3.0f;
	public float m_PulseDurationMin = 0.5f;
	public float m_PulseDurationMax = 1.5f;

	public float m_Acceleration = 1.0f;
	public float m_Deceleration = -0.5f;

	float m_PulseTime = 0.0f;
	float m_PulseSpeed = 0.0f;
	float m_PulseAcceleration = 1.0f;
	float m_PulseTargetSpeed = 0.0f;

	public Vector3 Direction
	{
		get { return m_Direction; }
	}

	public float Speed
	{
		get { return m_PulseSpeed; }
	}

	public float Size
	{
		// For example, a speed of 0.75 with m_PulseDurationMax 1.5 gives 0.5; the result is
		// clamped to the 0 to 1 range.
		get { return Mathf.Clamp01( m_PulseSpeed / m_PulseDurationMax ); }
	}


	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
		m_PulseTime -= Time.deltaTime;
		if( m_PulseTime <= 0.0f )
		{
			m_PulseTime = Random.Range( m_PulseFrequencyMin, m_PulseFrequencyMax );
			// The countdown is drawn from the frequency range and the target speed from the
			// duration range.
			m_PulseTargetSpeed = Random.Range( m_PulseDurationMin, m_PulseDurationMax );

			m_PulseAcceleration = m_Acceleration;
		}

		m_PulseSpeed += m_PulseAcceleration * Time.deltaTime;
		if( m_PulseSpeed >= m_PulseTargetSpeed )
		{
			// A deceleration below zero makes the speed fall. Any overshoot past the target is not
			// trimmed.
			m_PulseAcceleration = m_Deceleration;
		}
		else if( m_PulseSpeed < 0.0f )
		{
			m_PulseSpeed = 0.0f;
		}
	}
}
