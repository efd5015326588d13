using UnityEngine;

/// <summary>
/// Plays one of its particle effects, picked at random, when the event fires.
/// </summary>
public class RandomParticleEvent : MonoBehaviour
{
    public ParticleSystem[] m_Particles = new ParticleSystem[0];

    public void TriggerEvent()
    {
        if (m_Particles.Length > 0)
        {
            ParticleSystem particles = m_Particles[Random.Range(0, m_Particles.Length)];
            if (particles != null)
            {
                particles.Play();
            }
        }
    }
}
