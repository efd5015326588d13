// Stand-in for UnityEngine.WaitForEndOfFrame: resumes once the frame is drawn.
namespace UnityEngine
{
    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }
}
