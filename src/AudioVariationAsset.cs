using UnityEngine;
using UnityEngine.Audio;	// For MixerGroups

/*
 * An AudioVariationAsset stores a bunch of clips chosen at random to be played one at a time, as well as applying
 * a random pitch variation over a set range. 
 * 
 * To play a random clip at a point, do this:
 * 
 * AudioSource.PlayClipAtPoint(m_SoundEffectNames.GetClip(), transform.position);
 * 
 * where m_SoundEffectNames is a public AudioVariationAsset field on the script.
 * 
 * To play a random clip with random pitch on an existing AudioSource, use this instead:
 * m_SoundEffectNames.Play(m_BellSource);
 * 
 * where m_BellSource is the audio source you want to play the sound from.
 * */
[CreateAssetMenu(fileName="New AudioVariationAsset", menuName="Asset Objects/Audio/Audio Variation")]
public sealed class AudioVariationAsset : ScriptableObject
{
    [Tooltip("The group on the audio mixer to use for the clip that plays")]
    [SerializeField] AudioMixerGroup m_MixerGroup;

    [Tooltip("The collection of clips. One of these will be randomly chosen.")]
    [SerializeField] AudioClip[] m_Clips;

    [SerializeField] bool m_Loop;
    public bool m_Interuptable;
    public bool m_CanInterupt;
	
	[SerializeField] [Tooltip("The maximum amount of pitch variation to apply each time a sound effect is played.")]
	float m_PitchVariation = 0.05f;

	[SerializeField] [Range(0, 1)] [Tooltip("I'm near confident this doesn't do anything but it's okay for compatibility. It should be obvious what it does")] 
	float m_Volume = 1.0f;

    public float Volume { get { return m_Volume; } }
    public AudioMixerGroup MixerGroup { get { return m_MixerGroup; } }

    public AudioSource Play()
    {
		return Play(null);
    }

    /// <summary>
    /// Uses the asset's own volume and loop settings with a random pitch; returns null when there
    /// are no clips.
    /// </summary>
    public AudioSource Play(AudioSource p_Source)
    {
        if (m_Clips.Length > 0)
        {
            // Pitch is uniform in 1 plus or minus the variation, so 0.05 gives a value between
            // 0.95 and 1.05.
            float pitch = 1 + Random.Range(-m_PitchVariation, m_PitchVariation);

            return Play(p_Source, m_Volume, pitch, m_Loop);
        }
        return null;
    }

    /// <summary>
    /// Picks a random clip; with no source NGUI creates the playing source, otherwise the given
    /// source is reconfigured and restarted.
    /// </summary>
    public AudioSource Play(AudioSource p_Source, float p_Volume, float p_Pitch, bool p_Loop = false)
    {
        if (m_Clips.Length > 0)
        {
            // The integer overload of Random.Range excludes the upper bound, so the index stays
            // within the array.
            int clipIndex = Random.Range(0, m_Clips.Length);

            if (p_Source == null)
            {
                return NGUITools.PlaySound(m_Clips[clipIndex], p_Volume, p_Pitch, m_MixerGroup, p_Loop);
            }
            else
            {
                p_Source.volume = p_Volume;
                p_Source.pitch = p_Pitch;

                // Assigning the clip on a source that is already playing replaces whatever it was
                // playing before Play restarts it.
                p_Source.clip = m_Clips[clipIndex];
                p_Source.outputAudioMixerGroup = m_MixerGroup;
                p_Source.loop = p_Loop;

                p_Source.Play();
                return p_Source;
            }
        }
        return null;
    }



    /// <summary>
    /// Returns a random clip for callers that play it themselves, or null when the array is empty.
    /// </summary>
    public AudioClip GetClip()
    {
        if (m_Clips.Length > 0)
        {
            int clipIndex = Random.Range(0, m_Clips.Length);
            return m_Clips[clipIndex];
        }
        return null;
    }

}
