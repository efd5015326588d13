// Stand-in for UnityEngine.ParticleSystem (Unity 5.3 names): it plays for its duration (for ever when looping) and its particles
// live their lifetime after emission ends; nothing is drawn.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        /// <summary>A value given as a constant; the host sets it as the missing asset would.</summary>
        public struct MinMaxCurve
        {
            public float constant { get; set; }

            public MinMaxCurve(float constant) { this.constant = constant; }

            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        /// <summary>A view of the system's emission settings, as Unity's module.</summary>
        public struct EmissionModule
        {
            readonly ParticleSystem m_System;

            internal EmissionModule(ParticleSystem system) { m_System = system; }

            public bool enabled { get { return m_System.m_EmissionEnabled; } set { m_System.m_EmissionEnabled = value; } }
            public MinMaxCurve rate { get { return m_System.m_Rate; } set { m_System.m_Rate = value; } }
        }

        internal bool m_EmissionEnabled = true;
        internal MinMaxCurve m_Rate = 10f;
        bool m_Emitting, m_Paused;
        float m_Time, m_AliveUntil;

        /// <summary>Seconds one cycle lasts; host-set as the missing asset would hold it.</summary>
        public float duration { get; set; } = 5f;
        public bool loop { get; set; } = true;
        public float startLifetime { get; set; } = 5f;
        public ParticleSystemSimulationSpace simulationSpace { get; set; }
        public uint randomSeed { get; set; }
        public EmissionModule emission { get { return new EmissionModule(this); } }

        /// <summary>Emitting: from Play until Stop, or until the duration has passed when not looping.</summary>
        public bool isPlaying { get { return m_Emitting && !m_Paused; } }
        public bool isPaused { get { return m_Paused; } }
        /// <summary>Not playing, not paused and no particle alive.</summary>
        public bool isStopped { get { return !m_Emitting && !m_Paused && m_Time >= m_AliveUntil; } }
        public float time { get { return m_Time; } }

        ParticleSystem[] Family(bool withChildren) { return withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this }; }

        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem ps in Family(withChildren))
            {
                if (!ps.m_Emitting && !ps.m_Paused)
                {
                    ps.m_Time = 0f;
                    ps.m_AliveUntil = 0f;
                }
                ps.m_Emitting = true;
                ps.m_Paused = false;
            }
        }

        public void Stop(bool withChildren = true)
        {
            foreach (ParticleSystem ps in Family(withChildren))
            {
                ps.m_Emitting = false;
                ps.m_Paused = false;
            }
        }

        public void Pause(bool withChildren = true)
        {
            foreach (ParticleSystem ps in Family(withChildren))
            {
                ps.m_Paused = true;
            }
        }

        public void Clear(bool withChildren = true)
        {
            foreach (ParticleSystem ps in Family(withChildren))
            {
                ps.m_AliveUntil = ps.m_Time;
            }
        }

        /// <summary>Emits particles now, which live their lifetime.</summary>
        public void Emit(int count)
        {
            if (count > 0)
            {
                m_AliveUntil = System.Math.Max(m_AliveUntil, m_Time + startLifetime);
            }
        }

        /// <summary>The frame's step for each system on an active object.</summary>
        internal static void UpdateAll()
        {
            foreach (GameObject go in EngineHost.SceneObjects)
            {
                foreach (ParticleSystem ps in go.GetComponents<ParticleSystem>())
                {
                    if (go.activeInHierarchy && !ps.m_Paused && (ps.m_Emitting || ps.m_Time < ps.m_AliveUntil))
                    {
                        ps.m_Time += Time.deltaTime;
                        if (ps.m_Emitting && ps.m_EmissionEnabled && ps.m_Rate.constant > 0f)
                        {
                            ps.Emit(1);
                        }
                        if (ps.m_Emitting && !ps.loop && ps.m_Time >= ps.duration)
                        {
                            ps.m_Emitting = false;
                        }
                    }
                }
            }
        }
    }
}
