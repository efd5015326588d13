using UnityEngine;

/// <summary>
/// Wildlife in the world, such as butterflies, that takes off when touched or startled and settles
/// again after a while.
/// </summary>
public class TouchableWorldParticle : MonoBehaviour
{
    public ParticleSystem m_IdleParticles;
    public ParticleSystem m_TouchedParticles;
    public AudioVariationAsset m_TouchedAudio;
    public float m_SettleTime = 5.0f;

    void MESSAGE_OnTouch()
    {
        ApplyTouchedAction(true);
    }

    /// <summary>
    /// Takes off; a direct touch (p_Touched) also plays the touched sound.
    /// </summary>
    public void ApplyTouchedAction(bool p_Touched)
    {
        if (m_IdleParticles != null)
        {
            m_IdleParticles.Stop();
        }
        if (m_TouchedParticles != null)
        {
            m_TouchedParticles.Play();
        }
        if (p_Touched && m_TouchedAudio != null)
        {
            m_TouchedAudio.Play();
        }
        CancelInvoke("Settle");
        Invoke("Settle", m_SettleTime);
    }

    void Settle()
    {
        if (m_IdleParticles != null)
        {
            m_IdleParticles.Play();
        }
    }
}
