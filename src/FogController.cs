/*
 * Drives the global fog shader properties and the main camera's background colour from one current
 * FogSettings, which can blend linearly from a source to a target over time. Blend copies settings
 * into private source and target objects and starts a countdown. While the countdown runs, Update
 * lerps every field, and on every frame it pushes the current values to the shaders. Instance
 * finds a controller in the scene or adds one to the main camera, and Awake registers the first
 * one that wakes.
 */
using UnityEngine;
using System;

public class FogController : MonoBehaviour
{
	private float m_BlendTime = 0.0f;
	private float m_BlendDuration = 0.0f;

	private const string kFogColor = "_FogColour";
	private const string kFogIntensity = "_FogIntensity";
	private const string kFogStart = "_FogStart";
	private const string kFogDistance = "_FogDistance";

	private int FogColorId = 0;
	private int FogIntensityId = 0;
	private int FogStartId = 0;
	private int FogDistanceId = 0;

	/// <summary>
	/// Source, target and current are copied into with Copy, never reassigned, so this controller
	/// never shares a caller's object and later edits to it don't leak into a blend.
	/// </summary>
	private FogSettings m_Source = new FogSettings();
	private FogSettings m_Target = new FogSettings();
	private FogSettings m_Current = new FogSettings();

	private static FogController m_Instance = null;
	public FogSettings FogOff
	{
		get
		{
			// Returns a new default object on each call, so callers can change it freely.
			return new FogSettings();
		}
	}

	public static FogController Instance
	{
		get
		{
			if (m_Instance == null)
			{
				m_Instance = FindObjectOfType( typeof(FogController) ) as FogController;
				if (m_Instance == null)
				{
					m_Instance = Camera.main.gameObject.AddComponent<FogController>();
				}
			}
			return m_Instance;
		}
	}

	public void Clear()
	{
		// Clear stops any running blend by zeroing the timer but leaves source and target as they
		// were.
		m_Current.m_Intensity = 0.0f;
		m_Current.m_Colour = new Color( 1.0f, 1.0f, 1.0f, 1.0f );

		m_Current.m_Start = 1000.0f;
		m_Current.m_Distance = 1000.0f;

		m_BlendTime = 0.0f;
	}

	private void Awake()
	{
		if (m_Instance == null)
		{
			m_Instance = this;
		}

		FogColorId = Shader.PropertyToID( kFogColor );
		FogIntensityId = Shader.PropertyToID( kFogIntensity );
		FogStartId = Shader.PropertyToID( kFogStart );
		FogDistanceId = Shader.PropertyToID( kFogDistance );
	}

	public FogSettings Current
	{
		get { return m_Current; }
		// The setter copies the fields into the existing object, so references taken earlier from
		// the getter stay current.
		set { m_Current.Copy(value); }
	}

	// Update is called once per frame
	private void Update ()
	{
		if( m_BlendTime > 0.0f )
		{
			m_BlendTime = Mathf.Max( 0, m_BlendTime - Time.deltaTime );

			// t rises from 0 to 1 as the remaining time falls; for example, a 2 s duration with
			// 0.5 s left gives t = 1 - 0.25 = 0.75.
			float t = 1 - ( m_BlendTime / m_BlendDuration );

			m_Current.m_Colour.r = Mathf.Lerp( m_Source.m_Colour.r, m_Target.m_Colour.r, t );
			m_Current.m_Colour.g = Mathf.Lerp( m_Source.m_Colour.g, m_Target.m_Colour.g, t );
			m_Current.m_Colour.b = Mathf.Lerp( m_Source.m_Colour.b, m_Target.m_Colour.b, t );
			m_Current.m_Colour.a = Mathf.Lerp( m_Source.m_Colour.a, m_Target.m_Colour.a, t );

			m_Current.m_Intensity = Mathf.Lerp( m_Source.m_Intensity, m_Target.m_Intensity, t );
			m_Current.m_Start = Mathf.Lerp( m_Source.m_Start, m_Target.m_Start, t );
			m_Current.m_Distance = Mathf.Lerp( m_Source.m_Distance, m_Target.m_Distance, t );
		}
		
		// These globals are set every frame, even with no blend running.
		Shader.SetGlobalColor( FogColorId, m_Current.m_Colour );
		Shader.SetGlobalFloat( FogIntensityId, m_Current.m_Intensity );
		Shader.SetGlobalFloat( FogStartId, m_Current.m_Start );
		Shader.SetGlobalFloat( FogDistanceId, m_Current.m_Distance );

		Camera.main.backgroundColor = m_Current.m_Colour;
	}

	public void Blend( FogSettings p_Target, float p_Time )
	{
		m_Source.Copy( m_Current );
		m_Target.Copy( p_Target );

		// Both fields start equal; the duration stays fixed as the divisor while the blend time
		// counts down.
		m_BlendTime = p_Time;
		m_BlendDuration = p_Time;

		// Update blends only while time is left, so a zero time switches at once.
		if (p_Time <= 0.0f)
		{
			m_Current.Copy( p_Target );
		}
	}

	public void Blend( FogSettings p_Source, FogSettings p_Target, float p_Time )
	{
		m_Source.Copy( p_Source );
		m_Target.Copy( p_Target );

		m_BlendTime = p_Time;
		m_BlendDuration = p_Time;

		// Current jumps to the given source at once, while the two-argument overload starts from
		// whatever is current.
		m_Current.Copy( p_Source );

		// Update blends only while time is left, so a zero time switches at once.
		if (p_Time <= 0.0f)
		{
			m_Current.Copy( p_Target );
		}
	}

	[Serializable]
	public class FogSettings
	{
		public Color m_Colour;
		public float m_Intensity;
		public float m_Start;
		public float m_Distance;

		public FogSettings()
		{
			// These defaults (start 500, distance 100) differ from the values Clear writes (1000
			// and 1000).
			m_Colour = UnityEngine.Color.white;
			m_Intensity = 0.0f;
			m_Start = 500;
			m_Distance = 100;
		}
		public void Copy( FogSettings p_Other )
		{
			m_Colour = p_Other.m_Colour;
			m_Intensity = p_Other.m_Intensity;
			m_Start = p_Other.m_Start;
			m_Distance = p_Other.m_Distance;
		}
	}
}
