// Stand-in for UnityEngine.WWW: a file:// load that reports progress over a few frames; error when the file is missing.
using System.IO;

namespace UnityEngine
{
    public class WWW
    {
        const int kFrames = 4;
        readonly int m_StartFrame;
        readonly bool m_Found;

        WWW(string url)
        {
            m_StartFrame = Time.frameCount;
            m_Found = url.StartsWith("file://") && File.Exists(url.Substring("file://".Length));
        }

        public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }

        public float progress { get { return System.Math.Min(1f, (Time.frameCount - m_StartFrame) / (float)kFrames); } }
        public bool isDone { get { return progress >= 1f; } }
        public string error { get { return isDone && !m_Found ? "Couldn't open file" : null; } }
    }
}
