// Stand-in for UnityEngine.MonoBehaviour: script components with coroutines and Invoke.
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken;
        internal bool m_OnEnableCalled;
        internal bool m_Started;

        public static void print(object message) { Debug.Log(message); }

        public Coroutine StartCoroutine(IEnumerator routine) { return Coroutine.Start(this, routine, null); }

        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            object routine = Messages.Invoke(this, methodName, value == null ? new object[0] : new[] { value });
            return routine is IEnumerator e ? Coroutine.Start(this, e, methodName) : null;
        }

        public void StopCoroutine(Coroutine routine) { Coroutine.Stop(this, c => c == routine); }
        public void StopCoroutine(IEnumerator routine) { Coroutine.Stop(this, c => c.m_Root == routine); }
        public void StopCoroutine(string methodName) { Coroutine.Stop(this, c => c.m_MethodName == methodName); }
        public void StopAllCoroutines() { Coroutine.Stop(this, c => true); }

        public void Invoke(string methodName, float time) { Invoker.Add(this, methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { Invoker.Add(this, methodName, time, repeatRate); }
        public void CancelInvoke() { Invoker.Cancel(this, null); }
        public void CancelInvoke(string methodName) { Invoker.Cancel(this, methodName); }
        public bool IsInvoking() { return Invoker.IsInvoking(this, null); }
        public bool IsInvoking(string methodName) { return Invoker.IsInvoking(this, methodName); }
    }
}
