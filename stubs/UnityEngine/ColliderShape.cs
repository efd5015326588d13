// Stand-in for the physics engine's shapes: a capsule (a sphere when its ends meet) or an oriented box, in world space.
using System;

namespace UnityEngine
{
    internal struct ColliderShape
    {
        internal bool m_IsBox;
        internal Vector3 m_A, m_B;
        internal float m_Radius;
        internal Vector3 m_Center, m_Half;
        internal Quaternion m_Rotation;

        internal static ColliderShape Capsule(Vector3 a, Vector3 b, float radius) { return new ColliderShape { m_A = a, m_B = b, m_Radius = radius }; }

        internal static ColliderShape Box(Vector3 center, Quaternion rotation, Vector3 half)
        {
            return new ColliderShape { m_IsBox = true, m_Center = center, m_Rotation = rotation, m_Half = new Vector3(Math.Abs(half.x), Math.Abs(half.y), Math.Abs(half.z)) };
        }

        internal Bounds bounds
        {
            get
            {
                if (!m_IsBox)
                {
                    var b = new Bounds(m_A, Vector3.one * (2f * m_Radius));
                    b.Encapsulate(new Bounds(m_B, Vector3.one * (2f * m_Radius)));
                    return b;
                }
                Vector3 x = m_Rotation * new Vector3(m_Half.x, 0f, 0f), y = m_Rotation * new Vector3(0f, m_Half.y, 0f), z = m_Rotation * new Vector3(0f, 0f, m_Half.z);
                var extents = new Vector3(Math.Abs(x.x) + Math.Abs(y.x) + Math.Abs(z.x), Math.Abs(x.y) + Math.Abs(y.y) + Math.Abs(z.y), Math.Abs(x.z) + Math.Abs(y.z) + Math.Abs(z.z));
                return new Bounds(m_Center, extents * 2f);
            }
        }

        /// <summary>Sweeps a sphere of the radius (0: a ray) along the ray; a start inside the shape is no hit, as Unity.</summary>
        internal bool Cast(Ray ray, float radius, out float distance, out Vector3 normal)
        {
            return m_IsBox ? CastBox(ray, radius, out distance, out normal) : CastCapsule(ray, m_Radius + radius, out distance, out normal);
        }

