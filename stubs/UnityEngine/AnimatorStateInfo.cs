// Stand-in for UnityEngine.AnimatorStateInfo: the state an animator is in, on its one layer "Base Layer".
namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal string m_Name;

        public int shortNameHash { get; internal set; }
        public int fullPathHash { get; internal set; }
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
        public bool loop { get; internal set; }

        public bool IsName(string name) { return name == m_Name || name == "Base Layer." + m_Name; }
    }
}
