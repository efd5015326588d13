// Stand-in for UnityEngine.Input: the touches the host sets each frame; the mouse follows the first touch, as on a phone.
namespace UnityEngine
{
    public static class Input
    {
        static Touch[] s_Touches = new Touch[0];
        static Vector3 s_MousePosition;

        /// <summary>Host-only: the touches of the coming frame.</summary>
        public static void SetTouches(params Touch[] touches)
        {
            s_Touches = touches;
            if (touches.Length > 0)
            {
                s_MousePosition = touches[0].position;
            }
        }

        public static Touch[] touches { get { return (Touch[])s_Touches.Clone(); } }
        public static int touchCount { get { return s_Touches.Length; } }
        public static Touch GetTouch(int index) { return s_Touches[index]; }
        public static Vector3 mousePosition { get { return s_MousePosition; } }

        static bool Phase(int button, params TouchPhase[] phases)
        {
            return button == 0 && s_Touches.Length > 0 && System.Array.IndexOf(phases, s_Touches[0].phase) >= 0;
        }

        public static bool GetMouseButton(int button) { return Phase(button, TouchPhase.Began, TouchPhase.Moved, TouchPhase.Stationary); }
        public static bool GetMouseButtonDown(int button) { return Phase(button, TouchPhase.Began); }
        public static bool GetMouseButtonUp(int button) { return Phase(button, TouchPhase.Ended, TouchPhase.Canceled); }
    }
}