        bool CastBox(Ray ray, float radius, out float distance, out Vector3 normal)
        {
            Quaternion inv = Quaternion.Inverse(m_Rotation);
            // h grows each half-extent by the sweep radius, so a swept sphere is tested as a cube.
            // Near the box's edges and corners it hits sooner and with an axis normal, while
            // Unity's SphereCast meets them rounded. Example: a radius-1 sweep aimed past a unit
            // box's corner by 0.9 on two axes still hits here.
            Vector3 o = inv * (ray.origin - m_Center), d = inv * ray.direction, h = m_Half + Vector3.one * radius;
            float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
            Vector3 local = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-8f)
                {
                    if (Math.Abs(o[i]) > h[i])
                    {
                        break;
                    }
                    continue;
                }
                float t1 = (-h[i] - o[i]) / d[i], t2 = (h[i] - o[i]) / d[i];
                if (Math.Min(t1, t2) > enter)
                {
                    enter = Math.Min(t1, t2);
                    local = Vector3.zero;
                    local[i] = d[i] > 0f ? -1f : 1f;
                }
                exit = Math.Min(exit, Math.Max(t1, t2));
            }
            bool hit = local != Vector3.zero && enter > 0f && enter <= exit;
            distance = hit ? enter : 0f;
            normal = hit ? m_Rotation * local : Vector3.zero;
            return hit;
        }

        bool CastCapsule(Ray ray, float radius, out float distance, out Vector3 normal)
        {
            distance = float.PositiveInfinity;
            normal = Vector3.zero;
            if ((ClosestOnSegment(ray.origin) - ray.origin).magnitude <= radius)
            {
                return false;
            }
            foreach (Vector3 c in new[] { m_A, m_B })
            {
                Vector3 m = ray.origin - c;
                float b = Vector3.Dot(m, ray.direction), disc = b * b - (m.sqrMagnitude - radius * radius);
                float t = -b - (float)Math.Sqrt(Math.Max(disc, 0f));
                if (disc >= 0f && t > 0f && t < distance)
                {
                    distance = t;
                    normal = (ray.GetPoint(t) - c).normalized;
                }
            }
            Vector3 axis = m_B - m_A;
            float length = axis.magnitude;
            if (length > 1e-6f)
            {
                Vector3 u = axis / length, m = ray.origin - m_A;
                Vector3 mp = m - u * Vector3.Dot(m, u), np = ray.direction - u * Vector3.Dot(ray.direction, u);
                float a = np.sqrMagnitude, b = 2f * Vector3.Dot(mp, np), disc = b * b - 4f * a * (mp.sqrMagnitude - radius * radius);
                if (a > 1e-8f && disc >= 0f)
                {
                    float t = (-b - (float)Math.Sqrt(disc)) / (2f * a), s = Vector3.Dot(m + ray.direction * t, u);
                    if (t > 0f && t < distance && s >= 0f && s <= length)
                    {
                        distance = t;
                        normal = (mp + np * t).normalized;
                    }
                }
            }
            return !float.IsPositiveInfinity(distance);
        }

        Vector3 ClosestOnSegment(Vector3 p)
        {
            Vector3 ab = m_B - m_A;
            float t = ab.sqrMagnitude < 1e-12f ? 0f : Mathf.Clamp01(Vector3.Dot(p - m_A, ab) / ab.sqrMagnitude);
            return m_A + ab * t;
        }

        float BoxDistance(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(m_Rotation) * (p - m_Center);
            var clamped = new Vector3(Mathf.Clamp(local.x, -m_Half.x, m_Half.x), Mathf.Clamp(local.y, -m_Half.y, m_Half.y), Mathf.Clamp(local.z, -m_Half.z, m_Half.z));
            return (local - clamped).magnitude;
        }

        /// <summary>The least of a convex function on [0, 1], by ternary search.</summary>
        static float Least(Func<float, float> f)
        {
            float lo = 0f, hi = 1f;
            for (int i = 0; i < 60; i++)
            {
                float m1 = lo + (hi - lo) / 3f, m2 = hi - (hi - lo) / 3f;
                if (f(m1) <= f(m2)) hi = m2; else lo = m1;
            }
            return f((lo + hi) * 0.5f);
        }

        internal bool Overlaps(ColliderShape other)
        {
            if (m_IsBox && other.m_IsBox)
            {
                return BoxesOverlap(this, other);
            }
            if (m_IsBox || other.m_IsBox)
            {
                ColliderShape box = m_IsBox ? this : other, capsule = m_IsBox ? other : this;
                return Least(t => box.BoxDistance(Vector3.Lerp(capsule.m_A, capsule.m_B, t))) <= capsule.m_Radius;
            }
            ColliderShape self = this;
            return Least(t => (other.ClosestOnSegment(Vector3.Lerp(self.m_A, self.m_B, t)) - Vector3.Lerp(self.m_A, self.m_B, t)).magnitude) <= m_Radius + other.m_Radius;
        }

        /// <summary>Separating axis test: the six face axes and the nine edge pairs.</summary>
        static bool BoxesOverlap(ColliderShape p, ColliderShape q)
        {
            Vector3[] pa = { p.m_Rotation * Vector3.right, p.m_Rotation * Vector3.up, p.m_Rotation * Vector3.forward };
            Vector3[] qa = { q.m_Rotation * Vector3.right, q.m_Rotation * Vector3.up, q.m_Rotation * Vector3.forward };
            var axes = new System.Collections.Generic.List<Vector3>(pa);
            axes.AddRange(qa);
            foreach (Vector3 a in pa)
            {
                foreach (Vector3 b in qa)
                {
                    Vector3 c = Vector3.Cross(a, b);
                    if (c.sqrMagnitude > 1e-8f)
                    {
                        axes.Add(c.normalized);
                    }
                }
            }
            Vector3 between = q.m_Center - p.m_Center;
            foreach (Vector3 axis in axes)
            {
                float rp = 0f, rq = 0f;
                for (int i = 0; i < 3; i++)
                {
                    rp += p.m_Half[i] * Math.Abs(Vector3.Dot(pa[i], axis));
                    rq += q.m_Half[i] * Math.Abs(Vector3.Dot(qa[i], axis));
                }
                if (Math.Abs(Vector3.Dot(between, axis)) > rp + rq)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
