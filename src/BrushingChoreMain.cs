/*
 * Runs a multi-stage brushing chore on the main pet, driven by touch drags. StartChore asks the
 * pet to sit and waits for animation-state callbacks. OnStarted then finds the on-screen tool
 * widget and spawns a 3D tool object. Each frame, ActiveUpdate turns the drag targets recorded by
 * MESSAGE_OnDrag into a world-space distance. Qualifying drags add to the current stage's
 * progress, while the mistake branch deducts progress and builds a mistake total; past its limit,
 * the tool is withdrawn and a bad-chore pose plays. Reaching a stage's distance calls
 * AdvanceStage, which sets up the next stage's pose and camera or ends the chore. Flags shared
 * with the callbacks gate HasStarted, HasEnded and the per-frame update.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// The casts passed to SetStateBehaviourCallback pick which of these callback interfaces the pet
/// controller is handed for the pose being waited on.
/// </summary>
public class BrushingChoreMain : ChoreObjectMain, IAnimBehaviourSitIdleState, IAnimBehaviourStandHindIdleState, IAnimBehaviourStandIdleState, IAnimBehaviourGoodChoreState, IAnimBehaviourBadChoreState, IAnimBehaviourCombChoreBadState
{
	[System.Serializable]
	public class ActiveStage
	{		
		/// <summary>
		/// AdvanceStage acts only on Sit and Stand here. It requests a new pose only when this
		/// differs from the previous stage's pose.
		/// </summary>
		public PetController.eAnimFlag m_ActiveAnimation;
		
		/// <summary>
		/// World-space distance, summed in m_StageBrushProgress, that completes this stage.
		/// </summary>
		public float m_MinBrushingDistance;
		
		public CameraTarget m_CameraTarget;
		/// <summary>
		/// Camera target queued while the tool is withdrawn after the mistake limit; null skips the
		/// camera move.
		/// </summary>
		public CameraTarget m_MistakeCameraTarget;

		/// <summary>
		/// Added to the tool's screen z before ScreenToWorldPoint, so it is the tool's distance in
		/// front of the camera during this stage.
		/// </summary>
		public float m_ToolDepth;
		public float m_ToolScale;
		
		/// <summary>
		/// Played by AdvanceStage when this stage completes; may be null.
		/// </summary>
		public CharacterAudioOptionAsset m_OnSuccessVO;
	};
	
	/// <summary>
	/// ChoreComplete also requires m_CurrentStage to reach this list's Count.
	/// </summary>
	public List<ActiveStage> m_ActiveStages = new List<ActiveStage>();
	
	/// <summary>
	/// Seconds the tool stays withdrawn after the mistake limit; 65% of it is also the camera's
	/// one-shot transition time.
	/// </summary>
	public float m_MistakeWait = 3f;
	
	/// <summary>
	/// Fractions of screen width and height, scaled in ResetTool: on a 1000x800 screen the default
	/// gives (500, 720) before the UI scale.
	/// </summary>
	public Vector2 m_BrushStartPosition = new Vector2( 0.5f, 0.9f );
	
	/// <summary>
	/// Per-second rate in UpdateTool: at 20 and 30 fps, each frame covers two thirds of the
	/// remaining gap to the target.
	/// </summary>
	public float m_BrushMoveSpeed = 20.0f;
	
	/// <summary>
	/// Fraction of the remaining tool-to-target gap that OnDragStop adds past the target when a
	/// drag ends.
	/// </summary>
	public float m_BrushOverStep = 0.75f;
	
	/// <summary>
	/// Seconds without a drag before UpdateTool sends the target back to the start; zero or less
	/// turns this off.
	/// </summary>
	public float m_IdleResetTime = 2f;
	
	/// <summary>
	/// Minimum world distance per frame for movement to enter the mistake check in ActiveUpdate.
	/// </summary>
	public float m_AcceptableSpeedThreshold = 0.1f;
	
	/// <summary>
	/// Mistake total that triggers the bad-chore sequence; also the full scale of the red debug
	/// bar.
	/// </summary>
	public float m_AllowedMistakeAmount = 0.5f;
	
	/// <summary>
	/// Share of a mistake's distance taken from stage progress: at 0.25, a 0.4-unit mistake removes
	/// 0.1 progress.
	/// </summary>
	public float m_MistakeDeductionPercentage = 0.25f;
	/// <summary>
	/// Scales how much credited distance is removed from the mistake total.
	/// </summary>
	public float m_CalmAmountMultiplier = 1;
	
	/// <summary>
	/// When false, the mistake branch in ActiveUpdate is skipped entirely.
	/// </summary>
	public bool m_Debug_EnableMistakes = true;
		
	/// <summary>
	/// Fallback depth and scale, used only when m_CurrentStage is past the last stage.
	/// </summary>
	public float m_ToolObjectDepth = 5.0f;
	public float m_ToolObjectScale = 0.1f;
	
	/// <summary>
	/// Added to every drag as a fraction of screen size: (0, 0.1) on an 800-pixel-high screen
	/// shifts touches 80 pixels up.
	/// </summary>
	public Vector2 m_ToolTouchOffset = new Vector2( 0.0f, 0.0f );
	/// <summary>
	/// Added to the pet's position before the tool's forward axis is pointed away from that point.
	/// </summary>
	public Vector3 m_ToolObjectOrientationOffset = new Vector3();

	public float m_BrushingVolume = 1f;
	/// <summary>
	/// Fade rate per second of the brushing loop; at 0.1 a full fade in or out takes ten seconds.
	/// </summary>
	public float m_BrushingSoundBlendRate = .1f;
	public float m_MinBrushingPitch = .5f;
	public float m_MaxBrushingPitch = 1.5f;
	/// <summary>
	/// Gap between the UI tool and its target at which the brushing pitch reaches
	/// m_MaxBrushingPitch.
	/// </summary>
	public float m_MaxBrushingPitchMagnatude = 1f;

	public float m_BrushDistanceThreashold = 1.0f;
	
	/// <summary>
	/// Screen-space direction each drag step is compared against; the default points down the
	/// screen.
	/// </summary>
	public Vector3 m_ValidDragVector = new Vector3(0.0f, -1.0f, 0.0f);
	
	/// <summary>
	/// Minimum cosine between a drag step and m_ValidDragVector for the step to count as valid.
	/// </summary>
	public float m_DragVectorDeviationThreshold = 0.1f;
	
	private Vector3 m_PreviousToolPosition = Vector3.zero;
	
	/// <summary>
	/// Index into m_ActiveStages; equals Count once every stage is done.
	/// </summary>
	private int m_CurrentStage;
	
	/// <summary>
	/// Shows the OnGUI progress and mistake bars; flipped by MESSAGE_ToggleDebugBars.
	/// </summary>
	public bool m_Debug_EnableBars;

    [SerializeField]
    Shake.C_ShakeInfo m_MistakeShake;
    /// <summary>
    /// Played when the bad-chore pose starts; removed when that pose exits or the chore ends.
    /// </summary>
    [SerializeField]
    Shake.C_ShakeInfo m_MistakeShakeReset;

	private float m_CurrentBrushDistance;
	
	/// <summary>
	/// Distance credited to the current stage; reset on each stage change and floored at zero when
	/// mistakes deduct from it.
	/// </summary>
	private float m_StageBrushProgress;

	/// <summary>
	/// Seconds left in the post-mistake lockout; while above zero, ActiveUpdate only counts it
	/// down.
	/// </summary>
	private float m_MistakeTime;
	/// <summary>
	/// Cleared by stage changes, CancelDrag and EndChore; reduced by credited brushing.
	/// </summary>
	private float m_AccumulatedMistake;

	/// <summary>
	/// Empty falls back to the widget named ChoreTool4Way.
	/// </summary>
	public string m_UIToolName;

	/// <summary>
	/// Each CreateToolObject instantiates a new copy; it is expected to yield a GameObject.
	/// </summary>
	public UnityEngine.Object m_ToolPrefab;
	public ParticleSystem  m_ToolCreatedPrefab;
	/// <summary>
	/// Parented under the tool's active object; played by UpdateBrushing and stopped by UpdateIdle.
	/// </summary>
	public ParticleSystem  m_ToolInUsePrefab;
	public ParticleSystem  m_ToolDestroyedPrefab;

	[GroupHeader("Audio")]
	public AudioVariationAsset	m_ToolCreatedSound;
	[GroupHeader("Audio")]
	public AudioVariationAsset	m_ToolDestroyedSound;
	
	[GroupHeader("Audio")]
	public AudioVariationAsset	m_BrushingSound;

	/// <summary>
	/// A drag only counts when its ray hits this collider. The collider is enabled only from
	/// OnStarted to OnClosed. When null, m_DragInActivationVolume never becomes true.
	/// </summary>
	public Collider m_ActivationVolume;
	
	[GroupHeader("Audio")]
	public CharacterAudioOptionAsset m_OnStartCharacterVO;
	
	[GroupHeader("Audio")]
	public CharacterAudioOptionAsset m_OnBadChoreCharacterVO;
		
	/// <summary>
	/// Completion needs every stage done on top of the base check.
	/// </summary>
	protected override bool ChoreComplete 
	{
		get
		{
			return base.ChoreComplete && m_CurrentStage >= m_ActiveStages.Count;
		}
	}
	
	public override ChoreObjectInfo.EChoreType ChoreType
	{
		get
		{
			return ChoreObjectInfo.EChoreType.Brushing;
		}
	}

	/// <summary>
	/// On-screen tool widget whose local position lags behind m_BrushDst, in UI units (pixels times
	/// pixelSizeAdjustment).
	/// </summary>
	private GameObject m_ToolUI;
	private UIRoot m_UIRoot;
	/// <summary>
	/// The current and previous frame's drag targets; ActiveUpdate measures brushing as the world
	/// distance between them.
	/// </summary>
	private Vector3 m_BrushDst;
	private Vector3 m_PrevBrushDst;

	private bool m_bActuallyBrushing = false;
	/// <summary>
	/// Seconds since the last drag; compared with m_IdleResetTime in UpdateTool.
	/// </summary>
	private float m_IdleTimer;

	/// <summary>
	/// A drag message sets m_Dragging. ActiveUpdate copies it into m_PreDragging and clears it, so
	/// the pair marks a drag's start and end.
	/// </summary>
	private bool m_PreDragging;
	private bool m_Dragging;

	private GameObject m_ToolObject;
	/// <summary>
	/// Start and end pose flags that HasStarted and HasEnded wait on.
	/// </summary>
	private bool m_bOnStartAnimFinished;
	private bool m_bOnEndAnimFinished;
	private bool m_bPlayingDragAnim = false;
	/// <summary>
	/// Whether this frame's drag ray hit m_ActivationVolume; cleared every ActiveUpdate.
	/// </summary>
	private bool m_DragInActivationVolume;

    private AudioSource m_BrushAudioPlayer;
    private float m_BrushSoundBlend;
    
    private float m_WaitingTimer = 0.0f;
    
    /// <summary>
    /// Each effect instance is instantiated only when its field is null.
    /// </summary>
    ParticleSystem m_BrushingInstance;
    ParticleSystem m_ToolDestroyedInstance;
    ParticleSystem m_ToolCreatedInstance;
    
    /// <summary>
    /// Valid means the last step pointed near m_ValidDragVector; vertical means it pointed near
    /// that axis in either direction.
    /// </summary>
    private bool m_ValidDrag = false;
    private bool m_VerticalDrag = false;
    /// <summary>
    /// Raw screen position of the last in-volume drag step; steps outside the volume leave it
    /// unchanged.
    /// </summary>
    private Vector3 m_LastTouchPos = new Vector3(0.0f, 0.0f, 0.0f);

	/// <summary>
	/// Lazily created 1x1 textures for the debug bars, shared by all instances.
	/// </summary>
	static private Texture2D s_GreenTexture = null;
	static private Texture2D s_BlueTexture = null;
	static private Texture2D s_MistakeTexture = null;
	static private Texture2D s_ProgressTexture = null;
	static private Texture2D s_BlackTexture = null;
	static private Texture2D s_WhiteTexture = null;
	static private Texture2D s_RedTexture = null;

	/// <summary>
	/// True from AdvanceStage until StateChangeComplete; ActiveUpdate and OnGUI do nothing
	/// meanwhile.
	/// </summary>
	private bool m_ChangingStage = false;
	/// <summary>
	/// Set by EndChore so the end-pose callbacks finish the chore; cleared in OnStarted.
	/// </summary>
	private bool m_bChoreEnded = false;

    private Shake m_CameraShakeComponent;

	/// <summary>
	/// Counted down in ActiveUpdate; while above zero, no brushing is credited.
	/// </summary>
	private float m_BadCombLockOutTime = 0;

	/// <summary>
	/// True from a successful StartChore until EndChore; gates ActiveUpdate and
	/// SitIdleOnStateEnter.
	/// </summary>
	private bool m_bActive = false;

	public override void Start()
	{
		base.Start();
		
		if( m_ActivationVolume != null )
		{
			// Stays disabled until OnStarted enables it.
			m_ActivationVolume.enabled = false;
		}
	}
	
	/// <summary>
	/// Resets stage and scoring state. If the pet is not sitting, it asks the pet to sit and lets
	/// the Sit callback finish the start; otherwise OnStartAnimFinished runs at once. Returns false
	/// with no changes when the base refuses.
	/// </summary>
	protected override bool StartChore()
	{
		if(!base.StartChore())
		{
			return false;
		}
        
        // Cached for EndChore and the bad-chore callbacks; may be null.
        m_CameraShakeComponent = Camera.main.GetComponent(typeof(Shake)) as Shake;

		// OnEndAnimFinished turns the navigator back on.
		ToggleClientNavigator(false);

		m_bOnStartAnimFinished = false;
		m_bOnEndAnimFinished = false;
		m_bPlayingDragAnim=false;
		bool bWaitingForPose = false;

		m_CurrentStage = 0;
		m_CurrentBrushDistance = 0.0f;
		m_StageBrushProgress = 0.0f;
		m_AccumulatedMistake = 0.0f;
		
		// With no main pet, or one already sitting, no pose wait is needed.
		if (PetManager.HasMainPet && !PetManager.MainPet.Controller.GetAnimFlag(PetController.eAnimFlag.Sit))
		{
			GUIController.SwitchToGroup("ActivityWaitOnPose");
			PetManager.MainPet.Controller.SetAnimFlag(PetController.eAnimFlag.Sit, true);
			PetManager.MainPet.Controller.SetStateBehaviourCallback((IAnimBehaviourSitIdleState)this);
			bWaitingForPose = true;
		}

		if (!bWaitingForPose)
			OnStartAnimFinished();

		m_bActive = true;

		return true;
	}

	/// <summary>
	/// Ends a stage transition: it lets ActiveUpdate run again, restores the chore GUI and spawns
	/// the tool for the new stage.
	/// </summary>
	private void StateChangeComplete(PetController.eAnimFlag p_AnimState)
	{
		m_ChangingStage = false;
	
		GUIController.SwitchToGroup(m_ChoreGUI);
		CreateToolObject();
	}
	
	/// <summary>
	/// The first call completes the start pose. A later call, after AdvanceStage, finishes the
	/// stage change.
	/// </summary>
	public void SitIdleOnStateEnter()
	{
		// The callback stays set after the chore; a later sit (in another chore) is not this one's.
		if(!m_bActive)
			return;
		if(m_bOnStartAnimFinished)
		{
			StateChangeComplete( PetController.eAnimFlag.Sit );
		}
		else
		{
			OnStartAnimFinished();
		}
	}
	
	public void StandHindIdleOnStateEnter()
	{
		if(m_bOnStartAnimFinished)
		{
			StateChangeComplete( PetController.eAnimFlag.Stand );
		}
		else
		{
			OnStartAnimFinished();
		}
	}
	
	/// <summary>
	/// Lets HasStarted pass, plays the start line and queues the first stage's camera target.
	/// </summary>
	private void OnStartAnimFinished()
	{
		m_bOnStartAnimFinished = true;
	
		if(m_OnStartCharacterVO != null)
		{
			m_OnStartCharacterVO.Play();
		}
	
		// set our initial camera target
		if(m_CurrentStage < m_ActiveStages.Count && m_ActiveStages[m_CurrentStage] != null)
		{
			CameraTargetController kCameraController = Camera.main.GetComponent<CameraTargetController>();
	
			if(kCameraController != null)
			{
				kCameraController.QueueTarget(m_ActiveStages[m_CurrentStage].m_CameraTarget, CameraTargetController.ETransitionType.ETT_LerpNoMove );
			}
		}
	}
	
	protected override bool HasStarted()
	{
		return base.HasStarted() && m_bOnStartAnimFinished;
	}
	
	/// <summary>
	/// Enables the activation volume and finds the UI tool, which ActiveUpdate, UpdateTool and
	/// ResetTool all use. It then snaps the tool to its start and spawns the tool object.
	/// </summary>
	protected override void OnStarted()
	{
		base.OnStarted();

		m_bChoreEnded = false;
	
		if(m_ActivationVolume != null)
		{
			m_ActivationVolume.enabled = true;
		} 
	
		if(m_UIToolName.Length > 0) 
		{			
			m_ToolUI = GUIController.ActiveGroup.FindObject(m_UIToolName);
		}
		else 
		{
			m_ToolUI = GUIController.ActiveGroup.FindObject("ChoreTool4Way");
		}
		
		if(m_ToolUI == null)
		{
			Debug.LogWarning("Failed to find the ChoreTool in the active GUI group");
		}
		else if(!(m_UIRoot = NGUITools.FindInParents<UIRoot>(m_ToolUI)))
		{
			Debug.LogWarning("Failed to find the UIRoot for the ChoreTool");
		}

		m_IdleTimer = 0.0f;


		// Places the widget at once, without tweening, before UpdateTool first runs.
		ResetTool(false);
		
		CreateToolObject();
		UpdateTool();
	}
	
	/// <summary>
	/// Spawns the 3D tool under this object and sizes it for the current stage. It sets up the
	/// looping brushing audio at zero volume and the in-use particles, then plays the creation
	/// effect and sound. It does nothing without m_ToolPrefab and never destroys an existing
	/// m_ToolObject.
	/// </summary>
	private void CreateToolObject()
	{
		if(m_ToolPrefab != null)
		{
			m_ToolObject = Instantiate(m_ToolPrefab) as GameObject;
			if(m_ToolObject != null)
			{
				m_ToolObject.transform.parent = this.gameObject.transform;

				InspectableObjectInfo kInspectableObjectInfo = m_ToolObject.GetComponent<InspectableObjectInfo>();			

				GameObject newToolObject = null;

				if( kInspectableObjectInfo != null )
				{
					// The chore's level picks the inspectable's active object, which then hosts
					// the in-use particles; the component itself is disabled.
					kInspectableObjectInfo.SetLevel(ChoreInfo.Level, false);
					kInspectableObjectInfo.enabled = false;
					
					newToolObject = kInspectableObjectInfo.ActiveObject;
				}

				if (m_CurrentStage < m_ActiveStages.Count)
					m_ToolObject.transform.localScale = new Vector3(m_ActiveStages[m_CurrentStage].m_ToolScale, m_ActiveStages[m_CurrentStage].m_ToolScale, m_ActiveStages[m_CurrentStage].m_ToolScale);
				else
					m_ToolObject.transform.localScale = new Vector3(m_ToolObjectScale, m_ToolObjectScale, m_ToolObjectScale);
				
				if(m_ToolCreatedPrefab != null)
				{
					if( m_ToolCreatedInstance == null )
					{
						m_ToolCreatedInstance = (ParticleSystem)Instantiate(m_ToolCreatedPrefab);

                        // Materials at queue 3000 or above move 100 later, e.g. 3000 becomes 3100,
                        // so the effect draws after other transparent geometry.
                        foreach (var material in m_ToolCreatedInstance.GetComponent<Renderer>().materials)
                        {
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

				// Reuses an AudioSource on the prefab or adds one; its volume stays 0 until
				// UpdateBrushing fades it in.
				m_BrushAudioPlayer = m_ToolObject.GetComponent<AudioSource>();

                if (m_BrushAudioPlayer == null)
                {
                    m_BrushAudioPlayer = m_ToolObject.AddComponent<AudioSource>();
                }

				if( m_BrushingSound != null )
				{
					m_BrushAudioPlayer.clip = m_BrushingSound.GetClip();
					m_BrushAudioPlayer.loop = true;
					m_BrushAudioPlayer.volume = 0.0f;
					m_BrushAudioPlayer.minDistance = 3.0f;
					
					m_BrushSoundBlend = 0.0f;
				}

				// Created only when an active object exists to parent it and the field is still
				// null.
				if( newToolObject != null && m_BrushingInstance == null && m_ToolInUsePrefab != null )
				{
					m_BrushingInstance = (ParticleSystem)Instantiate(m_ToolInUsePrefab);

                    foreach (var material in m_BrushingInstance.GetComponent<Renderer>().materials)
                    {
                        if (material.renderQueue >= 3000)
                            material.renderQueue += 100;
                    }

					m_BrushingInstance.transform.parent = newToolObject.transform; 
					m_BrushingInstance.transform.localPosition = Vector3.zero;
					m_BrushingInstance.transform.localRotation = Quaternion.identity;					
					m_BrushingInstance.transform.localScale = Vector3.one;	
				}

				if( m_ToolCreatedSound != null )
				{
					m_ToolCreatedSound.Play();
				}
			}
		}
	}
	
	/// <summary>
	/// Plays the destroy effect and sound at the tool, then destroys it immediately; with no tool,
	/// neither plays.
	/// </summary>
	private void DestroyToolObject()
	{
		if (m_ToolObject)
		{
			if(m_ToolDestroyedPrefab != null)
			{
				if( m_ToolDestroyedInstance == null )
				{
					m_ToolDestroyedInstance = (ParticleSystem)Instantiate(m_ToolDestroyedPrefab);

                    foreach (var material in m_ToolDestroyedInstance.GetComponent<Renderer>().materials)
                    {
                        if (material.renderQueue >= 3000)
                            material.renderQueue += 100;
                    }
				}

				// Copied to the tool's transform rather than parented, so the effect is not
				// destroyed with the tool below.
				LucidStaticUtils.CopyTransform(m_ToolObject.transform, m_ToolDestroyedInstance.transform, true);				
				m_ToolDestroyedInstance.Play();
			}

			if( m_ToolDestroyedSound != null )
			{
				m_ToolDestroyedSound.Play();
			}

			UnityEngine.Object.DestroyImmediate(m_ToolObject);
		}
	}

	/// <summary>
	/// Stops the shake, clears scoring, removes the tool, then requests the end pose: GoodChore
	/// when complete, CombChore_Bad otherwise. The pose callbacks call OnEndAnimFinished, which
	/// HasEnded waits for; with no pose to wait on, it runs at once.
	/// </summary>
	protected override bool EndChore()
	{
		if (!base.EndChore())
			return false;

		// Cleared first so later Sit callbacks and ActiveUpdate ignore this chore.
		m_bActive = false;

		// we want to make sure the camera shake is turned off
		// in case we were in the middle of throwing a tantrum

		if(m_CameraShakeComponent != null)
		{
			m_CameraShakeComponent.Intensity = 1.0f;
			m_CameraShakeComponent.Stop();
            m_CameraShakeComponent.Remove(m_MistakeShakeReset);
		}

		m_bChoreEnded = true;
		
		m_CurrentBrushDistance = 0.0f;
		m_StageBrushProgress = 0.0f;
		m_AccumulatedMistake = 0.0f;
		m_MistakeTime = 0.0f;
		
		DestroyToolObject();
		UpdateIdle(); // Turn off brushing sound
		
		bool bWaitingForPose = false;
		
		
		if( PetManager.HasMainPet )
		{
			PetManager.MainPet.Controller.SetAnimFlag("CombChore_Good", false);
			PetManager.MainPet.Controller.SetAnimFlag("CombChore_Bad", false);
			PetManager.MainPet.Controller.SetAnimFlag("BadChore", false);
			
			GUIController.SwitchToGroup("ActivityWaitOnPose");
			
			// If the pet is already in GoodChore, no pose is requested and OnEndAnimFinished runs
			// below.
			if(ChoreComplete)
			{
				if(!PetManager.MainPet.Controller.GetAnimFlag("GoodChore"))
				{
					PetManager.MainPet.Controller.SetAnimFlag("GoodChore", true);
					PetManager.MainPet.Controller.SetStateBehaviourCallback((IAnimBehaviourGoodChoreState)this);
					bWaitingForPose = true;	
				}
			}
			else
			{
				PetManager.MainPet.Controller.SetAnimFlag("CombChore_Bad", true);
				PetManager.MainPet.Controller.SetStateBehaviourCallback((IAnimBehaviourCombChoreBadState)this);
				bWaitingForPose = true;
			}
		}
		
		if (!bWaitingForPose)
			OnEndAnimFinished();

		// Marked whether or not every stage was completed.
		ChallengeManager.Instance.MarkChallengeComplete(ChallengeManager.InteractionType.Comb);

		return true;										
	}
	
	public bool GoodChoreOnStateEnter()
	{
		return false;
	}
	
	/// <summary>
	/// Finishes the end sequence only when this pose exits after EndChore; returns true only then.
	/// </summary>
	public bool GoodChoreOnStateExit()
	{
		if(m_bChoreEnded)
		{
			OnEndAnimFinished();
			return true;			
		}
	
		return false;
	}
	
	public bool CombChoreBadOnStateExit()
	{
		if(m_bChoreEnded)
		{
			OnEndAnimFinished();
			return true;
		}

		return false;
	}
	
	/// <summary>
	/// Also completes the end when the pet returns to stand idle after EndChore.
	/// </summary>
	public void StandIdleOnStateEnter()
	{
		if(m_bChoreEnded)
		{
			OnEndAnimFinished();
		}
	}
	
	/// <summary>
	/// Lets HasEnded pass and gives the pet's navigator back.
	/// </summary>
	private void OnEndAnimFinished()
	{
		m_bOnEndAnimFinished = true;
		ToggleClientNavigator(true);
	}
	
	protected override bool HasEnded()
	{
		return base.HasEnded() && m_bOnEndAnimFinished;
	}
	
	protected override void OnClosed()
	{
		base.OnClosed();
		
		if(m_ActivationVolume != null)
		{
			m_ActivationVolume.enabled = false;
		} 
	}
	
	/// <summary>
	/// Projects a screen point onto the plane one unit in front of the main camera, so brush
	/// distances are in world units at that depth.
	/// </summary>
	private Vector3 CalculateWorldPosition( Vector3 p_ScreenPos )
	{
		Vector3 v = new Vector3( p_ScreenPos.x, p_ScreenPos.y, 1f );
		v = Camera.main.ScreenToWorldPoint( v );
		
		return v;
	}
		
	/// <summary>
	/// Offsets the touch and tests it against the activation volume, then records the new target.
	/// It also classifies the step's direction and resets the idle timer. It is ignored while
	/// inactive or while the BadChore flag is set.
	/// </summary>
	public void MESSAGE_OnDrag( MobileInput.C_TouchExtended exTouch )
	{
		if( !IsActive || PetManager.MainPet.Controller.GetAnimFlag("BadChore"))
			return;

		Vector2 vTouchPos = exTouch.position;

		vTouchPos.x += m_ToolTouchOffset.x * Screen.width;
		vTouchPos.y += m_ToolTouchOffset.y * Screen.height;

		if( m_ActivationVolume != null )
		{	
			Ray ray = Camera.main.ScreenPointToRay( vTouchPos );
			RaycastHit hit = new RaycastHit();
			// Tests only this collider, up to 100 units along the ray.
			m_DragInActivationVolume = m_ActivationVolume.Raycast( ray, out hit, 100.0f );
		}
		
		// On a drag's first frame the previous target equals the new one, so the jump from the
		// tool's rest spot is not brushed distance.
		if(m_PreDragging)
		{
			m_PrevBrushDst = m_BrushDst;
		}
		else
		{
			m_PrevBrushDst = new Vector3(vTouchPos.x, vTouchPos.y) * (m_UIRoot != null ? m_UIRoot.pixelSizeAdjustment : 1.0f);
		}

		m_Dragging = true;
		m_BrushDst = new Vector3(vTouchPos.x, vTouchPos.y)*  (m_UIRoot != null ? m_UIRoot.pixelSizeAdjustment : 1.0f);

        m_ValidDrag = false;
		m_VerticalDrag = false;
        if ( m_DragInActivationVolume ) {

            Vector3 currentTouchPos = new Vector3(vTouchPos.x, vTouchPos.y);
            // Measured in raw screen pixels, without the UI scale, from the last in-volume touch.
            Vector3 dragVector = currentTouchPos - m_LastTouchPos;
            // This is the cosine between the drag and m_ValidDragVector. With the default (0,-1,0)
            // and 0.1, a downward drag within about 84 degrees of vertical is valid, and an upward
            // one is only vertical. A zero-length drag normalizes to zero and fails.
            float dragAngle = Vector3.Dot(dragVector.normalized, m_ValidDragVector);

            if (dragAngle >= m_DragVectorDeviationThreshold)
			{
				m_ValidDrag = true;
				m_VerticalDrag = true;
			}
			else if( Mathf.Abs(dragAngle) >= m_DragVectorDeviationThreshold)
			{
				m_VerticalDrag = true;
			}

            m_LastTouchPos = currentTouchPos;
        }

        m_IdleTimer = 0.0f;
	}
	
	/// <summary>
	/// Draws a black frame, then a fill inset by 0.5% of screen height per side. Only red, green
	/// and blue have textures; other colours draw white. Progress at or below 0.01 draws no fill.
	/// </summary>
	private void DrawProgressBar( Rect p_Rect, Color p_Colour, float p_Progress )
	{	
		float inset = Screen.height * 0.005f;
		
		Texture2D colorTexture = s_WhiteTexture;

		if( p_Colour == Color.red )
			colorTexture = s_RedTexture;
		else if( p_Colour == Color.green )
			colorTexture = s_GreenTexture;
		else if( p_Colour == Color.blue )
			colorTexture = s_BlueTexture;
				
		GUI.DrawTexture( p_Rect, s_BlackTexture );

		if( p_Progress > 0.01f)
		{
			GUI.DrawTexture( new Rect(p_Rect.position.x + inset, p_Rect.position.y + inset, p_Progress*p_Rect.width - inset*2, p_Rect.height - inset*2), colorTexture );
		}
	}
	
	/// <summary>
	/// Debug overlay at the top right: a green bar for progress toward m_MinBrushingDistance and a
	/// red one for mistakes toward m_AllowedMistakeAmount.
	/// </summary>
	private void OnGUI()
	{
		// don't draw when chore is over or we are animating
		if( m_bChoreEnded || m_ChangingStage || !m_Debug_EnableBars )
			return;

		// Initialize Textures
		if( s_RedTexture == null )
		{
			s_RedTexture = new Texture2D(1,1);
			s_RedTexture.SetPixel(1,1,Color.red);
			s_RedTexture.Apply();
		}

		if( s_GreenTexture == null )
		{
			s_GreenTexture = new Texture2D(1,1);
			s_GreenTexture.SetPixel(1,1,Color.green);
			s_GreenTexture.Apply();
		}
		
		if( s_BlueTexture == null )
		{
			s_BlueTexture = new Texture2D(1,1);
			s_BlueTexture.SetPixel(1,1,Color.blue);
			s_BlueTexture.Apply();
		}
		
		if( s_MistakeTexture == null )
		{
			s_MistakeTexture = new Texture2D(1,1);
			s_MistakeTexture.SetPixel(1,1,Color.green);
			s_MistakeTexture.Apply();
		}
		
		if( s_ProgressTexture == null )
		{
			s_ProgressTexture = new Texture2D(1,1);
			s_ProgressTexture.SetPixel(1,1,Color.black);
			s_ProgressTexture.Apply();
		}
		
		if( s_BlackTexture == null )
		{
			s_BlackTexture = new Texture2D(1,1);
			s_BlackTexture.SetPixel(1,1,Color.black);
			s_BlackTexture.Apply();
		}
		
		if( s_WhiteTexture == null )
		{
			s_WhiteTexture = new Texture2D(1,1);
			s_WhiteTexture.SetPixel(1,1,Color.white);
			s_WhiteTexture.Apply();
		}
		
		if(m_CurrentStage < m_ActiveStages.Count)
		{
			// Starts at 72.5% of the width and spans 25%, leaving 2.5% to the right edge.
			float x = Screen.width - Screen.width*0.275f;
			float y = Screen.height*0.025f;
			float width = Screen.width*0.25f;
			float height = Screen.height*0.05f;
			
			float fStageProgress = Mathf.Clamp01(m_StageBrushProgress / m_ActiveStages[m_CurrentStage].m_MinBrushingDistance);
			
			DrawProgressBar(new Rect(x, y, width, height), Color.green, fStageProgress);
			
			float fMistakeProgress = Mathf.Clamp01(m_AccumulatedMistake / m_AllowedMistakeAmount);
			
			DrawProgressBar(new Rect(x, y + height*1.05f, width, height), Color.red, fMistakeProgress);	
		}
	}
	
	/// <summary>
	/// Stops and removes the mistake shake when the bad-chore pose ends.
	/// </summary>
	public bool BadChoreOnStateExit()
	{
		// we want to make sure the camera shake is turned off
		// in case we were in the middle of throwing a tantrum
		
		if(m_CameraShakeComponent != null)
		{
            m_CameraShakeComponent.Stop();
            m_CameraShakeComponent.Remove(m_MistakeShakeReset);
		}
		
		return true;
	}
	
	/// <summary>
	/// After EndChore, this completes the end sequence; otherwise it starts the mistake shake and
	/// the bad-chore line.
	/// </summary>
	public bool BadChoreOnStateEnter()
	{	
		if(m_bChoreEnded)
		{
			OnEndAnimFinished();
			return true;			
		}
		
		if(m_CameraShakeComponent != null)
		{
			m_CameraShakeComponent.Intensity = 1.0f;
            m_CameraShakeComponent.Play(m_MistakeShakeReset, false);
		}
		
		if(m_OnBadChoreCharacterVO != null)
		{
			m_OnBadChoreCharacterVO.Play();
		}
		
		return false;
	}
	
	/// <summary>
	/// While a mistake lockout runs, this only counts it down. On expiry it restores the stage
	/// camera and recreates the tool at its start. Otherwise it measures this frame's brushed
	/// distance, applies the mistake and credit rules and moves the UI tool. It also detects drag
	/// end before passing to the base update.
	/// </summary>
	protected override void ActiveUpdate()
	{
		if(m_ChangingStage || !m_bActive)
			return;

		m_BadCombLockOutTime = Mathf.Max( 0, m_BadCombLockOutTime - Time.deltaTime );
			
		if(m_MistakeTime > 0.0f)
		{			
			m_MistakeTime -= Time.deltaTime;
			
			if(m_MistakeTime <= 0.0f)
			{
				m_MistakeTime = 0.0f;
				
				// Switch the active camera target now
				if(m_CurrentStage < m_ActiveStages.Count && m_ActiveStages[m_CurrentStage].m_CameraTarget != null)
				{
					CameraTargetController kCameraController = Camera.main.GetComponent<CameraTargetController>();

					if(kCameraController != null)
					{
						kCameraController.OneShotDuration( m_MistakeWait * 0.65f );
						kCameraController.QueueTarget(m_ActiveStages[m_CurrentStage].m_CameraTarget, CameraTargetController.ETransitionType.ETT_LerpNoMove );
					}
				}
			
				CreateToolObject();
				ResetTool(false);
					
				// The widget was hidden when the mistake limit was reached.
				m_ToolUI.SetActive(true);
			}
			
			return;
		}
		
		// Distance between last frame's and this frame's targets on the plane one unit from the
		// camera.
		Vector3 vStartPoint = CalculateWorldPosition(m_PrevBrushDst);
		Vector3 vEndPoint = CalculateWorldPosition(m_BrushDst);
		Vector3 vMovement = vEndPoint - vStartPoint;
		float fBrushDistance = vMovement.magnitude;
		
		// Both sides of the test below carry deltaTime, so it means fBrushDistance >=
		// m_AcceptableSpeedThreshold for positive deltaTime; 0.05 units against 0.1 stays out.
		float fMovementDistance = fBrushDistance*(Time.deltaTime); // apply time
		
		if(fBrushDistance > 0.0f)
		{
			m_bActuallyBrushing = true;
		}
		else
		{
			m_bActuallyBrushing = false;
		}
		
		bool bNoValidBrushing = true;
		
		if(m_Debug_EnableMistakes && fMovementDistance >= m_AcceptableSpeedThreshold*Time.deltaTime)
		{	
			if(!m_VerticalDrag || m_ValidDrag)
			{
				bNoValidBrushing = false;
					
				// The distance adds to the mistake total, and part of it comes off progress,
				// floored at 0. Example: 0.2 units adds 0.2 mistake and removes 0.05 progress.
				// bNoValidBrushing then blocks crediting below.
				m_AccumulatedMistake += fBrushDistance;

				m_StageBrushProgress -= fBrushDistance*m_MistakeDeductionPercentage;
				if(m_StageBrushProgress < 0.0f)
				{
					m_StageBrushProgress = 0.0f;
				}

				PetManager.MainPet.Controller.SetAnimFlag("CombChore_Good", false);
				
				// At the limit the tool is withdrawn and CancelDrag starts the lockout before the
				// BadChore pose is requested.
				if(m_AccumulatedMistake >= m_AllowedMistakeAmount)
				{
					DestroyToolObject();
					m_ToolUI.SetActive(false);
					
					m_ValidDrag = false;

					// cancel our drag so we don't continue to move the tool along etc...
					CancelDrag();
					
					PetManager.MainPet.Controller.SetAnimFlag("CombChore_Bad", false);
					PetManager.MainPet.Controller.SetAnimFlag("BadChore", true);
					PetManager.MainPet.Controller.SetStateBehaviourCallback((IAnimBehaviourBadChoreState)this);
					
					return;
				}
			}
		}
		
		Vector3 prevDst = m_ToolUI.transform.localPosition;
		Vector3 dstOffset = m_BrushDst -prevDst;
		
		// Credit needs a drag message this frame, a hit on the volume, a valid direction and no
		// lockout.
		if(m_Dragging	&& m_DragInActivationVolume && m_ValidDrag && m_BadCombLockOutTime <= 0 )
		{
			m_WaitingTimer = 0.0f;
			
			UpdateBrushing();
			
			if(bNoValidBrushing && m_CurrentStage < m_ActiveStages.Count)
			{
				PetManager.MainPet.Controller.SetAnimFlag("CombChore_Good", true);
				
				ActiveStage kStage = m_ActiveStages[m_CurrentStage];
				
				m_StageBrushProgress += fBrushDistance;
				
				// With multiplier 1, crediting 0.3 units removes 0.3 from the mistake total,
				// floored at 0.
				m_AccumulatedMistake -= fBrushDistance*m_CalmAmountMultiplier;
				if(m_AccumulatedMistake < 0.0f)
				{
					m_AccumulatedMistake = 0.0f;
				} 
				
				if(m_StageBrushProgress >= kStage.m_MinBrushingDistance)
				{
					AdvanceStage();
				}
			}
		}
		else
		{
			PetManager.MainPet.Controller.SetAnimFlag("CombChore_Good", false);
			
			m_WaitingTimer += Time.deltaTime;
			
			UpdateIdle();
		}
		
		// A drag active last frame that sent no message this frame has ended.
		if(m_PreDragging && !m_Dragging)
		{
			OnDragStop();
		}
		
		// Rolled over after the checks above, so MESSAGE_OnDrag must fire again next frame to keep
		// the drag alive.
		m_PreDragging = m_Dragging;
		m_Dragging = false;
		m_DragInActivationVolume = false;

		if(m_ToolUI != null)
		{
			UpdateTool();
		}

		// The last stage has already ended the chore in AdvanceStage.
		if(IsActive)
			base.ActiveUpdate();
	}

	/// <summary>
	/// Ends the drag as if released and returns the target to its start. It starts the
	/// m_MistakeWait lockout, clears the mistake total and frames the stage's mistake camera
	/// target.
	/// </summary>
	private void CancelDrag()
	{
		OnDragStop();
		ResetTool(true);
            
		m_PreDragging = false;
		m_Dragging = false;

		ActiveStage kStage = m_ActiveStages[m_CurrentStage];

		m_MistakeTime = m_MistakeWait;
		m_AccumulatedMistake = 0.0f;

		// set up our mistake target
		if(kStage.m_MistakeCameraTarget != null)
		{
			CameraTargetController kCameraController = Camera.main.GetComponent<CameraTargetController>();

			if(kCameraController != null)
			{
				kCameraController.OneShotDuration( m_MistakeWait * 0.65f );
				kCameraController.QueueTarget(kStage.m_MistakeCameraTarget, CameraTargetController.ETransitionType.ETT_LerpNoMove );
			}
		}
	}
	
	/// <summary>
	/// Plays the finished stage's line and moves to the next index. When ChoreComplete passes,
	/// AttemptEnd is called. Otherwise scoring resets, m_ChangingStage pauses ActiveUpdate, the
	/// tool is destroyed and the next pose is requested. An unchanged pose calls its idle callback
	/// directly, so StateChangeComplete runs at once.
	/// </summary>
	private void AdvanceStage()
	{
		
		if(m_ActiveStages[m_CurrentStage].m_OnSuccessVO != null)
		{
			m_ActiveStages[m_CurrentStage].m_OnSuccessVO.Play();
		}
		
		PetController.eAnimFlag kLastAnim = PetController.eAnimFlag.Sit; // Just default to sit here
		
		if(m_CurrentStage < m_ActiveStages.Count)
		{
			kLastAnim = m_ActiveStages[m_CurrentStage].m_ActiveAnimation;
		}
		
		m_CurrentStage++;
		
		if(ChoreComplete)
		{
			AttemptEnd();
		}
		else
		{
			m_StageBrushProgress = 0.0f;
			m_CurrentBrushDistance = 0.0f;
			m_ChangingStage = true;
			m_AccumulatedMistake = 0.0f;
		
			DestroyToolObject();
			
			ActiveStage kStage = m_ActiveStages[m_CurrentStage];
			
			// see if we need to change the pet state
			
			switch(kStage.m_ActiveAnimation) 
			{
			case PetController.eAnimFlag.Sit:
					
				if(kLastAnim != kStage.m_ActiveAnimation)				
				{
					GUIController.SwitchToGroup("ActivityWaitOnPose");

					PetManager.MainPet.Controller.SetAnimFlag(PetController.eAnimFlag.Stand, false);
					PetManager.MainPet.Controller.SetAnimFlag(PetController.eAnimFlag.Sit, true);
					PetManager.MainPet.Controller.SetStateBehaviourCallback((IAnimBehaviourSitIdleState)this);			
				}
				else
				{
					SitIdleOnStateEnter();
				}		
					
				break;
					
			case PetController.eAnimFlag.Stand:
					
				if(kLastAnim != kStage.m_ActiveAnimation)
				{
					GUIController.SwitchToGroup("ActivityWaitOnPose");

					PetManager.MainPet.Controller.SetAnimFlag(PetController.eAnimFlag.Sit, false);
					PetManager.MainPet.Controller.SetAnimFlag(PetController.eAnimFlag.Stand, true);
					PetManager.MainPet.Controller.SetStateBehaviourCallback((IAnimBehaviourStandHindIdleState)this);			
				}	
				else
				{
					StandHindIdleOnStateEnter();
				}
				
				break;
			}
			
			// switch the camera target after we've had a chance to resolve 
			// the pet animations
			if(kStage.m_CameraTarget != null)
			{
				CameraTargetController kCameraController = Camera.main.GetComponent<CameraTargetController>();

				if(kCameraController != null)
				{
					kCameraController.QueueTarget(kStage.m_CameraTarget, CameraTargetController.ETransitionType.ETT_LerpNoMove );
				}
			}
		}
	}
	
	/// <summary>
	/// Starts the loop and fades it in at m_BrushingSoundBlendRate per second up to 1, scaled by
	/// NGUI's global volume. Pitch follows the gap between the UI tool and its target: with
	/// defaults, a 0.5 gap gives 1.0 and a gap of 1 or more gives 1.5.
	/// </summary>
	private void UpdateBrushing()
	{
		if(m_BrushAudioPlayer != null)
		{
			if( !m_BrushAudioPlayer.isPlaying )
			{
				m_BrushAudioPlayer.Play();
			}

			m_BrushSoundBlend = Mathf.Min( m_BrushSoundBlend + (m_BrushingSoundBlendRate*Time.deltaTime), 1.0f ); 
			m_BrushAudioPlayer.volume = m_BrushingVolume * NGUITools.soundVolume * m_BrushSoundBlend;
			
			Vector3 prevDst = m_ToolUI.transform.localPosition;
			Vector3 dstOffset = m_BrushDst -prevDst;
			
			m_BrushAudioPlayer.pitch = Mathf.Lerp(m_MinBrushingPitch, m_MaxBrushingPitch, Mathf.Clamp01( dstOffset.magnitude/m_MaxBrushingPitchMagnatude ));
		}
		
			
		
		if( m_BrushingInstance != null && !m_BrushingInstance.isPlaying )
		{
			m_BrushingInstance.Play();	
		}
	}
	
	/// <summary>
	/// Fades the loop out at the same rate, floored at 0, and stops the in-use particles.
	/// </summary>
	private void UpdateIdle()
	{
		if(m_BrushAudioPlayer != null)
		{
			m_BrushSoundBlend = Mathf.Max( m_BrushSoundBlend - (m_BrushingSoundBlendRate*Time.deltaTime), 0.0f );
			m_BrushAudioPlayer.volume = m_BrushingVolume * NGUITools.soundVolume * m_BrushSoundBlend;
		}
		
		if( m_BrushingInstance != null && m_BrushingInstance.isPlaying )
		{
			m_BrushingInstance.Stop();	
		}
	}
	
	/// <summary>
	/// Moves the widget a frame's share of the way to the target without overshooting: a 100-unit
	/// gap at speed 20 and 0.02 s moves 40. When the step exceeds the gap, the gap is used.
	/// </summary>
	private void UpdateTool()
	{
		Vector3 prevDst = m_ToolUI.transform.localPosition;
		Vector3 dstOffset = m_BrushDst -prevDst;
		Vector3 offset = dstOffset * m_BrushMoveSpeed * Time.deltaTime;
		offset = dstOffset.magnitude < offset.magnitude ? dstOffset : offset;
		
		m_ToolUI.transform.localPosition += offset;
		
		UpdateToolObject();
		
		if(m_IdleResetTime > 0.0f)
		{
			m_IdleTimer += Time.deltaTime;
			if(m_IdleTimer > m_IdleResetTime)
			{
				// Only the target moves here, and the loop above glides the tool home; m_IdleTimer
				// keeps growing, so this repeats until a drag resets it.
				ResetTool();				
			}
		}
	}
	
	/// <summary>
	/// Divides out the UI scale to get screen pixels, adds the stage depth as z and projects into
	/// world space.
	/// </summary>
	private Vector3 CalculateToolWorldPosition()
	{
		Vector3 screenPos = m_ToolUI.transform.localPosition;
		screenPos *= 1.0f/(m_UIRoot != null ? m_UIRoot.pixelSizeAdjustment : 1.0f);
		
		if(m_CurrentStage < m_ActiveStages.Count)
		{
			screenPos.z += m_ActiveStages[m_CurrentStage].m_ToolDepth;
		}
		else
		{
			screenPos.z += m_ToolObjectDepth;
		}
		
		screenPos = Camera.main.ScreenToWorldPoint( screenPos );
		
		return screenPos;
	}

    /// <summary>
    /// Places the 3D tool at the widget's world position and points its forward axis away from the
    /// pet's offset position.
    /// </summary>
    void UpdateToolObject()
	{
		if(m_ToolObject == null)
		{
			return;
		}
		
		m_ToolObject.transform.position = CalculateToolWorldPosition();		
		m_PreviousToolPosition = m_ToolObject.transform.position;
				
		Vector3 petPos = new Vector3();				
		petPos = PetManager.MainPet.transform.position;
		
		petPos += m_ToolObjectOrientationOffset;
		
		Vector3 toPet = petPos - m_ToolObject.transform.position;
		m_ToolObject.transform.forward = toPet*-1;
	}
	
	/// <summary>
	/// Pushes the target further along the remaining gap: tool at 100, target 200 and step 0.75
	/// give 275. Matching the previous target keeps the jump from counting as brushed distance.
	/// </summary>
	private void OnDragStop()
	{
		Vector3 prevDst = m_ToolUI.transform.localPosition;
		Vector3 dstOffset = m_BrushDst -prevDst;
		
		m_BrushDst += dstOffset * m_BrushOverStep;

		m_PrevBrushDst = m_BrushDst;
	}
	
	/// <summary>
	/// Sets both targets to the start in UI units, so the jump is not brushed distance. With bTween
	/// false the widget is placed there at once; otherwise UpdateTool glides it.
	/// </summary>
	private void ResetTool( bool bTween = true )
	{
		Vector3 startPosition = new Vector3(m_BrushStartPosition.x, m_BrushStartPosition.y, 0);
		startPosition.x *= Screen.width;
		startPosition.y *= Screen.height;
		
		startPosition *= (m_UIRoot != null ? m_UIRoot.pixelSizeAdjustment : 1.0f);
		
		m_BrushDst = startPosition;
		m_PrevBrushDst = m_BrushDst;
		
		if(!bTween)
		{
			m_ToolUI.transform.localPosition = startPosition;
		}
	}
	
	protected override void OnEnded()
	{
		base.OnEnded();
		
		// Happiness is awarded only when every stage was finished.
		if(ChoreComplete)
		{
			PlayerStats.Instance.AddHappiness( m_ActivityType );
		}
	}

	public void MESSAGE_ToggleDebugBars()
	{
		m_Debug_EnableBars = !m_Debug_EnableBars;
	}
}
