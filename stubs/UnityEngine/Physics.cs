// Stand-in for UnityEngine.Physics: rays and sphere sweeps against the live colliders; trigger enter and exit after each FixedUpdate.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        /// <summary>The overlapping pairs that hold a trigger, by the colliders' instance ids.</summary>
        static Dictionary<(int, int), (Collider, Collider)> s_Touching = new Dictionary<(int, int), (Collider, Collider)>();

        /// <summary>The layer collision matrix of the project's physics settings: a bit for each pair of layers that never meet.</summary>
        static readonly int[] s_IgnoredLayers = new int[32];

        /// <summary>Colliders on the two layers no longer meet (no trigger messages); rays are not affected, as Unity.</summary>
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            s_IgnoredLayers[layer1] = ignore ? s_IgnoredLayers[layer1] | 1 << layer2 : s_IgnoredLayers[layer1] & ~(1 << layer2);
            s_IgnoredLayers[layer2] = ignore ? s_IgnoredLayers[layer2] | 1 << layer1 : s_IgnoredLayers[layer2] & ~(1 << layer1);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(ray, 0f, out hitInfo, maxDistance, layerMask);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(new Ray(origin, direction), 0f, out hitInfo, maxDistance, layerMask);
        }

        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(ray, radius, out hitInfo, maxDistance, layerMask);
        }

        /// <summary>The nearest hit among live colliders on the mask's layers.</summary>
        static bool Cast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            foreach (Collider c in LiveColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) != 0 && c.Cast(ray, radius, maxDistance, out RaycastHit hit) && (!found || hit.distance < hitInfo.distance))
                {
                    hitInfo = hit;
                    found = true;
                }
            }
            return found;
        }

        static List<Collider> LiveColliders()
        {
            var found = new List<Collider>();
            foreach (GameObject go in EngineHost.SceneObjects)
            {
                foreach (Collider c in go.GetComponents<Collider>())
                {
                    if (c.Live)
                    {
                        found.Add(c);
                    }
                }
            }
            return found;
        }

        static bool BoundsMeet(Bounds a, Bounds b)
        {
            Vector3 d = a.center - b.center, e = a.extents + b.extents;
            return System.Math.Abs(d.x) <= e.x && System.Math.Abs(d.y) <= e.y && System.Math.Abs(d.z) <= e.z;
        }

        /// <summary>After FixedUpdate: OnTriggerEnter/Exit(Collider) to both objects of each pair holding a trigger that starts or stops
        /// overlapping; a pair whose collider is disabled, deactivated or destroyed is dropped without a message, as Unity.</summary>
        internal static void Simulate()
        {
            List<Collider> live = LiveColliders();
            var shapes = live.ConvertAll(c => c.Shape());
            var touching = new Dictionary<(int, int), (Collider, Collider)>();
            for (int i = 0; i < live.Count; i++)
            {
                for (int j = 0; live[i].isTrigger && j < live.Count; j++)
                {
                    if (j != i && !(live[j].isTrigger && j < i) && (s_IgnoredLayers[live[i].gameObject.layer] & 1 << live[j].gameObject.layer) == 0 && BoundsMeet(shapes[i].bounds, shapes[j].bounds) && shapes[i].Overlaps(shapes[j]))
                    {
                        touching[(Math.Min(live[i].GetInstanceID(), live[j].GetInstanceID()), Math.Max(live[i].GetInstanceID(), live[j].GetInstanceID()))] = (live[i], live[j]);
                    }
                }
            }
            Dictionary<(int, int), (Collider, Collider)> before = s_Touching;
            s_Touching = touching;
            foreach (KeyValuePair<(int, int), (Collider, Collider)> pair in touching)
            {
                if (!before.ContainsKey(pair.Key))
                {
                    Send("OnTriggerEnter", pair.Value.Item1, pair.Value.Item2);
                }
            }
            foreach (KeyValuePair<(int, int), (Collider, Collider)> pair in before)
            {
                if (!touching.ContainsKey(pair.Key) && pair.Value.Item1.Live && pair.Value.Item2.Live)
                {
                    Send("OnTriggerExit", pair.Value.Item1, pair.Value.Item2);
                }
            }
        }

        static void Send(string message, Collider a, Collider b)
        {
            a.gameObject.SendMessage(message, b, SendMessageOptions.DontRequireReceiver);
            b.gameObject.SendMessage(message, a, SendMessageOptions.DontRequireReceiver);
        }

        internal static void Reset() { s_Touching.Clear(); }
    }
}
