using System;
using UnityEngine;

/// <summary>
/// A group of voice-over lines, each in the voice of the chosen character; playing the group says
/// one of them at random.
/// </summary>
[Serializable]
public class C_VOGroup
{
	public CharacterAudioOptionAsset[] m_Lines = new CharacterAudioOptionAsset[0];

	public void Play()
	{
		if (m_Lines.Length > 0)
		{
			m_Lines[UnityEngine.Random.Range(0, m_Lines.Length)].Play();
		}
	}
}
