using UnityEngine;

public class RunnerCollectable : DodgeAndCollectCollectable
{
    [HideInInspector] public RunnerMain.eCollectableType m_CollectableType;
    public GameObject m_CollectableInstance;
    protected RunnerCollectableSettings m_CollectableSettings;
    protected MeshRenderer[] m_MeshRenderers;

    /// <summary>
    /// The type of collectable used, which may affect clean up behaviour
    /// </summary>
    protected RunnerMain.eCollectableType m_PrevCollectableType;

    /// <summary>
    /// Reset all variables
    /// </summary>
    /// <param name="inStartPosition"></param>
    /// <param name="inLaneIndex"></param>
    public void Reset(Vector3 inStartPosition, Vector3 inStartRotation, Vector3 inStartScale, int inLaneIndex, float inCreationAngle, GameObject inCollectablePrefab, float inCollectablePositionX)
    {
        //reset states
        m_IsAlive = true;
        // Cleared here so a pooled object reused from an earlier run can be collected and hidden
        // again.
        m_IsCollected = false;

        //if no instance has been created, create one
        if(m_CollectableInstance == null)
        {
            //create instance of current collectable prefab and set scale
            m_CollectableInstance = Instantiate(inCollectablePrefab, Vector3.zero, Quaternion.identity) as GameObject;
        }
        else if(m_PrevCollectableType != RunnerMain.eCollectableType.Empty && m_PrevCollectableType != m_CollectableType)
        {
            //if instance of different type, destroy and create another
            Destroy(m_CollectableInstance);
            // Its particles go with it, so they are looked up again on the new instance.
            m_Particles = null;
            // The old instance is replaced only when the type changes; a reset with the same type
            // reuses it and ignores the new prefab.
            m_CollectableInstance = Instantiate(inCollectablePrefab, Vector3.zero, Quaternion.identity) as GameObject;
        }
        Transform collectableInstanceTransform = m_CollectableInstance.transform;
        
        //get settings
        m_CollectableSettings = m_CollectableInstance.GetComponent<RunnerCollectableSettings>();
        if(m_CollectableSettings == null)
            Debug.LogWarning(this + " could not find " + typeof(RunnerCollectableSettings) + " Component!");

        //set settings
        m_OnCollectedScore = m_CollectableSettings.m_OnCollectedScore;

        //get and set particles
        if(m_CollectableSettings.m_OnCollectedShowParticles && m_Particles == null)
        {
            // Particles are looked up once per instance.
            m_Particles = m_CollectableInstance.GetComponentInChildren<ParticleSystem>();
            if(m_Particles == null)
                Debug.LogWarning(this + " could not find " + typeof(ParticleSystem) + " Component!");
            else
                m_Particles.transform.localPosition = collectableInstanceTransform.localPosition;
        }

        //get and set meshes
        m_MeshRenderers = m_CollectableInstance.GetComponentsInChildren<MeshRenderer>();
        // GetComponentsInChildren gives an empty array rather than null when nothing is found, so
        // a missing renderer shows up as Length 0.
        if(m_MeshRenderers == null)
            Debug.LogWarning(this + " could not find any " + typeof(MeshRenderer) + " Component!");
        else
        {
            // Meshes hidden by an earlier Collect or Kill are shown again for reuse.
            for(int i = 0; i < m_MeshRenderers.Length; i++)
                m_MeshRenderers[i].enabled = true;
        }

        //set transform parent
        collectableInstanceTransform.parent = m_Transform;

        //apply position
        collectableInstanceTransform.localPosition = inCollectablePrefab.transform.localPosition + (new Vector3(inCollectablePositionX, 0.0f, 0.0f)) + LucidStaticUtils.RandomV3(m_CollectableSettings.m_PositionVariation, false, false);

        //apply rotation
        collectableInstanceTransform.localEulerAngles = inCollectablePrefab.transform.localEulerAngles + LucidStaticUtils.RandomV3(m_CollectableSettings.m_RotationVariation, false, false);

        //apply scale
        collectableInstanceTransform.localScale = inCollectablePrefab.transform.localScale + LucidStaticUtils.RandomV3(m_CollectableSettings.m_ScaleVariation, m_CollectableSettings.m_UniformScaleVariation, false);

        if(m_CollectableType == RunnerMain.eCollectableType.HighReward)
            inStartPosition.y += m_CollectableSettings.m_HighRewardHeight;

        //apply starting position and lane
        m_Transform.localPosition = inStartPosition;
        m_LaneIndex = inLaneIndex;

        //apply starting rotation and angle
        m_Transform.rotation = Quaternion.identity;
        // Rotation is cleared first so the creation angle is absolute. Move then spins the item
        // about Y by speed times deltaTime each frame.
        m_Transform.Rotate(Vector3.up, -inCreationAngle);

        //store collectable type for clean up check next reset
        m_PrevCollectableType = m_CollectableType;
    }
    #region Virtual methods
    /// <summary>
    /// Moves the collectable object on each frame by using transform.Rotate
    /// </summary>
    public override void Move(float inSpeed)
    {
        m_Transform.Rotate(Vector3.up, inSpeed*Time.deltaTime);
    }

    /// <summary>
    /// When the collectable is collected
    /// </summary>
    public override void Collect()
    {
        m_IsCollected = true;

        if(m_CollectableSettings.m_OnCollectedHideMesh && m_MeshRenderers.Length > 0)
        {
            for(int i = 0; i < m_MeshRenderers.Length; i++)
                m_MeshRenderers[i].enabled = false;
        }

        if(m_CollectableSettings.m_OnCollectedShowParticles && m_Particles != null)
        {
            m_Particles.Play();
            // Emit adds a burst of m_OnCollectedParticleCount on top of the system's normal
            // emission.
            m_Particles.Emit(m_CollectableSettings.m_OnCollectedParticleCount);
        }

        //Play some audio for fun
        NGUITools.PlaySound(m_CollectableSettings.m_OnCollectedAudioClip, m_CollectableSettings.m_Volume, m_CollectableSettings.m_Pitch);
    }

    /// <summary>
    /// Kill the collectable, but the collectable has yet to collected.
    /// In this case, only the mesh is hidden.
    /// </summary>
    public override void Kill()
    {
        m_IsAlive = false;

        //hide the meshes if it has not been collected
        if(!m_IsCollected && m_MeshRenderers.Length > 0)
        {
            for(int i = 0; i < m_MeshRenderers.Length; i++)
                m_MeshRenderers[i].enabled = false;
        }

        if(m_CollectableSettings.m_OnCollectedShowParticles && m_Particles != null)
        {
            // Stopping lets particles already emitted fade out naturally.
            m_Particles.Stop();
        }
    }

    public RunnerCollectableSettings GetSettings()
    {
        return m_CollectableSettings;
    }
    #endregion
}
