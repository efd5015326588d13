// Replacement for NGUITools: sound playing through one shared AudioSource at the interface's sound volume, and object helpers.
using UnityEngine;
using UnityEngine.Audio;

public static class NGUITools
{
    static AudioSource mSource;

    /// <summary>The volume of interface sounds (0 to 1), applied to PlaySound.</summary>
    public static float soundVolume = 1f;

    /// <summary>Plays the clip through the shared source (a looping clip gets a source of its own) and returns it.</summary>
    public static AudioSource PlaySound(AudioClip clip, float volume = 1f, float pitch = 1f, AudioMixerGroup mixerGroup = null, bool loop = false)
    {
        volume *= soundVolume;
        if (clip == null || volume <= 0.01f)
        {
            return null;
        }
        if (mSource == null)
        {
            var go = new GameObject("NGUITools Sound");
            Object.DontDestroyOnLoad(go);
            mSource = go.AddComponent<AudioSource>();
        }
        AudioSource source = loop ? mSource.gameObject.AddComponent<AudioSource>() : mSource;
        source.pitch = pitch;
        source.outputAudioMixerGroup = mixerGroup;
        if (loop)
        {
            source.clip = clip;
            source.volume = volume;
            source.loop = true;
            source.Play();
        }
        else
        {
            source.PlayOneShot(clip, volume);
        }
        return source;
    }

    /// <summary>The first T on the object or above it, or null.</summary>
    public static T FindInParents<T>(GameObject go) where T : Component
    {
        for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
        {
            T comp = t.GetComponent<T>();
            if (comp != null)
            {
                return comp;
            }
        }
        return null;
    }
}
