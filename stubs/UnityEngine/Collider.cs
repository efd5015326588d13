// Stand-in for UnityEngine.Collider: a shape that rays and clicks hit.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }
}
