// Stand-in for UnityEngine.Animation (legacy): states of the clips the host adds, advanced each frame after Update; nothing moves.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animation : Behaviour
    {
        readonly List<AnimationState> m_States = new List<AnimationState>();

        /// <summary>The default clip, played by Play().</summary>
        public AnimationClip clip { get; set; }

        /// <summary>Also how the host gives the component the clips of the missing asset.</summary>
        public void AddClip(AnimationClip clip, string newName)
        {
            m_States.RemoveAll(s => s.name == newName);
            m_States.Add(new AnimationState { name = newName, clip = clip });
        }

        public AnimationState this[string name]
        {
            get
            {
                if (clip != null && name == clip.name && m_States.Find(s => s.name == name) == null)
                {
                    AddClip(clip, clip.name);
                }
                return m_States.Find(s => s.name == name);
            }
        }

        public bool isPlaying { get { return m_States.Exists(s => s.enabled); } }

        public bool IsPlaying(string name) { return this[name] is AnimationState s && s.enabled; }

        public bool Play() { return clip != null && Play(clip.name); }

        /// <summary>Plays the state, stopping the others on its layer; one already playing goes on from where it is.</summary>
        public bool Play(string animation)
        {
            AnimationState state = this[animation];
            if (state == null)
            {
                return false;
            }
            foreach (AnimationState s in m_States)
            {
                if (s != state && s.layer == state.layer)
                {
                    Rewind(s);
                }
            }
            state.enabled = true;
            state.weight = 1f;
            return true;
        }

        public void CrossFade(string animation, float fadeLength = 0.3f) { Play(animation); }

        static void Rewind(AnimationState s)
        {
            s.enabled = false;
            s.time = 0f;
        }

        public void Stop() { m_States.ForEach(Rewind); }

        public void Stop(string name)
        {
            if (this[name] is AnimationState s)
            {
                Rewind(s);
            }
        }

        public void Sample() { }
        public void SyncLayer(int layer) { }

        /// <summary>The frame's step: playing states advance; a clip that plays once stops at its end.</summary>
        internal static void UpdateAll()
        {
            foreach (GameObject go in EngineHost.SceneObjects)
            {
                foreach (Animation a in go.GetComponents<Animation>())
                {
                    if (!a.isActiveAndEnabled)
                    {
                        continue;
                    }
                    foreach (AnimationState s in a.m_States)
                    {
                        if (s.enabled)
                        {
                            s.time += Time.deltaTime * s.speed;
                            if ((s.clip.wrapMode == WrapMode.Once || s.clip.wrapMode == WrapMode.Default) && s.time >= s.length)
                            {
                                Rewind(s);
                            }
                        }
                    }
                }
            }
        }
    }
}
