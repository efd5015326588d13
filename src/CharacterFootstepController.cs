/*
 * Emits footstep particles and plays a sound each time a trigger collider is entered, using the
 * effect for the current surface type. Awake takes the first configured effect and instantiates
 * its particle prefab, and SetSurfaceType swaps to the effect whose Environment matches, replacing
 * the particle object. A cooldown, drained in FixedUpdate where Time.deltaTime gives the fixed
 * step, limits triggers to one every m_CooldownTimer seconds. Looping effects emit nothing per
 * step.
 */
using UnityEngine;

public sealed class CharacterFootstepController : MonoBehaviour
{
    [SerializeField]
    private FootstepEffect[] m_SurfaceEffects;

    [SerializeField]
    private float m_CooldownTimer = 0.1f;
    

    private FootstepEffect m_CurrentSurface;
    private float m_Cooldown;

    private ParticleSystem m_Particles;
    private Transform m_ParticleTransform;

    private void Awake()
    {
        if (m_SurfaceEffects.Length > 0)
        {
            m_CurrentSurface = m_SurfaceEffects[0];

            if (m_CurrentSurface.ParticlesPrefab != null)
            {
                // Instantiates a copy of the prefab's GameObject and keeps its ParticleSystem,
                // which SetParticleSystem parents to this object.
                SetParticleSystem((Instantiate(m_CurrentSurface.ParticlesPrefab.gameObject) as GameObject).GetComponent(typeof(ParticleSystem)) as ParticleSystem);
            }
        }
        else
        {
            Debug.LogError("No Surface effects detected on " + base.gameObject.name + ". CharacterFootstepController will be disabled");
            this.enabled = false;
        }
    }

    private void Start()
    {
        m_Cooldown = 0.0f;
    }

    private void FixedUpdate()
    {
        m_Cooldown = Mathf.Max(m_Cooldown - Time.deltaTime, 0.0f);
    }

    private void OnTriggerEnter(Collider col)
    {
        // Any trigger within 0.1 seconds (by default) of the previous one is dropped, and looping
        // surfaces skip per-step effects entirely.
        if (m_CurrentSurface.IsLoopingEffect || m_Cooldown > 0.0f)
        {
            return;
        }

        if (m_Particles != null && m_SurfaceEffects.Length > 0)
        {
            // The emitter moves to the collider's world position first, then the direction and
            // offset are applied in the parent's local space.
            m_ParticleTransform.position = col.transform.position;
            m_ParticleTransform.localRotation = Quaternion.LookRotation(m_CurrentSurface.EmitterForwardVector);
            m_ParticleTransform.localPosition += m_CurrentSurface.EmitterOffset;

            m_Particles.Emit(m_CurrentSurface.ParticleEmitCount);
        }

        if (m_CurrentSurface.Sfx != null)
        {
            m_CurrentSurface.Sfx.Play();
        }

        m_Cooldown = m_CooldownTimer;
    }

    /// <summary>
    /// Change the current Particle System.
    /// </summary>
    /// <param name="p_System">The new Particle System</param>
    private void SetParticleSystem(ParticleSystem p_System)
    {
        if (p_System == null)
        {
            return;
        }

        // World simulation keeps emitted particles in place as the character moves on.
        p_System.simulationSpace = ParticleSystemSimulationSpace.World;

        m_Particles = p_System;
        m_ParticleTransform = p_System.transform;
        // Passing true keeps the instance's current world position when it becomes a child.
        m_ParticleTransform.SetParent(this.transform, true);
    }

    /// <summary>
    /// Set the surface type to change the collision particles and audio played.
    /// </summary>
    public void SetSurfaceType(EEnvironment inType)
    {
        // Checks every effect, so if several match, the last one wins. If none matches, the
        // current surface and particles stay as they were.
        foreach (FootstepEffect effect in m_SurfaceEffects)
        {
            if (inType == effect.Environment)
            {
                m_CurrentSurface = effect;

                if (m_Particles != null)
                {
                    Destroy( m_Particles.gameObject );
                }

                if (effect.ParticlesPrefab != null)
                {
                    SetParticleSystem((Instantiate(effect.ParticlesPrefab.gameObject) as GameObject).GetComponent(typeof(ParticleSystem)) as ParticleSystem);
                }
                
                if (effect.IsLoopingEffect)
                {
                    // Looping emitters are placed once at the offset, since they get no
                    // per-trigger repositioning.
                    m_ParticleTransform.localPosition = m_CurrentSurface.EmitterOffset;
                }
            }
        }
    }
}
