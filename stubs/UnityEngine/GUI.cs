// Stand-in for UnityEngine.GUI: immediate-mode drawing calls; nothing is drawn.
namespace UnityEngine
{
    public static class GUI
    {
        public static void Label(Rect position, string text) { }
    }
}
