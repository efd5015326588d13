// Stand-in for Unity's Invoke timers: methods called by name after a delay in game time.
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class Invoker
    {
        sealed class Entry
        {
            public MonoBehaviour m_Target;
            public string m_Method;
            public float m_Due;
            public float m_Repeat;
        }

        static readonly List<Entry> s_Entries = new List<Entry>();

        internal static void Add(MonoBehaviour target, string method, float time, float repeat)
        {
            s_Entries.Add(new Entry { m_Target = target, m_Method = method, m_Due = Time.time + time, m_Repeat = repeat });
        }

        internal static void Cancel(MonoBehaviour target, string method)
        {
            s_Entries.RemoveAll(e => ReferenceEquals(e.m_Target, target) && (method == null || e.m_Method == method));
        }

        internal static bool IsInvoking(MonoBehaviour target, string method)
        {
            return s_Entries.Exists(e => ReferenceEquals(e.m_Target, target) && (method == null || e.m_Method == method));
        }

        internal static void Reset() { s_Entries.Clear(); }

        internal static void Run()
        {
            foreach (Entry e in s_Entries.ToArray())
            {
                if (e.m_Target == null)
                {
                    s_Entries.Remove(e);
                }
                else if (Time.time >= e.m_Due && s_Entries.Contains(e))
                {
                    if (e.m_Repeat > 0f)
                    {
                        e.m_Due += e.m_Repeat;
                    }
                    else
                    {
                        s_Entries.Remove(e);
                    }
                    Messages.Invoke(e.m_Target, e.m_Method, new object[0]);
                }
            }
        }
    }
}
