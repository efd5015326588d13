// Stand-in for UnityEngine.GUIStyle: the look of an immediate-mode control; nothing is drawn.
namespace UnityEngine
{
    public class GUIStyle
    {
        public GUIStyleState normal { get; set; } = new GUIStyleState();
    }
}
