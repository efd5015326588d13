// Stand-in for UnityEngine.AnimationClip: a name and a length; no curves.
namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length { get; private set; }
        public WrapMode wrapMode { get; set; }

        /// <summary>Host-only: a clip as the missing art would hold it.</summary>
        public static AnimationClip Create(string name, float length, WrapMode wrapMode = WrapMode.Once)
        {
            return new AnimationClip { name = name, length = length, wrapMode = wrapMode };
        }
    }
}
