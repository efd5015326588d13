/*
 * Runs a bee-swatting chore on the main pet, in which the player drags an on-screen tool over a
 * series of bone-attached areas while a bee swarm moves from one area to the next. StartChore
 * either starts swatting at once or turns on the drag-and-drop activation object and waits for
 * MESSAGE_OnDropped to call StartSwatting. StartSwatting binds the attachments, spawns the effects
 * and poses the pet, and the pet's animation-state callbacks then set the flags that HasStarted
 * and HasEnded check. While active, MESSAGE_OnDrag records the touch target and advances through
 * the areas. Each frame ActiveUpdate moves the UI tool, drives audio and particles, and clears the
 * per-drag flags. EndChore picks the pet's ending animation by whether every area was cleared.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public class SwattingChoreMain : ChoreObjectMain, IAnimBehaviourSitIdleState, IAnimBehaviourStandHindIdleState,
    IAnimBehaviourStandIdleState, IAnimBehaviourStandGoodChoreState, IAnimBehaviourStandBadChoreState,
    IAnimBehaviourStandHindScratchEar
{
    /// <summary>
    /// Index into m_ActiveAreaSequenceInstance; it equals Count once every area has been cleared.
    /// </summary>
    private int m_ActiveArea;
    /// <summary>
    /// Brushing time built up on the current area, reset to zero whenever the chore moves to the
    /// next area.
    /// </summary>
    private float m_CurrentAreaTime;
    public List<BoneAttachment> m_BoneAttachments = new List<BoneAttachment>();
    public List<ActiveArea> m_ActiveAreaSequence = new List<ActiveArea>();
    /// <summary>
    /// Per-run copy of m_ActiveAreaSequence built by BindBoneAttachments; the first authored area
    /// stays first and the rest are shuffled.
    /// </summary>
    private List<ActiveArea> m_ActiveAreaSequenceInstance = new List<ActiveArea>();
    public float m_BrushMoveSpeed = 20f;
    public float m_BrushOverStep = 0.75f;
    public float m_IdleResetTime = 2f;
    public Vector2 m_BrushStartPosition = new Vector2(0.5f, 0.9f);
    public float m_AcceptableSpeedThreshold = 0.1f;
    public float m_ToolObjectDepth = 5f;
    public float m_ToolObjectScale = 0.1f;
    public Vector2 m_ToolTouchOffset = new Vector2(0.0f, 0.0f);
    public Vector3 m_ToolObjectOrientationOffset;
    public AudioVariationAsset m_BearStartAudio;
    public AudioVariationAsset m_BearCompleteAudio;
    public AudioVariationAsset m_BearQuitAudio;
    public DragableObject m_ActivationObject;
    public string m_UIToolName;
    public Object m_ToolPrefab;
    [Tooltip("How many bees to reduce the swarm by on each swarm move")]
    public float m_BeeSwarmReduction = 5f;
    /// <summary>
    /// Seeded from the swarm's emission rate, then lowered on each area change with a floor of 4,
    /// and pushed to ParticleEmitCountModifier every update.
    /// </summary>
    private float m_BeeSwarmSize;
    private Transform m_AngryBeesSource;
    private Transform m_AngryBeesTarget;
    /// <summary>
    /// Swarm travel progress from source to target, 0 to 1; reset to 0 on each area change.
    /// </summary>
    private float m_AngryBeesLerp;
    /// <summary>
    /// Used as a rate rather than a duration: the lerp gains this value times deltaTime each frame,
    /// so 0.5 gives a two-second move.
    /// </summary>
    public float m_AngryBeesMovementTime = 1f;
    public GameObject m_AngryBeeExitPoint;
    public ParticleSystem m_AngryBees;
    private ParticleSystem m_AngryBessInstance;
    public ParticleSystem m_OnStartParticleSystem;
    public ParticleSystem m_SwattedBees;
    private ParticleSystem m_SwattedBeesInstance;
    public ParticleSystem m_ToolCreatedPrefab;
    public ParticleSystem m_ToolInUsePrefab;
    public Vector3 m_ToolInUsePrefabLocalOffset;
    public ParticleSystem m_ToolDestroyedPrefab;
    public AudioVariationAsset m_ToolCreatedSound;
    public AudioVariationAsset m_ToolDestroyedSound;
    public AudioVariationAsset m_BrushingSound;
    public float m_BrushingVolume = 1f;
    public Collider m_ActivationVolume;
    [GroupHeader("Camera Targets")]
    public CameraTarget m_PostPrepareCameraTarget;
    [GroupHeader("Audio")]
    public CharacterAudioOptionAsset m_OnPromptCharacterVO;
    [GroupHeader("Audio")]
    public CharacterAudioOptionAsset m_OnBearStandCharacterVO;
    private GameObject m_ToolUI;
    private UIRoot m_UIRoot;
    /// <summary>
    /// Tool destination in UI units, which are screen pixels times the UIRoot pixelSizeAdjustment.
    /// </summary>
    private Vector3 m_BrushDst;
    private Vector3 m_PrevBrushDst;
    private bool m_bActuallyBrushing;
    private float m_IdleTimer;
    /// <summary>
    /// Holds the previous frame's m_Dragging, so ActiveUpdate can tell when a drag has just ended.
    /// </summary>
    private bool m_PreDragging;
    /// <summary>
    /// Set by MESSAGE_OnDrag and cleared at the end of every ActiveUpdate, so it is true only if a
    /// drag message came in since the last update.
    /// </summary>
    private bool m_Dragging;
    private GameObject m_ToolObject;
    private bool m_bOnStartAnimFinished;
    private bool m_bOnEndAnimFinished;
    private bool m_bPlayingDragAnim;
    private bool m_DragInActivationVolume;
    private AudioSource m_BrushAudioPlayer;
    public float m_BrushingSoundBlendRate = 0.1f;
    /// <summary>
    /// Brushing volume fade factor, 0 to 1.
    /// </summary>
    private float m_BrushSoundBlend;
    private float m_WaitingTimer;
    private ParticleSystem m_BrushingInstance;
    private ParticleSystem m_ToolDestroyedInstance;
    private ParticleSystem m_ToolCreatedInstance;
    private ParticleSystem m_OnStartParticleSystemInstance;
    private bool m_ValidDrag;
    private Vector3 m_LastTouchPos;
    private bool m_WaitingOnActivationObject;

    public float m_MinBrushingPitch = 0.5f;
    public float m_MaxBrushingPitch = 1.5f;
    /// <summary>
    /// Tool-to-destination gap at which the brushing pitch reaches m_MaxBrushingPitch.
    /// </summary>
    public float m_MaxBrushingPitchMagnatude = 1f;
    public float m_BrushDistanceThreashold = 1f;

    /// <summary>
    /// Complete only when the base chore is complete and the index has gone past the last area; an
    /// empty sequence satisfies the area check at once.
    /// </summary>
    protected override bool ChoreComplete => base.ChoreComplete && !(m_ActiveArea < m_ActiveAreaSequenceInstance.Count);

    public override ChoreObjectInfo.EChoreType ChoreType => ChoreObjectInfo.EChoreType.Swatting;

    public override void Start()
    {
        base.Start();
        // The volume stays off until the chore actually starts, so drags cannot hit it early.
        if (m_ActivationVolume != null)
            m_ActivationVolume.enabled = false;
    }

    private bool StartSwatting()
    {
        // If the base chore refuses to start, no effects are spawned and no pet pose is set.
        if (!base.StartChore())
            return false;
        BindBoneAttachments();
        // The start effect is created once and then reused, and OnEndAnimFinished destroys it at
        // the end of each run.
        if (m_OnStartParticleSystemInstance == null && m_OnStartParticleSystem != null)
            m_OnStartParticleSystemInstance = Object.Instantiate(m_OnStartParticleSystem);
        if (m_OnStartParticleSystemInstance != null)
            m_OnStartParticleSystemInstance.Play();
        m_AngryBeesSource = null;
        m_AngryBeesTarget = null;
        m_AngryBeesLerp = 0.0f;
        if (m_AngryBees != null)
            m_AngryBessInstance = Object.Instantiate(m_AngryBees);
        if (m_AngryBessInstance != null)
        {
            // BindBoneAttachments has just set m_ActiveArea to 0, so the swarm is placed on the
            // first area's collider when the sequence is not empty.
            m_BeeSwarmSize = m_AngryBessInstance.emission.rate.constant;
            if (m_ActiveArea < m_ActiveAreaSequenceInstance.Count)
            {
                m_AngryBessInstance.transform.position = m_ActiveAreaSequenceInstance[m_ActiveArea].Attachment.Collider.transform.position;
                m_AngryBeesSource = m_ActiveAreaSequenceInstance[m_ActiveArea].Attachment.Collider.transform;
            }
            m_AngryBessInstance.Play();
            if (m_SwattedBees != null)
            {
                m_SwattedBeesInstance = Object.Instantiate(m_SwattedBees);
                // Parenting the swatted-bee effect to the swarm makes it follow the swarm and be
                // destroyed along with it.
                m_SwattedBeesInstance.transform.SetParent(m_AngryBessInstance.transform);
                m_SwattedBeesInstance.transform.localPosition = Vector3.zero;
            }
        }
        ToggleClientNavigator(false);
        m_bOnStartAnimFinished = false;
        m_bOnEndAnimFinished = false;
        m_bPlayingDragAnim = false;
        m_WaitingOnActivationObject = false;
        bool waitingOnPet = false;
        // With a pet, the start finishes when the pet reaches its stand-hind idle state and fires
        // the callback registered here; without a pet, OnStartAnimFinished runs at once so
        // HasStarted can pass.
        if (PetManager.HasMainPet)
        {
            GUIController.SwitchToGroup("ActivityWaitOnPose");
            PetManager.MainPet.Controller.SetAnimFlag(PetController.eAnimFlag.Sit, false);
            PetManager.MainPet.Controller.SetAnimFlag(PetController.eAnimFlag.Stand, true);
            if (m_ActiveArea < m_ActiveAreaSequenceInstance.Count)
                PetManager.MainPet.Controller.SetAnimFlag(m_ActiveAreaSequenceInstance[m_ActiveArea].Attachment.m_Animation, true);
            PetManager.MainPet.Controller.SetStateBehaviourCallback((IAnimBehaviourStandHindIdleState)this);
            PetManager.MainPet.EquipHoneyFace(true);
            waitingOnPet = true;
        }
        if (!waitingOnPet)
            OnStartAnimFinished();
        if (m_BearStartAudio != null)
            m_BearStartAudio.Play();
        return true;
    }

    protected override bool CloseChore()
    {
        if (m_ActivationVolume != null)
            m_ActivationVolume.enabled = false;
        if (m_ActivationObject != null)
            m_ActivationObject.Enabled = false;
        return base.CloseChore();
    }

    /// <summary>
    /// Without an activation object, swatting starts at once. Otherwise the object and volume are
    /// enabled and the prep GUI is shown; if that GUI group cannot be switched to, swatting starts
    /// at once instead. Returning true while waiting is allowed because m_WaitingOnActivationObject
    /// keeps HasStarted false until StartSwatting clears it.
    /// </summary>
    protected override bool StartChore()
    {
        if (m_ActivationObject == null)
            return StartSwatting();
        if (m_ActivationVolume != null)
            m_ActivationVolume.enabled = true;
        m_ActivationObject.Enabled = true;
        if (!GUIController.SwitchToGroup("PrepSwattingChore"))
            return StartSwatting();
        m_WaitingOnActivationObject = true;
        return true;
    }

    /// <summary>
    /// Both idle-state callbacks count as the start pose being done; which one fires depends on the
    /// callback the controller has registered.
    /// </summary>
    public void SitIdleOnStateEnter() => OnStartAnimFinished();

    public void StandHindIdleOnStateEnter() => OnStartAnimFinished();

    private void OnStartAnimFinished()
    {
        m_bOnStartAnimFinished = true;
        if (m_PostPrepareCameraTarget != null && m_CameraController != null)
            m_CameraController.QueueTarget(m_PostPrepareCameraTarget, CameraTargetController.ETransitionType.ETT_LerpNoMove);
        if (m_OnStartParticleSystemInstance != null)
            m_OnStartParticleSystemInstance.Stop();
        if (m_OnBearStandCharacterVO == null)
            return;
        m_OnBearStandCharacterVO.Play();
    }

    /// <summary>
    /// Requires the pet's start pose to be finished and no pending activation-object drop.
    /// </summary>
    protected override bool HasStarted() => base.HasStarted() && m_bOnStartAnimFinished && !m_WaitingOnActivationObject;

    /// <summary>
    /// The UIRoot must be found before ResetTool, because ResetTool scales by its
    /// pixelSizeAdjustment. ResetTool(false) snaps the UI tool to its start point, and
    /// CreateToolObject runs before UpdateTool so the 3D tool is placed in the same frame.
    /// </summary>
    protected override void OnStarted()
    {
        base.OnStarted();
        if (m_ActivationVolume != null)
            m_ActivationVolume.enabled = true;
        if (m_UIToolName.Length > 0)
            m_ToolUI = GUIController.ActiveGroup.FindObject(m_UIToolName);
        else
            m_ToolUI = GUIController.ActiveGroup.FindObject("ChoreTool4Way");
        if (m_ToolUI == null)
            Debug.LogWarning("Failed to find the ChoreTool in the active GUI group");
        else if (!(m_UIRoot = NGUITools.FindInParents<UIRoot>(m_ToolUI)))
            Debug.LogWarning("Failed to find the UIRoot for the ChoreTool");
        m_IdleTimer = 0.0f;
        ResetTool(false);
        CreateToolObject();
        UpdateTool();
    }

    protected override void OnStarting()
    {
        base.OnStarting();
        // Keeps the attachments and the swarm tracking the pet's bones while the start animation
        // plays.
        UpdateBoneAttachments();
    }

    protected override void OnEnding()
    {
        base.OnEnding();
        UpdateAngryBeesTarget();
    }

    /// <summary>
    /// Sets up every attachment on the pet, then links each authored area to the first attachment
    /// with a matching name; an area with no match keeps its current Attachment. Example: authored
    /// areas A, B and C give remaining indices [0,1,2]; A is always taken first, then a random pick
    /// from [1,2], say C, then B. Only A's attachment is enabled, and progress is reset to the
    /// first area.
    /// </summary>
    private void BindBoneAttachments()
    {
        if (!PetManager.HasMainPet)
            return;
        for (int index = 0; index < m_BoneAttachments.Count; ++index)
            m_BoneAttachments[index].Setup(PetManager.MainPet, this.transform, false);
        for (int areaIndex = 0; areaIndex < m_ActiveAreaSequence.Count; ++areaIndex)
        {
            for (int attachmentIndex = 0; attachmentIndex < m_BoneAttachments.Count; ++attachmentIndex)
            {
                if (m_ActiveAreaSequence[areaIndex].m_AttachmentName == m_BoneAttachments[attachmentIndex].m_Name)
                {
                    m_ActiveAreaSequence[areaIndex].Attachment = m_BoneAttachments[attachmentIndex];
                    break;
                }
            }
        }
        List<int> remainingIndices = new List<int>();
        for (int index = 0; index < m_ActiveAreaSequence.Count; ++index)
            remainingIndices.Add(index);
        m_ActiveAreaSequenceInstance.Clear();
        for (int areaIndex = 0; areaIndex < m_ActiveAreaSequence.Count; ++areaIndex)
        {
            if (areaIndex == 0)
            {
                // The list is filled in order, so position 0 still holds authored index 0 here.
                remainingIndices.RemoveAt(0);
                m_ActiveAreaSequenceInstance.Add(new ActiveArea(m_ActiveAreaSequence[0].Attachment, m_ActiveAreaSequence[0].m_Time));
                m_ActiveAreaSequenceInstance[0].Attachment.Enable(true);
            }
            else
            {
                int pick = UnityEngine.Random.Range(0, remainingIndices.Count);
                int sourceIndex = remainingIndices[pick];
                remainingIndices.RemoveAt(pick);
                m_ActiveAreaSequenceInstance.Add(new ActiveArea(m_ActiveAreaSequence[sourceIndex].Attachment, m_ActiveAreaSequence[sourceIndex].m_Time));
            }
        }
        m_ActiveArea = 0;
        m_CurrentAreaTime = 0.0f;
    }

    private void UpdateBoneAttachments()
    {
        for (int index = 0; index < m_BoneAttachments.Count; ++index)
            m_BoneAttachments[index].Update();
        UpdateAngryBeesTarget();
    }

    /// <summary>
    /// With both ends set, the swarm moves along the lerp, and both bone positions are read again
    /// each frame so it follows the moving pet. With only one end set, it snaps to that end.
    /// </summary>
    private void UpdateAngryBeesTarget()
    {
        if (m_AngryBessInstance)
        {
            if (m_AngryBeesSource != null && m_AngryBeesTarget != null)
            {
                m_AngryBeesLerp = Mathf.Clamp01(m_AngryBeesLerp + Time.deltaTime * m_AngryBeesMovementTime);
                m_AngryBessInstance.transform.position = Vector3.Lerp(m_AngryBeesSource.transform.position, m_AngryBeesTarget.transform.position, m_AngryBeesLerp);
            }
            else if (m_AngryBeesSource != null || m_AngryBeesTarget != null)
            {
                m_AngryBessInstance.transform.position = m_AngryBeesSource != null ? m_AngryBeesSource.transform.position : m_AngryBeesTarget.transform.position;
            }
            ParticleEmitCountModifier emitCountModifier = m_AngryBessInstance.GetComponent<ParticleEmitCountModifier>();
            if (!emitCountModifier)
                return;
            emitCountModifier.SetNumberOfBees(m_BeeSwarmSize);
        }
    }

    /// <summary>
    /// Clears the area-to-attachment links in both lists, so the next StartSwatting binds
    /// everything again.
    /// </summary>
    private void UnbindBoneAttachments()
    {
        for (int index = 0; index < m_BoneAttachments.Count; ++index)
            m_BoneAttachments[index].Shutdown();
        for (int index = 0; index < m_ActiveAreaSequence.Count; ++index)
            m_ActiveAreaSequence[index].Attachment = null;
        for (int index = 0; index < m_ActiveAreaSequenceInstance.Count; ++index)
            m_ActiveAreaSequenceInstance[index].Attachment = null;
    }

    private void CreateToolObject()
    {
        if (m_ToolPrefab == null)
            return;
        // The cast gives null when the prefab is not a GameObject, and the method then creates
        // nothing.
        m_ToolObject = Object.Instantiate(m_ToolPrefab) as GameObject;
        if (m_ToolObject == null)
            return;
        m_ToolObject.transform.parent = this.gameObject.transform;
        InspectableObjectInfo inspectable = m_ToolObject.GetComponent<InspectableObjectInfo>();
        GameObject activeObject = null;
        if (inspectable != null)
        {
            // The inspectable's ActiveObject becomes the parent of the in-use particles further
            // down.
            inspectable.SetLevel(this.ChoreInfo.Level);
            inspectable.enabled = false;
            activeObject = inspectable.ActiveObject;
        }
        m_ToolObject.transform.localScale = new Vector3(m_ToolObjectScale, m_ToolObjectScale, m_ToolObjectScale);
        if (m_ToolCreatedPrefab != null)
        {
            // The created effect is parented to the tool, so DestroyImmediate of the tool also
            // destroys it. Unity's null check then reports it as null, and it is instantiated
            // again here.
            if (m_ToolCreatedInstance == null)
            {
                m_ToolCreatedInstance = Object.Instantiate(m_ToolCreatedPrefab);
                foreach (Material material in m_ToolCreatedInstance.GetComponent<Renderer>().materials)
                {
                    // Materials at render queue 3000 or above (Unity's transparent range) are
                    // moved 100 later so they draw after other transparent geometry.
                    if (material.renderQueue >= 3000)
                        material.renderQueue += 100;
                }
            }
            m_ToolCreatedInstance.transform.parent = m_ToolObject.transform;
            m_ToolCreatedInstance.transform.localPosition = Vector3.zero;
            m_ToolCreatedInstance.transform.localRotation = Quaternion.identity;
            m_ToolCreatedInstance.transform.localScale = Vector3.one;
            m_ToolCreatedInstance.Play();
        }
        m_BrushAudioPlayer = m_ToolObject.GetComponent<AudioSource>();
        if (m_BrushAudioPlayer == null)
            m_BrushAudioPlayer = m_ToolObject.AddComponent<AudioSource>();
        if (m_BrushingSound != null)
        {
            m_BrushAudioPlayer.clip = m_BrushingSound.GetClip();
            // The clip starts looping at zero volume, and UpdateBrushing and UpdateIdle fade it in
            // and out through m_BrushSoundBlend.
            m_BrushAudioPlayer.loop = true;
            m_BrushAudioPlayer.volume = 0.0f;
            m_BrushAudioPlayer.minDistance = 3f;
            m_BrushSoundBlend = 0.0f;
        }
        // The in-use effect is created only when the tool has an active object to attach to; as a
        // child of the tool it is destroyed along with it and created again next time.
        if (activeObject != null && m_BrushingInstance == null && m_ToolInUsePrefab != null)
        {
            m_BrushingInstance = Object.Instantiate(m_ToolInUsePrefab);
            foreach (Material material in m_BrushingInstance.GetComponent<Renderer>().materials)
            {
                if (material.renderQueue >= 3000)
                    material.renderQueue += 100;
            }
            m_BrushingInstance.transform.parent = activeObject.transform;
            m_BrushingInstance.transform.localPosition = m_ToolInUsePrefabLocalOffset;
            m_BrushingInstance.transform.localScale = Vector3.one;
        }
        if (m_ToolCreatedSound == null)
            return;
        m_ToolCreatedSound.Play();
    }

    private void DestroyToolObject()
    {
        if (!m_ToolObject)
            return;
        if (m_ToolDestroyedPrefab != null)
        {
            if (m_ToolDestroyedInstance == null)
            {
                m_ToolDestroyedInstance = Object.Instantiate(m_ToolDestroyedPrefab);
                foreach (Material material in m_ToolDestroyedInstance.GetComponent<Renderer>().materials)
                {
                    if (material.renderQueue >= 3000)
                        material.renderQueue += 100;
                }
            }
            // The destroyed effect is not parented to the tool, so it survives the
            // DestroyImmediate below and plays where the tool was.
            LucidStaticUtils.CopyTransform(m_ToolObject.transform, m_ToolDestroyedInstance.transform, true);
            m_ToolDestroyedInstance.Play();
        }
        if (m_ToolDestroyedSound != null)
            m_ToolDestroyedSound.Play();
        Object.DestroyImmediate(m_ToolObject);
    }

    protected override bool EndChore()
    {
        if (!base.EndChore())
            return false;
        DestroyToolObject();
        UpdateIdle();
        bool waitingOnPet = false;
        if (PetManager.HasMainPet)
        {
            GUIController.SwitchToGroup("ActivityWaitOnPose");
            // A bad ending is played while areas remain, and a good ending when every area of a
            // non-empty sequence is cleared; with an empty sequence neither flag is set.
            if (m_ActiveArea < m_ActiveAreaSequenceInstance.Count)
            {
                PetManager.MainPet.Controller.SetAnimFlag("BadChore", true);
                PetManager.MainPet.Controller.SetStateBehaviourCallback((IAnimBehaviourStandBadChoreState)this);
            }
            else if (m_ActiveAreaSequenceInstance.Count > 0)
            {
                PetManager.MainPet.Controller.SetAnimFlag("GoodChore", true);
                PetManager.MainPet.Controller.SetStateBehaviourCallback((IAnimBehaviourStandGoodChoreState)this);
            }
            waitingOnPet = true;
            // Clears the current area's pose flag, or the last area's flag once the index has run
            // past the end.
            if (m_ActiveArea < m_ActiveAreaSequenceInstance.Count)
                PetManager.MainPet.Controller.SetAnimFlag(m_ActiveAreaSequenceInstance[m_ActiveArea].Attachment.m_Animation, false);
            else if (m_ActiveAreaSequenceInstance.Count > 0)
                PetManager.MainPet.Controller.SetAnimFlag(m_ActiveAreaSequenceInstance[m_ActiveAreaSequenceInstance.Count - 1].Attachment.m_Animation, false);
        }
        if (!waitingOnPet)
            OnEndAnimFinished();
        // The challenge is marked on every ending that gets past base.EndChore, whether or not all
        // areas were cleared.
        ChallengeManager.Instance.MarkChallengeComplete(ChallengeManager.InteractionType.BeeSwat);
        return true;
    }

    public bool StandGoodChoreOnStateEnter()
    {
        if (m_BearCompleteAudio != null)
            m_BearCompleteAudio.Play();
        // The good ending removes the honey face when the state is entered; the bad ending removes
        // it when the state is exited.
        PetManager.MainPet.EquipHoneyFace(false);
        return false;
    }

    /// <summary>
    /// Drops the stand flag and registers the stand-idle callback, which sets Sit so the pet sits
    /// back down, then completes the end sequence.
    /// </summary>
    public bool StandGoodChoreOnStateExit()
    {
        PetManager.MainPet.Controller.SetAnimFlag(PetController.eAnimFlag.Stand, false);
        PetManager.MainPet.Controller.SetStateBehaviourCallback((IAnimBehaviourStandIdleState)this);
        OnEndAnimFinished();
        return true;
    }

    public bool StandBadChoreOnStateEnter()
    {
        if (m_BearQuitAudio != null)
            m_BearQuitAudio.Play();
        return false;
    }

    public bool StandBadChoreOnStateExit()
    {
        PetManager.MainPet.Controller.SetAnimFlag(PetController.eAnimFlag.Stand, false);
        PetManager.MainPet.EquipHoneyFace(false);
        PetManager.MainPet.Controller.SetStateBehaviourCallback((IAnimBehaviourStandIdleState)this);
        OnEndAnimFinished();
        return true;
    }

    /// <summary>
    /// Plays quit audio while areas remain and completion audio once all areas of a non-empty
    /// sequence are cleared.
    /// </summary>
    public bool StandHindScratchEarOnStateEnter()
    {
        if (m_ActiveArea < m_ActiveAreaSequenceInstance.Count)
        {
            if (m_BearQuitAudio == null)
                return false;
            m_BearQuitAudio.Play();
            return false;
        }
        if (m_ActiveAreaSequenceInstance.Count <= 0 || m_BearCompleteAudio == null)
            return false;
        m_BearCompleteAudio.Play();
        return false;
    }

    public bool StandHindScratchEarOnStateExit()
    {
        PetManager.MainPet.Controller.SetAnimFlag(PetController.eAnimFlag.Stand, false);
        PetManager.MainPet.EquipHoneyFace(false);
        PetManager.MainPet.Controller.SetStateBehaviourCallback((IAnimBehaviourStandIdleState)this);
        OnEndAnimFinished();
        return true;
    }

    public void StandIdleOnStateEnter() => PetManager.MainPet.Controller.SetAnimFlag(PetController.eAnimFlag.Sit, true);

    /// <summary>
    /// Destroying the swarm also destroys the swatted-bee effect parented to it. Setting
    /// m_bOnEndAnimFinished is what lets HasEnded return true.
    /// </summary>
    private void OnEndAnimFinished()
    {
        if (m_ActivationObject != null)
            m_ActivationObject.Reset();
        if (m_AngryBessInstance != null)
        {
            Object.Destroy(m_AngryBessInstance.gameObject);
            m_AngryBessInstance = null;
        }
        if (m_OnStartParticleSystemInstance != null)
        {
            Object.Destroy(m_OnStartParticleSystemInstance.gameObject);
            m_OnStartParticleSystemInstance = null;
        }
        UnbindBoneAttachments();
        m_bOnEndAnimFinished = true;
        ToggleClientNavigator(true);
    }

    protected override bool HasEnded() => base.HasEnded() && m_bOnEndAnimFinished;

    protected override void OnClosed()
    {
        base.OnClosed();
        if (m_ActivationVolume == null)
            return;
        m_ActivationVolume.enabled = false;
    }

    public void MESSAGE_OnDrag(MobileInput.C_TouchExtended exTouch)
    {
        if (!IsActive)
            return;
        // The offset is a fraction of screen size: (0, 0.1) on a 1080-pixel-high screen moves the
        // touch up 108 pixels.
        Vector2 touchPosition = exTouch.position;
        touchPosition.x += m_ToolTouchOffset.x * Screen.width;
        touchPosition.y += m_ToolTouchOffset.y * Screen.height;
        // The hit test uses the current area's attachment collider when a sequence exists,
        // otherwise a 100-unit ray against the activation volume. After the last area is cleared,
        // nothing sets the flag, so it stays false.
        if (m_ActiveAreaSequenceInstance.Count > 0)
        {
            if (m_ActiveArea < m_ActiveAreaSequenceInstance.Count && m_ActiveAreaSequenceInstance[m_ActiveArea].Attachment != null)
                m_DragInActivationVolume = m_ActiveAreaSequenceInstance[m_ActiveArea].Attachment.TestCollider(touchPosition);
        }
        else if (m_ActivationVolume != null)
        {
            Ray ray = Camera.main.ScreenPointToRay(touchPosition);
            RaycastHit hitInfo = new RaycastHit();
            m_DragInActivationVolume = m_ActivationVolume.Raycast(ray, out hitInfo, 100f);
        }
        // On the first drag message the previous point equals the new one, so the first frame
        // shows no movement and counts as no brushing.
        if (m_PreDragging)
            m_PrevBrushDst = m_BrushDst;
        else
            m_PrevBrushDst = new Vector3(touchPosition.x, touchPosition.y) * (m_UIRoot != null ? m_UIRoot.pixelSizeAdjustment : 1f);
        m_Dragging = true;
        m_BrushDst = new Vector3(touchPosition.x, touchPosition.y) * (m_UIRoot != null ? m_UIRoot.pixelSizeAdjustment : 1f);
        m_ValidDrag = false;
        if (m_DragInActivationVolume)
            m_ValidDrag = true;
        m_IdleTimer = 0.0f;
        // m_bActuallyBrushing comes from the last ActiveUpdate, so time builds up only while the
        // drag is inside the area and moving. Example: an area with m_Time 2 needs about two
        // seconds of such frames.
        if (m_ValidDrag && m_bActuallyBrushing && m_ActiveArea < m_ActiveAreaSequenceInstance.Count)
        {
            m_CurrentAreaTime += Time.deltaTime;
            if (m_CurrentAreaTime >= m_ActiveAreaSequenceInstance[m_ActiveArea].m_Time)
            {
                m_CurrentAreaTime = 0.0f;
                m_ActiveAreaSequenceInstance[m_ActiveArea].Attachment.Enable(false);
                // The cleared area becomes the swarm's start point, and the pet's pose flag moves
                // from the old area to the new one.
                m_AngryBeesSource = m_ActiveAreaSequenceInstance[m_ActiveArea].Attachment.Collider.transform;
                if (m_ActiveArea < m_ActiveAreaSequenceInstance.Count)
                    PetManager.MainPet.Controller.SetAnimFlag(m_ActiveAreaSequenceInstance[m_ActiveArea].Attachment.m_Animation, false);
                ++m_ActiveArea;
                if (m_ActiveArea < m_ActiveAreaSequenceInstance.Count)
                {
                    m_ActiveAreaSequenceInstance[m_ActiveArea].Attachment.Enable(true);
                    m_AngryBeesTarget = m_ActiveAreaSequenceInstance[m_ActiveArea].Attachment.Collider.transform;
                    // Example: a swarm of 20 with reduction 5 drops to 15; at 6 it would drop to
                    // the floor of 4.
                    m_BeeSwarmSize = Mathf.Max(4f, m_BeeSwarmSize - m_BeeSwarmReduction);
                    if (m_ActiveArea < m_ActiveAreaSequenceInstance.Count)
                        PetManager.MainPet.Controller.SetAnimFlag(m_ActiveAreaSequenceInstance[m_ActiveArea].Attachment.m_Animation, true);
                }
                else if (m_AngryBeeExitPoint != null)
                    m_AngryBeesTarget = m_AngryBeeExitPoint.transform;
                m_AngryBeesLerp = 0.0f;
            }
        }
    }

    public void MESSAGE_OnDropped(GameObject p_Object)
    {
        // Only a drop of the activation object itself starts swatting.
        if (!m_ActivationObject || m_ActivationObject.gameObject != p_Object)
            return;
        this.StartSwatting();
    }

    protected override void ActiveUpdate()
    {
        // Movement between the last two drag points: any non-zero move with a positive deltaTime
        // makes brushAmount positive and marks brushing for the next drag message.
        Vector2 dragDelta = new Vector2(m_BrushDst.x - m_PrevBrushDst.x, m_BrushDst.y - m_PrevBrushDst.y);
        float magnitude = dragDelta.magnitude;
        float screenFraction = magnitude / Screen.height;
        float clampedFraction = Mathf.Clamp01(screenFraction);
        float brushAmount = clampedFraction * Time.deltaTime;
        if (brushAmount > 0f)
            m_bActuallyBrushing = true;
        else
            m_bActuallyBrushing = false;
        Vector3 localPosition = m_ToolUI.transform.localPosition;
        Vector3 gap = m_BrushDst - localPosition;
        // Brushing feedback needs a drag this frame, a hit in the area and a tool still more than
        // m_BrushDistanceThreashold away from its destination; anything else fades to idle.
        if (m_Dragging && gap.magnitude > m_BrushDistanceThreashold && m_DragInActivationVolume && m_ValidDrag)
        {
            m_WaitingTimer = 0f;
            UpdateBrushing();
        }
        else
        {
            m_WaitingTimer += Time.deltaTime;
            UpdateIdle();
        }
        // A drag last frame with no drag message since then is treated as a release.
        if (m_PreDragging && !m_Dragging)
            OnDragStop();
        // The flags are cleared after use, so each frame's state depends only on drag messages
        // that arrive before the next update.
        m_PreDragging = m_Dragging;
        m_Dragging = false;
        m_DragInActivationVolume = false;
        if (m_ToolUI != null)
            UpdateTool();
        base.ActiveUpdate();
        UpdateBoneAttachments();
    }

    private void UpdateBrushing()
    {
        if (m_BrushAudioPlayer != null)
        {
            if (!m_BrushAudioPlayer.isPlaying)
                m_BrushAudioPlayer.Play();
            // The fade-in rate is per second: a rate of 0.1 takes ten seconds to reach full
            // volume.
            m_BrushSoundBlend = Mathf.Min(m_BrushSoundBlend + m_BrushingSoundBlendRate * Time.deltaTime, 1f);
            m_BrushAudioPlayer.volume = m_BrushingVolume * NGUITools.soundVolume * m_BrushSoundBlend;
            Vector3 localPosition = m_ToolUI.transform.localPosition;
            Vector3 gap = m_BrushDst - localPosition;
            // Pitch follows the tool's lag behind the touch point: a gap of 0.5 with a limit of 1
            // gives lerp(0.5, 1.5, 0.5) = 1.0.
            m_BrushAudioPlayer.pitch = Mathf.Lerp(m_MinBrushingPitch, m_MaxBrushingPitch, Mathf.Clamp01(gap.magnitude / m_MaxBrushingPitchMagnatude));
        }
        // A burst is emitted only while the in-use effect is stopped; Play then blocks further
        // bursts until UpdateIdle stops it.
        if (m_BrushingInstance == null || m_BrushingInstance.isPlaying)
            return;
        m_BrushingInstance.Emit(6);
        if (m_SwattedBeesInstance != null)
            m_SwattedBeesInstance.Emit(1);
        m_BrushingInstance.Play();
    }

    private void UpdateIdle()
    {
        if (m_BrushAudioPlayer != null)
        {
            m_BrushSoundBlend = Mathf.Max(m_BrushSoundBlend - m_BrushingSoundBlendRate * Time.deltaTime, 0f);
            m_BrushAudioPlayer.volume = m_BrushingVolume * NGUITools.soundVolume * m_BrushSoundBlend;
        }
        if (m_BrushingInstance == null || !m_BrushingInstance.isPlaying)
            return;
        m_BrushingInstance.Stop();
    }

    private void UpdateTool()
    {
        // Eases the tool toward its destination by a fraction of the gap. At speed 20 and 60 fps
        // the step is about a third of the gap. When the step would be longer than the gap, as at
        // 0.1 s per frame, the tool lands exactly on the destination instead of overshooting.
        Vector3 toolPosition = m_ToolUI.transform.localPosition;
        Vector3 delta = m_BrushDst - toolPosition;
        Vector3 step = delta * m_BrushMoveSpeed * Time.deltaTime;
        Vector3 move = delta.magnitude >= step.magnitude ? step : delta;
        m_ToolUI.transform.localPosition += move;
        UpdateToolObject();
        // A reset time of zero or less turns off the idle return. Otherwise, once no drag has come
        // in for that long, the destination keeps being set back to the start point so the tool
        // glides home.
        if (m_IdleResetTime <= 0.0)
            return;
        m_IdleTimer += Time.deltaTime;
        if (m_IdleTimer <= m_IdleResetTime)
            return;
        ResetTool();
    }

    private void UpdateToolObject()
    {
        if (m_ToolObject == null)
            return;
        Vector3 localPosition = m_ToolUI.transform.localPosition;
        // Dividing by pixelSizeAdjustment turns UI units back into pixels. The added z is the
        // distance in front of the camera used by ScreenToWorldPoint.
        Vector3 screenPosition = localPosition * (1f / (m_UIRoot != null ? m_UIRoot.pixelSizeAdjustment : 1f));
        screenPosition.z += m_ToolObjectDepth;
        Vector3 position = Camera.main.ScreenToWorldPoint(screenPosition);
        m_ToolObject.transform.position = position;
        Vector3 lookTarget = PetManager.MainPet.transform.position + m_ToolObjectOrientationOffset;
        Vector3 lookDirection = lookTarget - m_ToolObject.transform.position;
        // The tool's forward axis points away from the pet (plus offset), so its back faces the
        // pet.
        m_ToolObject.transform.forward = lookDirection * -1f;
    }

    private void OnDragStop()
    {
        Vector3 localPosition = m_ToolUI.transform.localPosition;
        Vector3 gap = m_BrushDst - localPosition;
        // Pushes the destination past the release point so the tool coasts on: a gap of 100 with
        // an overstep of 0.75 moves the target 75 further.
        m_BrushDst += gap * m_BrushOverStep;
    }

    private void ResetTool(bool bTween = true)
    {
        // The start point is a fraction of the screen: (0.5, 0.9) on 1920x1080 gives (960, 972)
        // pixels before UI scaling.
        Vector3 screenStartPosition = new Vector3(m_BrushStartPosition.x, m_BrushStartPosition.y, 0.0f);
        screenStartPosition.x *= Screen.width;
        screenStartPosition.y *= Screen.height;
        Vector3 brushStartPosition = screenStartPosition * (m_UIRoot != null ? m_UIRoot.pixelSizeAdjustment : 1f);
        m_BrushDst = brushStartPosition;
        // When tweening, only the destination changes and UpdateTool eases the tool there;
        // otherwise the tool is snapped at once.
        if (bTween)
            return;
        m_ToolUI.transform.localPosition = brushStartPosition;
    }

    protected override void OnEnded()
    {
        base.OnEnded();
        // Happiness is granted only when every area was cleared.
        if (ChoreComplete)
            PlayerStats.Instance.AddHappiness(m_ActivityType);
    }

    /// <summary>
    /// Authored entries carry the attachment name and the brushing seconds needed; Attachment is
    /// filled in by BindBoneAttachments, and the per-run copies are built with the two-argument
    /// constructor.
    /// </summary>
    [Serializable]
    public class ActiveArea
    {
        private BoneAttachment m_Attachment;
        public string m_AttachmentName;
        public float m_Time;

        public ActiveArea()
        {
        }

        public ActiveArea(BoneAttachment p_Attachment, float p_Time)
        {
            m_Attachment = p_Attachment;
            m_Time = p_Time;
        }

        public BoneAttachment Attachment
        {
            get => m_Attachment;
            set => m_Attachment = value;
        }
    }
}
