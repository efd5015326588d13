// Stand-in for UnityEngine.SkinnedMeshRenderer: the mesh and bones it would skin; nothing is drawn.
namespace UnityEngine
{
    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        public Transform[] bones { get; set; } = new Transform[0];
    }
}
