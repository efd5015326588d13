// Stand-in for UnityEngine.AudioListener: the global volume and pause; nothing is heard.
namespace UnityEngine
{
    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }
}
