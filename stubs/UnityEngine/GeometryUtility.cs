// Stand-in for UnityEngine.GeometryUtility: a camera's frustum planes (normals inward) and the box test against them.
namespace UnityEngine
{
    public static class GeometryUtility
    {
        /// <summary>Left, right, bottom, top, near and far planes.</summary>
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            float n = camera.nearClipPlane, f = camera.farClipPlane;
            Vector3 n00 = camera.ViewportToWorldPoint(new Vector3(0f, 0f, n)), n11 = camera.ViewportToWorldPoint(new Vector3(1f, 1f, n));
            Vector3 f00 = camera.ViewportToWorldPoint(new Vector3(0f, 0f, f)), f11 = camera.ViewportToWorldPoint(new Vector3(1f, 1f, f));
            Vector3 right = camera.transform.right, up = camera.transform.up, forward = camera.transform.forward;
            Vector3 inside = camera.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, (n + f) * 0.5f));
            return new[]
            {
                Inward(Vector3.Cross(f00 - n00, up), n00, inside),
                Inward(Vector3.Cross(f11 - n11, up), n11, inside),
                Inward(Vector3.Cross(f00 - n00, right), n00, inside),
                Inward(Vector3.Cross(f11 - n11, right), n11, inside),
                new Plane(forward, n00),
                new Plane(-forward, f00),
            };
        }

        static Plane Inward(Vector3 normal, Vector3 point, Vector3 inside)
        {
            return new Plane(Vector3.Dot(normal, inside - point) < 0f ? -normal : normal, point);
        }

        /// <summary>False when the box lies wholly behind any plane.</summary>
        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            foreach (Plane p in planes)
            {
                Vector3 e = bounds.extents, nrm = p.normal;
                float reach = e.x * System.Math.Abs(nrm.x) + e.y * System.Math.Abs(nrm.y) + e.z * System.Math.Abs(nrm.z);
                if (p.GetDistanceToPoint(bounds.center) + reach < 0f)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
