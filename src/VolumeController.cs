/*
 * Manages music and sound-effect volume. It keeps target volumes in PlayerPrefs, keeps them in
 * step with the shared cells from UserDataDistributor and crossfades the music source to a new
 * clip. Awake registers the singleton, disables the music source, fetches the cells and loads
 * saved values; Start copies the cells into the actual volumes and re-enables the source. Each
 * Update takes cell changes as new targets, then either snaps the actual music volume to its
 * target or advances a fade. A fade drops the volume to zero, swaps and plays the clip, then
 * raises the volume again.
 */
using UnityEngine;

public class VolumeController : SerializableObject
{ 
	#region Audio

	protected const string kHeaderAudio = "Audio";
	protected const string kHeaderVolume = "Volume";
	[SerializeField]
	[GroupHeader( kHeaderAudio )]
	protected AudioSource m_MusicAudioSource = null;

	protected IFRef<float> m_MusicRef = null;
	protected IFRef<float> m_SfxRef = null;

	private AudioClip m_DefaultClip;
	protected bool m_FadeUp = false;
	private AudioClip m_ToClip;
	protected float m_FadeTime = 0.0f;
	protected float m_FadeRate = 0.0f;


	#endregion

	#region Volume

	protected virtual float actualMusicVolume
	{
		get
		{
			return m_ActualMusicVolume;
		}
		set
		{
            // The game's music is silent while the device plays its own.
            if ( LucidStaticUtils.IsDeviceMusicPlaying() )
            {
		        // While the device plays its own music, any value written here is stored as 0.
		        m_ActualMusicVolume = 0.0f;
            }
            else
			m_ActualMusicVolume = value;
		}
	}

	protected virtual float actualSfxVolume
	{
		get
		{
			return m_ActualSfxVolume;
		}
		set
		{
			m_ActualSfxVolume = value;
		}
	}

	protected virtual float targetMusicVolume
	{
		get
		{
			return m_TargetMusicVolume;
		}
		set
		{
			// Setting a target also saves it and recomputes the fade rate, so Load writes to
			// PlayerPrefs as well.
			m_TargetMusicVolume = value;
			SaveMusicVolume(value);
			CalculateFadeRate();
		}
	}

	protected virtual float targetSfxVolume
	{
		get
		{
			return m_TargetSFXVolume;
		}
		set
		{
			m_TargetSFXVolume = value;
			SaveSfxVolume(value);
		}
	}

	#endregion

	#region Constants

	private const string k_MusicVolumeName = "MusicVolume";
	private const string k_SfxVolumeName = "SFXVolume";
	
	#endregion

	#region DataMembers

	[SerializeField]
	[RangeAttribute(0.0f, 1.0f)]
	[GroupHeader(kHeaderVolume)]
	private float m_MusicDefaultVolume = 0.8f;

	[SerializeField]
	[RangeAttribute(0.0f, 1.0f)]
	[GroupHeader(kHeaderVolume)]
	private float m_SFXDefaultVolume = 0.8f;

	/// <summary>
	/// These hold 1 only until Load in Awake overwrites them.
	/// </summary>
	protected float m_TargetMusicVolume = 1.0f;
	protected float m_TargetSFXVolume = 1.0f;

	protected float m_ActualMusicVolume = 1.0f;
	protected float m_ActualSfxVolume = 1.0f;

	#endregion

	#region Singleton

	private static VolumeController m_Instance = null;

	public static VolumeController Instance
	{
		get
		{
			//Check if there is an instance already present in the scene
			if( m_Instance != null )
			{
				return m_Instance;
			}
			else
			{
				return m_Instance = FindObjectOfType(typeof(VolumeController)) as VolumeController;
			}
		}

		protected set
		{
	    	m_Instance = value;
		}
	}

	protected virtual void Awake()
	{
		m_Instance = this;

		if( m_MusicAudioSource == null )
		{
			m_MusicAudioSource = GetComponent( typeof(AudioSource) ) as AudioSource;
		}

		if( m_MusicAudioSource != null )
		{
			// The source is disabled in Awake and enabled again in Start, after the actual volumes
			// are taken from the cells.
			m_MusicAudioSource.enabled = false;
			m_MusicAudioSource.ignoreListenerVolume = true;
			m_MusicAudioSource.ignoreListenerPause = true;
			m_DefaultClip = m_MusicAudioSource.clip;
		}

		// The as cast yields null if a cell is missing or of another type, and every later use
		// checks for null.
		m_MusicRef = UserDataDistributor.GetRefOfType(UserDataDistributor.eUserDataType.MusicVolume) as IFRef<float>;
		m_SfxRef = UserDataDistributor.GetRefOfType(UserDataDistributor.eUserDataType.SFXVolume) as IFRef<float>;

		Load();
	}
	
	protected virtual void Start()
	{
		if( m_MusicRef != null )
		{
			m_ActualMusicVolume = m_MusicRef.Value;
		}
		if( m_SfxRef != null )
		{
			m_ActualSfxVolume = m_SfxRef.Value;
		}

		if( m_MusicAudioSource != null )
		{
			m_MusicAudioSource.enabled = true;
		}
	}
	
