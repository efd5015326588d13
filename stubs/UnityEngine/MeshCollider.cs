// Stand-in for UnityEngine.MeshCollider: no mesh here, so it is hit as the box of its renderer's local bounds (a unit cube without one).
namespace UnityEngine
{
    public class MeshCollider : Collider
    {
        internal override ColliderShape Shape()
        {
            Renderer r = GetComponent<Renderer>();
            Bounds local = r != null ? r.localBounds : new Bounds(Vector3.zero, Vector3.one);
            return ColliderShape.Box(transform.TransformPoint(local.center), transform.rotation, Vector3.Scale(local.extents, transform.lossyScale));
        }
    }
}
