// Stand-in for UnityEngine.AsyncOperation: progress of a scene load (or a finished unload), advanced by EngineHost.
namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal string m_Scene;
        internal int m_Frames;

        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }
}
