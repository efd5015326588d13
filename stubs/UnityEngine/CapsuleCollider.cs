// Stand-in for UnityEngine.CapsuleCollider: height counts the end caps; direction 0, 1, 2 is the local x, y, z axis.
namespace UnityEngine
{
    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;

        internal override ColliderShape Shape()
        {
            var axis = Vector3.zero;
            axis[direction] = 1f;
            float r = radius * MaxScale(direction);
            float half = System.Math.Max(0f, height * 0.5f * System.Math.Abs(transform.lossyScale[direction]) - r);
            Vector3 c = transform.TransformPoint(center), along = transform.rotation * axis * half;
            return ColliderShape.Capsule(c - along, c + along, r);
        }
    }
}
