using UnityEngine;

/// <summary>
/// Sets how many particles the particle systems on its object and below it emit, such as the
/// number of bees in a swarm.
/// </summary>
public class ParticleEmitCountModifier : MonoBehaviour
{
    public void SetNumberOfBees(float p_Count)
    {
        foreach (ParticleSystem system in GetComponentsInChildren<ParticleSystem>())
        {
            ParticleSystem.EmissionModule emission = system.emission;
            emission.rate = p_Count;
        }
    }
}
