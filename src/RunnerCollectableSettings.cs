/*
 * Per-prefab tuning that RunnerCollectable reads from each spawned instance: Reset applies the
 * variation ranges, score and high-reward height, while Collect uses the mesh, particle and audio
 * options.
 */
using UnityEngine;

public class RunnerCollectableSettings : MonoBehaviour
{
    public bool m_OnCollectedShowParticles;
    public bool m_OnCollectedHideMesh;
    public AudioClip m_OnCollectedAudioClip;

    #region Randomisation settings
    public Vector3 m_PositionVariation = new Vector3(0.0f, 0.0f, 0.0f);
    public Vector3 m_RotationVariation = new Vector3(0.0f, 10.0f, 0.0f);
    public Vector3 m_ScaleVariation = new Vector3(0.0f, 0.0f, 0.0f);

    public bool m_UniformScaleVariation = true;

    [Range(0, 10)]
    public float m_SinRandomAmplifyMax = 1.5f;
    [Range(0, 10)]
    public float m_SinRandomFreqMax = 1.5f;
    #endregion

    public float m_JumpClearHeight = 5f;
    /// <summary>
    /// Reset adds this to the start height only for HighReward collectables.
    /// </summary>
    public float m_HighRewardHeight = 3f;

    public int m_OnCollectedScore = 1;
    /// <summary>
    /// Emitted by Collect only when m_OnCollectedShowParticles is set and a ParticleSystem was
    /// found.
    /// </summary>
    public int m_OnCollectedParticleCount = 30;

    public float m_Volume = 1.0f;
    public float m_Pitch = 1.0f;
}
