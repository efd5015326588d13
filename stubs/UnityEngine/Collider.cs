// Stand-in for UnityEngine.Collider: a shape in world space that rays hit and triggers overlap.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        /// <summary>The world box around the shape.</summary>
        public Bounds bounds { get { return Shape().bounds; } }

        /// <summary>The shape in world space, from the transform's position, rotation and scale.</summary>
        internal virtual ColliderShape Shape() { return ColliderShape.Box(transform.position, transform.rotation, Vector3.zero); }

        /// <summary>Enabled, on an active object, not destroyed.</summary>
        internal bool Live { get { return enabled && !m_Destroyed && gameObject.activeInHierarchy; } }

        /// <summary>Largest of the scale's axes, for radii.</summary>
        internal float MaxScale(int skipAxis = -1)
        {
            Vector3 s = transform.lossyScale;
            float max = 0f;
            for (int i = 0; i < 3; i++)
            {
                if (i != skipAxis)
                {
                    max = System.Math.Max(max, System.Math.Abs(s[i]));
                }
            }
            return max;
        }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { return Cast(ray, 0f, maxDistance, out hitInfo); }

        internal bool Cast(Ray ray, float radius, float maxDistance, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            if (!Live || !Shape().Cast(ray, radius, out float distance, out Vector3 normal) || distance > maxDistance)
            {
                return false;
            }
            hitInfo = new RaycastHit { collider = this, transform = transform, distance = distance, normal = normal, point = ray.GetPoint(distance) - normal * radius };
            return true;
        }
    }
}
