// Stand-in for UnityEngine.GUIStyleState: a style's look in one state.
namespace UnityEngine
{
    public class GUIStyleState
    {
        public Texture2D background { get; set; }
    }
}
