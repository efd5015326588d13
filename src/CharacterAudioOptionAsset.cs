/*
 * Plays the AudioVariationAsset for the character selected by a static index shared by every
 * instance; the setter raises negative indices to 0, and Play does nothing when the array is null,
 * the index is past its end, or the entry is null.
 */
using UnityEngine;
using UnityEngine.Audio;	// For MixerGroups

[CreateAssetMenu(fileName = "New CharacterAudio", menuName = "Asset Objects/Audio/Character Audio")]
public sealed class CharacterAudioOptionAsset : ScriptableObject
{
	[SerializeField] AudioVariationAsset[] m_Characters;

	static int s_CharacterIdx = 0;
	public static int characterIdx { 
		get 
		{ 
			return s_CharacterIdx; 
		} 
		set
		{
			s_CharacterIdx = Mathf.Max(0, value); 
		}
	}

	public void Play()
	{
		if (m_Characters != null &&
			m_Characters.Length > s_CharacterIdx &&
			m_Characters[s_CharacterIdx] != null)
		{
			m_Characters[s_CharacterIdx].Play();
		}
	}

	public void Play(AudioSource p_Source)
	{
		if (m_Characters != null &&
			m_Characters.Length > s_CharacterIdx &&
			m_Characters[s_CharacterIdx] != null)
		{
			m_Characters[s_CharacterIdx].Play(p_Source);
		}
	}
}
