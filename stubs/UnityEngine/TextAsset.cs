// Stand-in for UnityEngine.TextAsset: a text file from Resources.
namespace UnityEngine
{
    public class TextAsset : Object
    {
        internal string m_Text;
        internal byte[] m_Bytes;

        public string text { get { return m_Text; } }
        public byte[] bytes { get { return m_Bytes; } }
    }
}