	protected virtual void Update()
	{
		//Audio Source Fading magic
		//-------------------------

		if( bMusicVolumeChangedManually )
		{
			// This runs only when no fade is running and the cell differs from the actual volume;
			// the cell's value then becomes the new target.
			targetMusicVolume = m_MusicRef.Value;
		}

		if (m_FadeTime <= 0.0f)
		{
			// With no fade running, the actual volume follows the target every frame.
			actualMusicVolume = m_TargetMusicVolume;
		}
		else
		{
			UpdateMusicFade();
		}

		if( bSFXVolumeChangedManually )
		{
			targetSfxVolume = m_SfxRef.Value;
		}

		actualSfxVolume = m_TargetSFXVolume;
	}

	private bool bMusicVolumeChangedManually
	{
		get
		{
			return m_FadeTime <= 0.0f && m_MusicRef != null ? m_ActualMusicVolume != m_MusicRef.Value : false;
		}
	}

	private bool bSFXVolumeChangedManually
	{
		get
		{
			return m_SfxRef != null ? m_ActualSfxVolume != m_SfxRef.Value : false;
		}
	}

	private void UpdateMusicFade()
	{
		// Unscaled time keeps fades moving when the time scale is zero.
		float deltaTime = Time.unscaledDeltaTime;

		m_FadeTime -= Time.unscaledDeltaTime;
		if (m_FadeTime < 0.0f)
		{
			// The overshoot is trimmed from the step: with 0.1 s left and a 0.3 s frame,
			// m_FadeTime becomes -0.2 and deltaTime becomes 0.1.
			deltaTime += m_FadeTime;
			m_FadeTime = 0.0f;
		}

		if (m_FadeUp == false)
		{
			actualMusicVolume -= m_FadeRate * deltaTime;

			// At or below zero the new clip starts and the fade turns upward.
			if (actualMusicVolume <= 0.0f)
			{
				m_MusicAudioSource.clip = m_ToClip;
				m_MusicAudioSource.Play();
				m_FadeUp = true;
			}
		}
		else
		{
			// Nothing caps the rise here; once m_FadeTime reaches 0, Update sets the actual volume
			// to the target.
			actualMusicVolume += m_FadeRate * deltaTime;
		}
	}

	#endregion

	#region SaveLoad

	protected void SaveMusicVolume( float p_Volume )
	{
		PlayerPrefs.SetFloat( k_MusicVolumeName , p_Volume );
	}
	
	protected void SaveSfxVolume( float p_Volume )
	{
		PlayerPrefs.SetFloat( k_SfxVolumeName, p_Volume );
	}

	public override void RevertSave()
	{
		// Only PlayerPrefs change; the targets and cells keep their values until Load runs.
		SaveMusicVolume( m_MusicDefaultVolume );
		SaveSfxVolume(m_SFXDefaultVolume);
	}

	public override void Save()
	{
		if( m_MusicRef != null )
		{
			SaveMusicVolume(m_TargetMusicVolume);
		}

		if( m_SfxRef != null )
		{
			SaveSfxVolume(m_TargetSFXVolume);
		}
	}

	public override void Load()
	{
		targetMusicVolume = PlayerPrefs.GetFloat( k_MusicVolumeName, m_MusicDefaultVolume );
		targetSfxVolume = PlayerPrefs.GetFloat( k_SfxVolumeName, m_SFXDefaultVolume );

		if( m_MusicRef != null )
		{
			m_MusicRef.Value = targetMusicVolume;
		}

		if( m_SfxRef != null )
		{
			m_SfxRef.Value = targetSfxVolume;
		}
	}

	#endregion


	#region PublicInterface

	public static void FadeTo(AudioClip p_Clip, float p_FadeTime = 1.0f)
	{
		// Calling Instance fills m_Instance, so m_Instance is non-null after that check. Requests
		// with a null clip, with no controller, or for the clip already being faded to are
		// ignored.
		if (p_Clip != null && Instance != null && m_Instance.m_ToClip != p_Clip)
		{
			m_Instance.m_FadeUp = false;
			m_Instance.m_ToClip = p_Clip;
			m_Instance.m_FadeTime = p_FadeTime;
			m_Instance.CalculateFadeRate();
		}
	}

	public static void FadeToMain(float p_FadeTime = 1.0f)
	{
		if (Instance != null && m_Instance.m_ToClip != m_Instance.m_DefaultClip)
		{
			FadeTo(m_Instance.m_DefaultClip, p_FadeTime);
		}
	}

	protected void CalculateFadeRate()
	{
		// It should take half the time to fade the music down, and then half the time to fade it up.
		if (Mathf.Approximately(m_FadeTime, 0.0f))
		{
			// With no fade time, the rate is the target itself, one full volume step per second.
			m_FadeRate = m_TargetMusicVolume;
		}
		else
		{
			// The rate is the target volume per half the fade time. A target of 0.8 with a 2 s
			// fade gives 0.8 per second, so a fade from 0.8 takes 1 s down and 1 s up.
			m_FadeRate = m_TargetMusicVolume / (m_FadeTime * 0.5f);
		}
	}

	public void OnApplicationPause( bool bDidPause )
	{
		if ( bDidPause == false )
		{
			LucidStaticUtils.SetIsDeviceMusicPlayingDirty();
		}
	}

	#endregion
}
