// Stand-in for UnityEngine.Audio.AudioMixerGroup: a mixer group reference; nothing is mixed.
namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
    }
}
