// Stand-in for UnityEngine.GUI: immediate-mode drawing calls; nothing is drawn or kept.
namespace UnityEngine
{
    public static class GUI
    {
        public static void Label(Rect position, string text) { }
        public static void Box(Rect position, GUIContent content, GUIStyle style) { }
        public static void DrawTexture(Rect position, Texture image) { }
    }
}
