// Stand-in for UnityEngine.Debug: one line a message through EngineHost.Output; lines are not drawn.
using System;
using System.Diagnostics;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>
        /// This stub always returns false, while Unity returns true in the editor and in
        /// development builds.
        /// </summary>
        public static bool isDebugBuild { get { return false; } }

        public static void Log(object message) { EngineHost.Output(message == null ? "Null" : message.ToString()); }
        public static void LogWarning(object message) { Log("Warning: " + message); }
        public static void LogError(object message) { Log("Error: " + message); }

        public static void LogException(Exception exception)
        {
            StackFrame frame = new StackTrace(exception, true).GetFrame(0);
            string at = frame == null ? "" : " (at " + frame.GetMethod()?.DeclaringType?.Name + "." + frame.GetMethod()?.Name + ":" + frame.GetFileLineNumber() + ")";
            Log("Exception: " + exception.GetType().Name + ": " + exception.Message + at);
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f) { }

        /// <summary>Pauses the editor; a player goes on.</summary>
        public static void DebugBreak() { }
    }
}
