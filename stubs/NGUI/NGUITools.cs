// Replacement for NGUITools: sound playing through one shared AudioSource.
using UnityEngine;
using UnityEngine.Audio;

public static class NGUITools
{
    static AudioSource mSource;

    /// <summary>Plays the clip through the shared source (a looping clip gets a source of its own) and returns it.</summary>
    public static AudioSource PlaySound(AudioClip clip, float volume = 1f, float pitch = 1f, AudioMixerGroup mixerGroup = null, bool loop = false)
    {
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
}
