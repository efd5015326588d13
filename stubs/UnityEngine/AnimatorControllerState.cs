// Stand-in for a state of the missing Animator Controller asset, as the host builds it: a clip length, what enters it, what follows it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AnimatorControllerState
    {
        public readonly string name;
        /// <summary>Seconds the state's clip lasts at speed 1.</summary>
        public readonly float length;
        public readonly bool loop;
        /// <summary>The StateMachineBehaviour types on the state; each Animator makes its own instances.</summary>
        public readonly Type[] behaviours;

        internal string m_Parameter;
        internal int m_ParameterId;
        internal AnimatorConditionMode m_Mode;
        internal float m_Threshold;
        internal string m_Next;
        internal int m_AndId;
        internal AnimatorConditionMode? m_AndMode;
        internal readonly List<(float time, string function, object parameter)> m_Events = new List<(float, string, object)>();

        internal AnimatorControllerState(string name, float length, bool loop, Type[] behaviours)
        {
            this.name = name;
            this.length = length;
            this.loop = loop;
            this.behaviours = behaviours;
        }

        /// <summary>The condition that enters the state: a bool or trigger (If/IfNot) or a number compared with the threshold.
        /// Without one, the state is entered only by Play, as the default state or as another's Then.</summary>
        public AnimatorControllerState When(string parameter, AnimatorConditionMode mode = AnimatorConditionMode.If, float threshold = 0f)
        {
            m_Parameter = parameter;
            m_ParameterId = Animator.StringToHash(parameter);
            m_Mode = mode;
            m_Threshold = threshold;
            return this;
        }

        /// <summary>A second condition of the transition into the state, on a bool (If/IfNot), that must hold as well.</summary>
        public AnimatorControllerState And(string parameter, AnimatorConditionMode mode = AnimatorConditionMode.If)
        {
            m_AndId = Animator.StringToHash(parameter);
            m_AndMode = mode;
            return this;
        }

        /// <summary>An event of the state's clip: at that time of each play of the clip, the function is called with the parameter
        /// (a float, int, string or Object) on the scripts of the animator's object, as Unity's AnimationEvent.</summary>
        public AnimatorControllerState Event(float time, string function, object parameter = null)
        {
            m_Events.Add((time, function, parameter));
            return this;
        }

        /// <summary>The state entered when this one's clip ends (else the default state).</summary>
        public AnimatorControllerState Then(string next)
        {
            m_Next = next;
            return this;
        }
    }
}
