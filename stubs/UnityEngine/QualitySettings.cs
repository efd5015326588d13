// Stand-in for UnityEngine.QualitySettings: Unity's default quality levels; choosing one changes nothing drawn.
namespace UnityEngine
{
    public static class QualitySettings
    {
        static readonly string[] s_Names = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
        static int s_Level = 3;

        public static string[] names { get { return (string[])s_Names.Clone(); } }
        public static float shadowDistance { get; set; } = 40f;

        internal static void Reset()
        {
            s_Level = 3;
            shadowDistance = 40f;
        }

        public static int GetQualityLevel() { return s_Level; }

        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true)
        {
            // Ignores applyExpensiveChanges; in Unity, false puts off costly changes such as
            // anti-aliasing.
            s_Level = Mathf.Clamp(index, 0, s_Names.Length - 1);
        }
    }
}
