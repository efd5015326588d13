// Stand-in for UnityEngine.Mesh: a named mesh asset with no geometry (the art is missing).
namespace UnityEngine
{
    public sealed class Mesh : Object
    {
    }
}
