// Stand-in for UnityEngine.Renderer: nothing is drawn; it keeps its state and a box the size of the missing art.
namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;

        /// <summary>Host-set: the box of the missing mesh in the object's own units (a unit cube by default).</summary>
        public Bounds localBounds { get; set; } = new Bounds(Vector3.zero, Vector3.one);

        /// <summary>The world box around localBounds placed, turned and scaled by the transform.</summary>
        public Bounds bounds
        {
            get
            {
                Bounds local = localBounds;
                return ColliderShape.Box(transform.TransformPoint(local.center), transform.rotation, Vector3.Scale(local.extents, transform.lossyScale)).bounds;
            }
        }
    }
}
