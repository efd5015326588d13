using UnityEngine;


/// <summary>
/// Source volume controller.
/// 
/// Applies the current music and sound effect volumes every frame
/// </summary>
public sealed class SourceVolumeController : VolumeController
{
	///  Member Functions
	
	protected override void Update()
	{
		base.Update();
		// Volumes are written only when they differ, so unchanged frames do not touch the audio
		// source.
		if (m_MusicAudioSource != null && m_MusicAudioSource.volume != m_ActualMusicVolume)
		{
			m_MusicAudioSource.volume = m_ActualMusicVolume;
		}
		if (AudioListener.volume != m_ActualSfxVolume)
		{
			AudioListener.volume = m_ActualSfxVolume;
			// The UI sound volume follows the listener volume so NGUI sounds match effect volume.
			NGUITools.soundVolume = m_ActualSfxVolume;
		}
	}
}
