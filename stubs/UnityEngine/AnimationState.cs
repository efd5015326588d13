// Stand-in for UnityEngine.AnimationState: one clip's playback in a legacy Animation.
namespace UnityEngine
{
    public class AnimationState
    {
        public string name { get; set; }
        public AnimationClip clip { get; internal set; }
        /// <summary>Playing: its time advances each frame.</summary>
        public bool enabled { get; set; }
        public float time { get; set; }
        public float speed { get; set; } = 1f;
        public float weight { get; set; }
        public int layer { get; set; }
        public float length { get { return clip.length; } }

        public float normalizedTime
        {
            get { return length > 0f ? time / length : 0f; }
            set { time = value * length; }
        }
    }
}
