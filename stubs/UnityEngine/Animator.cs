// Stand-in for UnityEngine.Animator: parameters and the states of its controller asset, stepped each frame after Update; nothing moves.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A state is entered by Play, as the default or a following state, or when its condition newly holds: once a
    /// parameter's condition has entered a state it must clear before it enters one again, and a trigger is used up. It is left
    /// when a non-looping clip's length has passed (to its Then, else the default state), when its bool or number condition
    /// clears (to the default state), or when another state's condition newly holds. OnStateEnter/Update/Exit go to its behaviours.</summary>
    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public bool applyRootMotion { get; set; }
        public float speed { get; set; } = 1f;

        [NonSerialized] Dictionary<int, float> m_Values = new Dictionary<int, float>();
        [NonSerialized] HashSet<int> m_Triggers = new HashSet<int>();
        [NonSerialized] RuntimeAnimatorController m_BuiltFor;
        [NonSerialized] List<StateMachineBehaviour>[] m_Behaviours;
        [NonSerialized] bool[] m_Spent;
        [NonSerialized] int m_Current = -1;
        [NonSerialized] float m_Time;
        [NonSerialized] string m_Pending;

        /// <summary>The same id for the same name on every run (FNV-1a).</summary>
        public static int StringToHash(string name)
        {
            uint hash = 2166136261;
            foreach (char c in name)
            {
                hash = (hash ^ c) * 16777619;
            }
            return (int)hash;
        }

        float Value(int id) { return m_Values.TryGetValue(id, out float v) ? v : 0f; }

        public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }
        public void SetFloat(int id, float value) { m_Values[id] = value; }
        public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
        public float GetFloat(int id) { return Value(id); }
        public void SetInteger(string name, int value) { SetInteger(StringToHash(name), value); }
        public void SetInteger(int id, int value) { m_Values[id] = value; }
        public int GetInteger(string name) { return GetInteger(StringToHash(name)); }
        public int GetInteger(int id) { return (int)Value(id); }
        public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
        public void SetBool(int id, bool value)
        {
            m_Values[id] = value ? 1f : 0f;
            if (value && runtimeAnimatorController != null && runtimeAnimatorController.m_Triggers.Contains(id))
            {
                m_Triggers.Add(id);
            }
        }
        public bool GetBool(string name) { return GetBool(StringToHash(name)); }
        public bool GetBool(int id) { return Value(id) != 0f; }
        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
        public void SetTrigger(int id) { m_Triggers.Add(id); m_Values[id] = 1f; }
        public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }
        public void ResetTrigger(int id) { m_Values[id] = 0f; }

        /// <summary>Enters the state at the next animation step.</summary>
        public void Play(string stateName) { m_Pending = stateName; }
        public void CrossFade(string stateName, float transitionDuration) { Play(stateName); }

        /// <summary>Back to the start: parameters cleared and the default state entered at the next step.</summary>
        public void Rebind()
        {
            m_Values.Clear();
            m_Current = -1;
            m_Pending = null;
            if (m_Spent != null)
            {
                Array.Clear(m_Spent, 0, m_Spent.Length);
            }
        }

        public T GetBehaviour<T>() where T : StateMachineBehaviour
        {
            T[] found = GetBehaviours<T>();
            return found.Length > 0 ? found[0] : null;
        }

        public T[] GetBehaviours<T>() where T : StateMachineBehaviour
        {
            var found = new List<T>();
            if (Build())
            {
                foreach (List<StateMachineBehaviour> list in m_Behaviours)
                {
                    list.ForEach(b => { if (b is T t) found.Add(t); });
                }
            }
            return found.ToArray();
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return Build() && m_Current >= 0 ? Info(m_Current) : new AnimatorStateInfo(); }

        AnimatorStateInfo Info(int index)
        {
            AnimatorControllerState s = runtimeAnimatorController.m_States[index];
            return new AnimatorStateInfo
            {
                m_Name = s.name, shortNameHash = StringToHash(s.name), fullPathHash = StringToHash("Base Layer." + s.name),
                length = s.length, loop = s.loop, normalizedTime = s.length > 0f ? m_Time / s.length : 1f,
            };
        }

        /// <summary>This animator's own behaviour instances for the controller's states, made once a controller.</summary>
        bool Build()
        {
            RuntimeAnimatorController c = runtimeAnimatorController;
            if (c == null || c.m_States.Count == 0)
            {
                return false;
            }
            if (!ReferenceEquals(m_BuiltFor, c))
            {
                m_BuiltFor = c;
                m_Behaviours = c.m_States.ConvertAll(s => new List<StateMachineBehaviour>(Array.ConvertAll(s.behaviours, t => (StateMachineBehaviour)ScriptableObject.CreateInstance(t)))).ToArray();
                m_Spent = new bool[c.m_States.Count];
                m_Current = -1;
            }
            return true;
        }

        bool Holds(AnimatorControllerState s)
        {
            if (s.m_Parameter == null)
            {
                return false;
            }
            if (s.m_AndMode.HasValue && (Value(s.m_AndId) != 0f) != (s.m_AndMode == AnimatorConditionMode.If))
            {
                return false;
            }
            float v = Value(s.m_ParameterId);
            switch (s.m_Mode)
            {
                case AnimatorConditionMode.IfNot: return v == 0f;
                case AnimatorConditionMode.Greater: return v > s.m_Threshold;
                case AnimatorConditionMode.Less: return v < s.m_Threshold;
                case AnimatorConditionMode.Equals: return v == s.m_Threshold;
                case AnimatorConditionMode.NotEqual: return v != s.m_Threshold;
                default: return v != 0f;
            }
        }

        void Call(int index, Action<StateMachineBehaviour, AnimatorStateInfo> call)
        {
            AnimatorStateInfo info = Info(index);
            foreach (StateMachineBehaviour b in m_Behaviours[index].ToArray())
            {
                try
                {
                    call(b, info);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        void Enter(int index)
        {
            if (m_Current >= 0)
            {
                Call(m_Current, (b, info) => b.OnStateExit(this, info, 0));
            }
            List<AnimatorControllerState> states = runtimeAnimatorController.m_States;
            AnimatorControllerState s = states[index];
            m_Current = index;
            m_Time = 0f;
            for (int i = 0; i < states.Count; i++)
            {
                m_Spent[i] |= s.m_Parameter != null && states[i].m_ParameterId == s.m_ParameterId && Holds(states[i]);
            }
            if (s.m_Parameter != null && m_Triggers.Contains(s.m_ParameterId))
            {
                m_Values[s.m_ParameterId] = 0f;
            }
            Call(index, (b, info) => b.OnStateEnter(this, info, 0));
        }

        /// <summary>The first state, in the order added, whose condition holds and has not yet entered a state.</summary>
        int Newly(int except)
        {
            List<AnimatorControllerState> states = runtimeAnimatorController.m_States;
            for (int i = 0; i < states.Count; i++)
            {
                if (i != except && !m_Spent[i] && Holds(states[i]))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>One animation step: a pending Play, else a state whose condition newly holds, else the end of the clip or of its condition.</summary>
        void Step(float deltaTime)
        {
            if (!Build())
            {
                return;
            }
            List<AnimatorControllerState> states = runtimeAnimatorController.m_States;
            for (int i = 0; i < states.Count; i++)
            {
                m_Spent[i] &= Holds(states[i]);
            }
            int to = m_Pending == null ? -1 : runtimeAnimatorController.IndexOf(m_Pending);
            m_Pending = null;
            if (to < 0 && m_Current < 0)
            {
                to = Math.Max(0, Newly(-1));
            }
            else if (to < 0)
            {
                AnimatorControllerState s = states[m_Current];
                float from = m_Time;
                m_Time += deltaTime * speed;
                Events(s, from, m_Time);
                Call(m_Current, (b, info) => b.OnStateUpdate(this, info, 0));
                to = Newly(m_Current);
                if (to < 0 && m_Current != 0 && s.m_Parameter != null && !m_Triggers.Contains(s.m_ParameterId) && !Holds(s))
                {
                    to = 0;
                }
                if (to < 0 && !s.loop && m_Time >= s.length)
                {
                    to = Math.Max(0, s.m_Next == null ? 0 : runtimeAnimatorController.IndexOf(s.m_Next));
                }
            }
            if (to >= 0)
            {
                Enter(to);
            }
        }

        /// <summary>Sends the clip's events whose time, in each play of a looping clip, falls in [from, to).</summary>
        void Events(AnimatorControllerState s, float from, float to)
        {
            foreach ((float time, string function, object parameter) e in s.m_Events)
            {
                for (float start = s.loop && s.length > 0f ? (float)Math.Floor(from / s.length) * s.length : 0f; start + e.time < to; start += s.length)
                {
                    if (start + e.time >= from)
                    {
                        gameObject.SendMessage(e.function, e.parameter);
                    }
                    if (!s.loop || s.length <= 0f)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>The frame's animation step for every enabled animator on an active object.</summary>
        internal static void UpdateAll()
        {
            foreach (GameObject go in EngineHost.SceneObjects)
            {
                foreach (Animator a in go.GetComponents<Animator>())
                {
                    if (a.isActiveAndEnabled)
                    {
                        a.Step(Time.deltaTime);
                    }
                }
            }
        }
    }
}
