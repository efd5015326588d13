// Stand-in for UnityEngine.WaitForFixedUpdate: resumes after the next FixedUpdate.
namespace UnityEngine
{
    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }
}
