// Stand-in for UnityEngine.RuntimeAnimatorController: the controller asset, its states built by the host and shared by every Animator using it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        internal readonly List<AnimatorControllerState> m_States = new List<AnimatorControllerState>();
        internal readonly HashSet<int> m_Triggers = new HashSet<int>();

        /// <summary>Host-only: adds a state as the missing asset holds it; the first added is the default state.
        /// e.g. c.AddState("GoodChore", 3f, false, typeof(AnimStateBehaviourGoodChoreState)).When("GoodChore").Then("BearShake");
        /// c.AddState("Walk", 1f, true).When("Speed", AnimatorConditionMode.Greater, 0.1f).</summary>
        public AnimatorControllerState AddState(string name, float length, bool loop = false, params Type[] behaviours)
        {
            var state = new AnimatorControllerState(name, length, loop, behaviours);
            m_States.Add(state);
            return state;
        }

        /// <summary>Host-only: declares a parameter of the asset a Trigger, so that SetBool(name, true) sets it as SetTrigger does
        /// and the state it enters uses it up (Unity lets SetBool set a trigger).</summary>
        public void AddTrigger(string name) { m_Triggers.Add(Animator.StringToHash(name)); }

        internal int IndexOf(string stateName) { return m_States.FindIndex(s => s.name == stateName); }
    }
}
