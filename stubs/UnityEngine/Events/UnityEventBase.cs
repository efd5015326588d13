// Stand-in for UnityEngine.Events.UnityEventBase: the listeners set in the inspector (persistent calls), copied with their object.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    [Serializable]
    public abstract class UnityEventBase
    {
        [Serializable]
        internal sealed class PersistentCall
        {
            internal Object m_Target;
            internal string m_MethodName;
            internal object m_Argument;
        }

        List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        /// <summary>Host-only: a listener as the scene or prefab sets it in the inspector: the target's public method, with one argument or none.</summary>
        public void AddPersistentListener(Object target, string methodName, object argument = null)
        {
            m_PersistentCalls.Add(new PersistentCall { m_Target = target, m_MethodName = methodName, m_Argument = argument });
        }

        public int GetPersistentEventCount() { return m_PersistentCalls.Count; }

        internal void InvokePersistent()
        {
            foreach (PersistentCall call in m_PersistentCalls.ToArray())
            {
                if (call.m_Target == null)
                {
                    continue;
                }
                object[] args = call.m_Argument == null ? new object[0] : new[] { call.m_Argument };
                MethodInfo m = call.m_Target.GetType().GetMethod(call.m_MethodName, BindingFlags.Instance | BindingFlags.Public, null, Array.ConvertAll(args, a => a.GetType()), null);
                try
                {
                    m?.Invoke(call.m_Target, BindingFlags.DoNotWrapExceptions, null, args, null);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
