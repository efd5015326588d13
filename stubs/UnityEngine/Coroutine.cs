// Stand-in for UnityEngine.Coroutine, with the scheduler that resumes coroutines as Unity's frame does.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal enum EPhase { Fixed, Update, EndOfFrame }

        static readonly List<Coroutine> s_Running = new List<Coroutine>();

        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Root;
        internal string m_MethodName;
        internal bool m_Done;
        readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        object m_Wait;
        int m_WaitFrame;
        float m_WaitUntil;

        Coroutine() { }

        /// <summary>Runs the routine to its first yield at once, as Unity; null on an inactive object.</summary>
        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { m_Owner = owner, m_Root = routine, m_MethodName = methodName };
            c.m_Stack.Push(routine);
            s_Running.Add(c);
            c.Advance();
            return c;
        }

        internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine c in s_Running.ToArray())
            {
                if (ReferenceEquals(c.m_Owner, owner) && match(c))
                {
                    c.Finish();
                }
            }
        }

        internal static void Reset() { s_Running.Clear(); }

        void Finish()
        {
            m_Done = true;
            s_Running.Remove(this);
        }

        void Advance()
        {
            while (m_Stack.Count > 0 && !m_Done)
            {
                IEnumerator e = m_Stack.Peek();
                bool moved;
                try
                {
                    moved = e.MoveNext();
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                    break;
                }
                if (m_Done)
                {
                    return;
                }
                if (!moved)
                {
                    m_Stack.Pop();
                    continue;
                }
                if (e.Current is IEnumerator nested)
                {
                    m_Stack.Push(nested);
                    continue;
                }
                m_Wait = e.Current;
                m_WaitFrame = Time.frameCount;
                m_WaitUntil = m_Wait is WaitForSeconds s ? Time.time + s.m_Seconds
                    : m_Wait is WaitForSecondsRealtime r ? Time.realtimeSinceStartup + r.m_Seconds : 0f;
                return;
            }
            Finish();
        }

        bool Ready(EPhase phase)
        {
            switch (m_Wait)
            {
                case WaitForFixedUpdate _: return phase == EPhase.Fixed;
                case WaitForEndOfFrame _: return phase == EPhase.EndOfFrame;
            }
            if (phase != EPhase.Update || Time.frameCount <= m_WaitFrame)
            {
                return false;
            }
            switch (m_Wait)
            {
                case WaitForSeconds _: return Time.time >= m_WaitUntil;
                case WaitForSecondsRealtime _: return Time.realtimeSinceStartup >= m_WaitUntil;
                case Coroutine c: return c.m_Done;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }

        /// <summary>Resumes, once each, the coroutines whose wait is over in this phase of the frame.</summary>
        internal static void Resume(EPhase phase)
        {
            foreach (Coroutine c in s_Running.ToArray())
            {
                if (c.m_Done)
                {
                    continue;
                }
                if (c.m_Owner == null || !c.m_Owner.gameObject.activeInHierarchy)
                {
                    c.Finish();
                }
                else if (c.Ready(phase))
                {
                    c.Advance();
                }
            }
        }
    }
}
