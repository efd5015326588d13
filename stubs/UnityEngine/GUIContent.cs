// Stand-in for UnityEngine.GUIContent: what an immediate-mode control shows.
namespace UnityEngine
{
    public class GUIContent
    {
        public static readonly GUIContent none = new GUIContent();

        public string text { get; set; } = "";

        public GUIContent() { }
        public GUIContent(string text) { this.text = text; }
    }
}
