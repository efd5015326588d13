// Stand-in for UnityEngine.SphereCollider.
namespace UnityEngine
{
    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public float radius { get; set; } = 0.5f;

        internal override ColliderShape Shape()
        {
            Vector3 c = transform.TransformPoint(center);
            return ColliderShape.Capsule(c, c, radius * MaxScale());
        }
    }
}
