// Stand-in for UnityEngine.AudioSource: keeps its settings and plays for the clip's length; nothing is heard.
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        float m_PlayEnd = -1f;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public float minDistance { get; set; } = 1f;
        public bool ignoreListenerPause { get; set; }
        public bool ignoreListenerVolume { get; set; }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        /// <summary>Playing until the clip's length has passed in unscaled time, or for ever when looping.</summary>
        public bool isPlaying { get { return m_PlayEnd >= 0f && (loop || Time.realtimeSinceStartup < m_PlayEnd); } }

        public void Play()
        {
            m_PlayEnd = clip == null ? -1f : Time.realtimeSinceStartup + clip.length;
        }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip != null)
            {
                m_PlayEnd = System.Math.Max(m_PlayEnd, Time.realtimeSinceStartup + clip.length);
            }
        }

        public void Stop() { m_PlayEnd = -1f; }
    }
}
