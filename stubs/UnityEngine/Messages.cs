// Stand-in for Unity's message dispatch: calls script methods by name, private ones too, logging what they throw.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        static readonly Dictionary<(Type, string), List<MethodInfo>> s_Methods = new Dictionary<(Type, string), List<MethodInfo>>();

        static List<MethodInfo> Find(Type type, string name)
        {
            if (!s_Methods.TryGetValue((type, name), out List<MethodInfo> found))
            {
                found = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition
                            && !found.Exists(f => f.GetBaseDefinition() == m.GetBaseDefinition()))
                        {
                            found.Add(m);
                        }
                    }
                }
                s_Methods[(type, name)] = found;
            }
            return found;
        }

        /// <summary>The method that takes the value (or, as Unity, the one that takes nothing), or null; a derived class's method hides a base class's of the same name.</summary>
        static MethodInfo Pick(Type type, string name, object value, bool hasValue)
        {
            MethodInfo none = null;
            foreach (MethodInfo m in Find(type, name))
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0)
                {
                    none = none ?? m;
                }
                else if (hasValue && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value)))
                {
                    return m;
                }
            }
            return none;
        }

        internal static bool Has(Type type, string name) { return Find(type, name).Count > 0; }

        /// <summary>Calls a method by name; a coroutine method is started as Unity starts Start or a message that returns IEnumerator.</summary>
        internal static object Invoke(MonoBehaviour target, string name, object[] args)
        {
            MethodInfo m = Pick(target.GetType(), name, args.Length > 0 ? args[0] : null, args.Length > 0);
            if (m == null)
            {
                return null;
            }
            return Call(target, m, args);
        }

        static object Call(MonoBehaviour target, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : args, null);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return null;
            }
        }

        /// <summary>A lifecycle or engine message with no argument; coroutine forms (IEnumerator Start) are started.</summary>
        internal static void Lifecycle(MonoBehaviour target, string name, params object[] args)
        {
            MethodInfo m = Pick(target.GetType(), name, args.Length > 0 ? args[0] : null, args.Length > 0);
            // Any message that returns IEnumerator is started here, Update too, which Unity does
            // not run as a coroutine.
            if (m != null && Call(target, m, args) is IEnumerator routine)
            {
                target.StartCoroutine(routine);
            }
        }

        internal static void Send(IEnumerable<GameObject> targets, string name, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (GameObject go in targets)
            {
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (c is MonoBehaviour mb && !mb.m_Destroyed)
                    {
                        MethodInfo m = Pick(mb.GetType(), name, value, true);
                        if (m != null)
                        {
                            received = true;
                            Call(mb, m, new[] { value });
                        }
                    }
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + name + " has no receiver!");
            }
        }
    }
}
