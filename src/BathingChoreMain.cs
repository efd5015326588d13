/*
 * Runs a three-step bathing chore (shower, lather, rinse) on the main pet, each step described by
 * a BathingStateData that holds its tool, effects, sounds and the drag time it needs.
 * ChangeTaskData swaps the current step, destroying the previous tool and creating the next one.
 * Drag messages set a target for the tool's UI element and add frame time to the current step.
 * ActiveUpdate moves the tool toward that target, drives the pet's animation flag and the tool
 * audio, and moves on to the next step a set delay after the current one completes. Starting and
 * ending each wait for pet animation-state callbacks before HasStarted or HasEnded report true,
 * unless there is no main pet.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

public class BathingChoreMain : ChoreObjectMain, IAnimBehaviourSitIdleState, IAnimBehaviourGoodChoreState, IAnimBehaviourBadChoreState, IAnimBehaviourNeedWashState, IAnimBehaviourBearShakeState
{
	/// <summary>
	/// The declared order is the order ActiveUpdate walks through: Shower, then Lather, then Rinse,
	/// then no step.
	/// </summary>
	public enum EBathingStates
	{
		Shower,
		Lather,
		Rinse
	}
	
	/// <summary>
	/// With Constant, CreateTool starts the tool's particles and audio at once. With OnUse,
	/// UpdateWashing starts the particles and UpdateIdle stops them.
	/// </summary>
	public enum EToolParticleTrigger
	{
		Constant,
		OnUse
	}
	
	/// <summary>
	/// Per-step settings plus the drag time gathered so far; the chore holds one instance for each
	/// EBathingStates value.
	/// </summary>
	[System.Serializable]
	public class BathingStateData
	{
		/// <summary>
		/// Type is fixed here and read by ActiveUpdate to choose the following step.
		/// </summary>
		public BathingStateData(BathingChoreMain.EBathingStates type)
		{
			Type = type;
		}
		
		public EBathingStates Type
		{
			get;
			private set;
		}
		
		public string m_Animation;
		/// <summary>
		/// Seconds of drag time needed before Complete turns true.
		/// </summary>
		public float m_ActiveTime = 5f;
		
		public string m_ActiveVO = string.Empty;
		public string m_WaitingVO = string.Empty;

		/// <summary>
		/// Grows by Time.deltaTime on every MESSAGE_OnDrag call while this step is current; Reset
		/// sets it back to zero.
		/// </summary>
		public float TotalActiveTime
		{
			get;
			set;
		}
		
		/// <summary>
		/// Fractions of the screen size; ResetTool scales them, so (0.5, 0.9) on a 1920x1080 screen
		/// gives (960, 972) pixels before the UIRoot adjustment.
		/// </summary>
		public Vector2 m_ToolStartPosition = new Vector2(0.5f, 0.9f);
		/// <summary>
		/// Screen fractions added to the touch position, so the tool can sit offset from the
		/// finger.
		/// </summary>
		public Vector2 m_ToolTouchOffset = new Vector2(0f, 0f);
		/// <summary>
		/// Fraction of the remaining distance covered per second in UpdateTool.
		/// </summary>
		public float m_ToolMoveSpeed = 20f;
		/// <summary>
		/// On release, OnDragStop pushes the target further by this fraction of the remaining
		/// distance.
		/// </summary>
		public float m_ToolOverStep = 0.75f;
		/// <summary>
		/// Seconds without drags before the tool drifts back to its start; zero or less turns this
		/// off.
		/// </summary>
		public float m_IdleResetTime = 2f;
		/// <summary>
		/// In UI units; a drag only counts as washing while the tool is farther than this from its
		/// target.
		/// </summary>
		public float m_ToolActiveDistThreashold = 1f;
		public string m_ToolUIAddress = "ChoreTool";
		/// <summary>
		/// Fractions of the screen that bound the tool's UI position, scaled in UpdateTool.
		/// </summary>
		public Rect m_MovementArea = new Rect(0f, 0f, 1f, 1f);
		public UnityEngine.Object m_ToolPrefab;
		/// <summary>
		/// Added to the screen-space z before ScreenToWorldPoint, setting how far in front of the
		/// main camera the tool object sits.
		/// </summary>
		public float m_ToolObjectDepth = 5f;
		public float m_ToolObjectScale = 0.1f;
		public EToolParticleTrigger m_ParticleTrigger = EToolParticleTrigger.Constant;
		public ParticleSystem m_ToolCreatedPrefab;
		public ParticleSystem m_ToolDestroyedPrefab;
		public AudioVariationAsset m_ToolCreatedSound;
		public AudioVariationAsset m_ToolDestroyedSound;
		public AudioVariationAsset m_ActiveSound;
		public float m_ActiveVolume = 1f;
		public float m_MinActiveVolume = 0f;
		public float m_ActiveSoundBlendRate = 0.1f;
		public float m_MinActivePitch = 0.5f;
		public float m_MaxActivePitch = 1.5f;
		public float m_MaxActivePitchMagnatude = 1f;
		
		public GameObject[] m_Extras;
		public CharacterAudioOptionAsset m_EnterStateVO;
		
		/// <summary>
		/// Strictly greater, so an active time of exactly m_ActiveTime is not yet complete.
		/// </summary>
		public bool Complete
		{
			get { return TotalActiveTime > m_ActiveTime; }
		}
	
		/// <summary>
		/// Null array and null entries are skipped.
		/// </summary>
		public void ToggleExtras(bool bActivate)
		{
			if (m_Extras == null)
			{
				return;
			}
			
			foreach (var extra in m_Extras)
			{
				if (extra != null)
				{
					extra.SetActive(bActivate);
				}
			}
		}
	
		/// <summary>
		/// Besides zeroing the time, hides the tool UI element found by address in the active GUI
		/// group.
		/// </summary>
		public void Reset()
		{
			TotalActiveTime = 0f;
			
			GameObject toolUI = null;
			if ((toolUI = GUIController.ActiveGroup.FindObject(m_ToolUIAddress)) != null)
			{
				toolUI.SetActive(false);
			}
		}
	}
	
	public float m_AnimChangeMinInterval = 1f;
	
	/// <summary>
	/// Enabled only from OnStarted until OnClosed; drags whose ray misses it do not count as
	/// washing.
	/// </summary>
	public Collider m_ActivationVolume;
	public float m_VODelayMin = 1f;
	public float m_VODelayMax = 5f;
	public float m_VOWaitingThreashold = 3f;
	public string m_PrepareAnimation;
	public string m_FinishedVO = "ChoreBathFinished";
	public string m_UnFinishedVO = "ChoreBathUnfinished";
	public AudioVariationAsset m_PostEndAudio;
	public float m_PostEndAudioDelay;
	
	public BathingStateData m_ShowerData = new BathingStateData(EBathingStates.Shower);
	public BathingStateData m_LatherData = new BathingStateData(EBathingStates.Lather);
	public BathingStateData m_RinseData = new BathingStateData(EBathingStates.Rinse);
	
	public Transform m_ToolLookAtTrans = null;
	
	public ParticleSystem m_ShakeWaterParticles = null;
	
	/// <summary>
	/// Seconds between a step completing and the next step beginning.
	/// </summary>
	public float m_TaskChangeDelay = 1f;
	
	public override ChoreObjectInfo.EChoreType ChoreType
	{
		get {return ChoreObjectInfo.EChoreType.Bathing;}
	}
	public override void Start ()
	{
		base.Start();
		// turn off until the chore start
		
		if (m_ActivationVolume != null)
		{
			m_ActivationVolume.enabled = false;
		}
		
		m_ShowerData.ToggleExtras(false);
		m_LatherData.ToggleExtras(false);
		m_RinseData.ToggleExtras(false);
	}
	
	/// <summary>
	/// All three steps must be complete as well as the base condition.
	/// </summary>
	protected override bool ChoreComplete
	{
		get { return base.ChoreComplete && m_ShowerData.Complete && m_LatherData.Complete && m_RinseData.Complete; }
	}

	/// <summary>
	/// With a main pet, sets the sit and prepare flags and registers for callbacks; the start
	/// counts as finished only when the need-wash state exits or the sit-idle state is entered.
	/// Without a pet it finishes at once.
	/// </summary>
	protected override bool StartChore()
	{
		if (!base.StartChore())
		{
			return false;
		}
		
		ToggleClientNavigator(false);
		
		m_bStartAnimFinished = false;
		
		bool bHasWaiting = false;
		if (PetManager.HasMainPet)
		{
			GUIController.SwitchToGroup("ActivityWaitOnPose");
			
			PetManager.MainPet.Controller.SetAnimFlag(PetController.eAnimFlag.Sit, true);
			PetManager.MainPet.Controller.SetAnimFlag(m_PrepareAnimation, true);
			
			PetManager.MainPet.Controller.SetStateBehaviourCallback((IAnimBehaviourNeedWashState)this);
			
			bHasWaiting = true;
		}
		
		if (!bHasWaiting)
		{
			OnStartAnimFinished();
		}
		
		return (true);
	}
	
	public void NeedWashOnStateExit()
	{
		OnStartAnimFinished();
	}
	
	public void SitIdleOnStateEnter()
	{
		OnStartAnimFinished();
	}
	
	private void OnStartAnimFinished()
	{
		m_bStartAnimFinished = true;
	}
	
	protected override bool HasStarted()
	{
		return base.HasStarted() && m_bStartAnimFinished;
	}
	
	/// <summary>
	/// Resets all three steps, then selects the shower step, which creates its tool; the tool UI is
	/// snapped to its start position with no glide.
	/// </summary>
	protected override void OnStarted()
	{
		base.OnStarted();
		
		if (m_ActivationVolume != null)
		{
			m_ActivationVolume.enabled = true;
		}
		
		// Reset everything
		m_ShowerData.Reset();
		m_LatherData.Reset();
		m_RinseData.Reset();
		
		ChangeTaskData(m_ShowerData);
		
		m_IdleTimer = 0f;
		ResetTool(false);
		
		UpdateTool();
	}
	
	/// <summary>
	/// Does nothing when there is no current step or it has no tool prefab. The UI element marks
	/// where the tool is; the instantiated object is parented here and has InspectableObjectInfo
	/// disabled so UpdateToolObject alone positions it.
	/// </summary>
	private void CreateTool()
	{
		if (m_CurrentData != null && m_CurrentData.m_ToolPrefab != null)
		{
			m_ToolUI = GUIController.ActiveGroup.FindObject(m_CurrentData.m_ToolUIAddress);
			if (m_ToolUI == null)
			{
				Debug.LogWarning("Failed to find the ChoreTool in the active GUI group");
			}
			else
			{
				m_ToolUI.SetActive(true);
				
				m_UIRoot = NGUITools.FindInParents<UIRoot>(m_ToolUI);
				if (!m_UIRoot)
				{
					Debug.LogWarning("Failed to find the UIRoot for the ChoreTool");
				}
			}
			
			m_ToolObject = UnityEngine.Object.Instantiate(m_CurrentData.m_ToolPrefab) as GameObject;
			if (m_ToolObject != null)
			{
				m_ToolObject.transform.parent = gameObject.transform;
				
				InspectableObjectInfo info = m_ToolObject.GetComponent<InspectableObjectInfo>();
				if (info != null)
				{
					info.SetLevel(ChoreInfo.Level, false);
					
					// We are going to directly move the crap out of this
					info.enabled = false;
				}
				
				m_ToolObject.transform.localScale = new Vector3(m_CurrentData.m_ToolObjectScale, m_CurrentData.m_ToolObjectScale, m_CurrentData.m_ToolObjectScale);
				
				if (m_CurrentData.m_ToolCreatedPrefab != null)
				{
					// Make sure we don't have one lying around
					if (m_ToolCreatedEffect != null && m_ToolCreatedEffect != m_CurrentData.m_ToolCreatedPrefab)
					{
						UnityEngine.Object.Destroy(m_ToolCreatedEffect);
					}
					
					if (m_ToolCreatedEffect == null)
					{
						m_ToolCreatedEffect = UnityEngine.Object.Instantiate(m_CurrentData.m_ToolCreatedPrefab) as ParticleSystem;
						// Materials already in Unity's transparent queue range (3000 and up) are
						// moved 100 later so the effect draws after other transparent geometry.
						foreach(Material mat in m_ToolCreatedEffect.GetComponent<Renderer>().materials)
						{
							if (mat.renderQueue >= 3000)
							{
								mat.renderQueue += 100;
							}
						}
					}
					m_ToolCreatedEffect.transform.parent = m_ToolObject.transform;
					m_ToolCreatedEffect.transform.localPosition = Vector3.zero;
					m_ToolCreatedEffect.transform.localRotation = Quaternion.identity;
					m_ToolCreatedEffect.transform.localScale = Vector3.one;
					m_ToolCreatedEffect.Play();
				}
				
				// An AudioSource is reused from the prefab or added, so the washing sound always
				// has a player.
				m_ToolAudioPlayer = m_ToolObject.GetComponent<AudioSource>();
				if (m_ToolAudioPlayer == null)
				{
					m_ToolAudioPlayer = m_ToolObject.AddComponent<AudioSource>();
				}
				
				if (m_CurrentData.m_ActiveSound != null)
				{
					m_ToolAudioPlayer.clip = m_CurrentData.m_ActiveSound.GetClip();
					m_ToolAudioPlayer.loop = true;
					m_ToolAudioPlayer.volume = m_CurrentData.m_MinActiveVolume;
					m_ToolAudioPlayer.minDistance = 3f;
					
					m_ToolSoundBlend = 0f;
				}
				
				if (m_CurrentData.m_ToolCreatedSound != null)
				{
					m_CurrentData.m_ToolCreatedSound.Play();
				}
				
				// Constant tools start particles and sound right away; OnUse tools leave this to
				// UpdateWashing.
				if (m_CurrentData.m_ParticleTrigger == EToolParticleTrigger.Constant)
				{
					if (m_ToolObject != null)
					{
						m_ToolObject.SendMessage(ParticleTrigger.ACTIVMSG);
					}
					if (m_ToolAudioPlayer != null)
					{
						m_ToolAudioPlayer.Play();
					}
				}
				
				// Snaps the new tool's UI element onto its start position.
				ResetTool(false);
			}
		}
	}
	
	/// <summary>
	/// Hides the tool UI, stops the tool's sound, plays the destroyed effect where the tool stood
	/// and the destroyed sound, then removes the tool. It reads m_CurrentData, so callers must run
	/// it before switching steps.
	/// </summary>
	private void DestroyToolObject()
	{
		if (m_ToolUI != null)
		{
			m_ToolUI.SetActive(false);
		}
		m_ToolUI = null;
		
		if (m_ToolObject)
		{
			if (m_ToolAudioPlayer != null)
			{
				m_ToolAudioPlayer.Stop();
			}
			
			if (m_CurrentData != null && m_CurrentData.m_ToolDestroyedPrefab != null)
			{
				if (m_CurrentData.m_ParticleTrigger == EToolParticleTrigger.Constant)
				{
					if (m_ToolObject != null)
					{
						m_ToolObject.SendMessage(ParticleTrigger.DEACTMSG);
					}
					if (m_ToolAudioPlayer != null)
					{
						m_ToolAudioPlayer.Stop();
					}
				}
				
				// Make sure we don't have one lying around
				if (m_ToolDestroyedEffect != null && m_ToolDestroyedEffect != m_CurrentData.m_ToolDestroyedPrefab)
				{
					UnityEngine.Object.Destroy(m_ToolDestroyedEffect.gameObject);
					m_ToolDestroyedEffect = null;
				}
				
				if (m_ToolDestroyedEffect == null)
				{
					m_ToolDestroyedEffect = UnityEngine.Object.Instantiate(m_CurrentData.m_ToolDestroyedPrefab) as ParticleSystem;
					foreach(Material mat in m_ToolDestroyedEffect.GetComponent<Renderer>().materials)
					{
						if (mat.renderQueue >= 3000)
						{
							mat.renderQueue += 100;
						}
					}
				}
				LucidStaticUtils.CopyTransform(m_ToolObject.transform, m_ToolDestroyedEffect.transform, true);
				
				m_ToolDestroyedEffect.Play();
			}
			
			if (m_CurrentData.m_ToolDestroyedSound != null)
			{
				m_CurrentData.m_ToolDestroyedSound.Play();
			}
			
			// Removed at once so ChangeTaskData can create the next step's tool in the same call.
			UnityEngine.Object.DestroyImmediate(m_ToolObject);
		}
	}
	
	/// <summary>
	/// Removes the tool, clears all three step animation flags and picks the GoodChore or BadChore
	/// animation by whether every step completed. The end finishes when that state exits, or at
	/// once without a pet. The Bathe challenge is marked in both outcomes.
	/// </summary>
	protected override bool EndChore()
	{
		if (!base.EndChore())
		{
			return false;
		}

		DestroyToolObject();
		UpdateIdle();
		
		m_bEndAnimFinished = false;
		
		bool bHasWaiting = false;
		if (PetManager.HasMainPet)
		{
			GUIController.SwitchToGroup("ActivityWaitOnPose");
			
			PetManager.MainPet.Controller.SetAnimFlag(m_ShowerData.m_Animation, false);
			PetManager.MainPet.Controller.SetAnimFlag(m_LatherData.m_Animation, false);
			PetManager.MainPet.Controller.SetAnimFlag(m_RinseData.m_Animation, false);
			
			PetManager.MainPet.Controller.SetStateBehaviourCallback((IAnimBehaviourBearShakeState)this);
			
			if (m_ShowerData.Complete && m_LatherData.Complete && m_RinseData.Complete)
			{
				PetManager.MainPet.Controller.SetAnimFlag("GoodChore", true);
				PetManager.MainPet.Controller.SetStateBehaviourCallback((IAnimBehaviourGoodChoreState)this);
			}
			else
			{
				PetManager.MainPet.Controller.SetAnimFlag("BadChore", true);
				PetManager.MainPet.Controller.SetStateBehaviourCallback((IAnimBehaviourBadChoreState)this);
			}
			bHasWaiting = true;
		}
		
		if (!bHasWaiting)
		{
			OnEndAnimFinished();
		}
		
		ChallengeManager.Instance.MarkChallengeComplete(ChallengeManager.InteractionType.Bathe);
		
		return (true);
	}
	
	public bool GoodChoreOnStateExit()
	{
		OnEndAnimFinished();
		return true;
	}
	
	public bool GoodChoreOnStateEnter()
	{
		return false;
	}
	
	/// <summary>
	/// Starts the shake water effect; OnEndAnimFinished stops it.
	/// </summary>
	public bool BearShakeOnStateEnter()
	{
		if( m_ShakeWaterParticles != null )
		{
			m_ShakeWaterParticles.Play();
		}
		
		return true;
	}
	
	public bool BearShakeOnStateExit()
	{
		return false;
	}
	
	public bool BadChoreOnStateExit()
	{
		OnEndAnimFinished();
		return true;
	}
	
	public bool BadChoreOnStateEnter()
	{
		return false;
	}
	
	private void PlayPostEndAudio()
	{
		m_PostEndAudio.Play();
	}
	
	/// <summary>
	/// Sets the flag HasEnded waits on and stops the shake water effect.
	/// </summary>
	private void OnEndAnimFinished()
	{
		m_bEndAnimFinished = true;
		
		if( m_ShakeWaterParticles != null )
		{
			m_ShakeWaterParticles.Stop();
		}
	}
	
	protected override bool HasEnded()
	{
		return base.HasEnded() && m_bEndAnimFinished;
	}
	
	/// <summary>
	/// Passing null destroys the last tool and hides its extras without choosing a new step.
	/// </summary>
	protected override void OnEnded()
	{
		base.OnEnded();
		
		ChangeTaskData(null);
		
		// Add a little happiness if the chore completes
		if (ChoreComplete)
		{
			PlayerStats.Instance.AddHappiness(m_ActivityType);
		}
	}
	
	protected override void OnClosed()
	{
		base.OnClosed();
		
		if (m_ActivationVolume != null)
		{
			m_ActivationVolume.enabled = false;
		}
		
		ToggleClientNavigator(true);
	}
	
	/// <summary>
	/// Order matters: the old tool is destroyed and old extras hidden while m_CurrentData still
	/// names the old step; then the new step restarts the delay countdown, shows its extras,
	/// creates its tool and plays its entry voice line.
	/// </summary>
	private void ChangeTaskData(BathingStateData data)
	{
		DestroyToolObject();
		
		if (m_CurrentData != null)
		{
			m_CurrentData.ToggleExtras(false);
		}

		m_CurrentData = data;
		if (m_CurrentData != null)
		{
			m_TaskChangeTime = m_TaskChangeDelay;
			
			m_CurrentData.ToggleExtras(true);
			
			CreateTool();
			
			if (m_CurrentData.m_EnterStateVO != null)
			{
				m_CurrentData.m_EnterStateVO.Play();
			}
		}
		
		UpdateIdle();
	}
	
	/// <summary>
	/// Each call adds one frame's time to the current step whether or not the touch lands in the
	/// activation volume; the volume test only decides whether ActiveUpdate treats the frame as
	/// washing.
	/// </summary>
	public void MESSAGE_OnDrag(MobileInput.C_TouchExtended exTouch)
	{
		if (!IsActive || m_CurrentData == null)
		{
			return;
		}
		
		Vector2 dest = exTouch.position;
		dest.x = dest.x + m_CurrentData.m_ToolTouchOffset.x * Screen.width;
		dest.y = dest.y + m_CurrentData.m_ToolTouchOffset.y * Screen.height;
		
		// be sure the tools are moved in the activation volume
		if (m_ActivationVolume != null)
		{
			Ray ray = Camera.main.ScreenPointToRay(dest);
			RaycastHit raycastHit = new RaycastHit();
			// The ray from the main camera is tested up to 100 units against the volume.
			m_DragInActivationVolume = m_ActivationVolume.Raycast(ray, out raycastHit, 100.0f);
		}
		else
		{
			m_DragInActivationVolume = true;
		}
		
		m_Dragging = true;
		// The target is kept in UI units, as the tool's local position is.
		m_ToolDst = new Vector3(dest.x, dest.y) * (m_UIRoot != null ? m_UIRoot.pixelSizeAdjustment : 1);
		
		m_IdleTimer = 0f;
		
		m_CurrentData.TotalActiveTime += Time.deltaTime;
	}
	
	/// <summary>
	/// m_Dragging lasts one frame: drag messages set it and this method clears it, while
	/// m_PreDragging keeps last frame's value to detect release.
	/// </summary>
	protected override void ActiveUpdate()
	{
		if (m_ToolUI != null)
		{
			Vector3 src = m_ToolUI.transform.localPosition;

			Vector3 delta = m_ToolDst - src;
			
			// Washing needs a drag this frame, a target farther than the threshold and a hit on
			// the volume; with threshold 1 and the tool 0.5 units from its target, the frame
			// counts as idle even with a finger down.
			if (m_Dragging && m_CurrentData != null && delta.magnitude > m_CurrentData.m_ToolActiveDistThreashold && m_DragInActivationVolume)
			{
				m_WaitingTimer = 0f;
				UpdateWashing();
				if (m_CurrentData != null)
				{
					PetManager.MainPet.Controller.SetAnimFlag(m_CurrentData.m_Animation, true);
				}
			}
			else
			{
				m_WaitingTimer += Time.deltaTime;
				UpdateIdle();
				if (m_CurrentData != null)
				{
					PetManager.MainPet.Controller.SetAnimFlag(m_CurrentData.m_Animation, false);
				}
			}
		}
		
		// Dragged last frame but not this one: the finger was lifted.
		if (m_PreDragging && !m_Dragging)
		{
			OnDragStop();
		}
		
		m_PreDragging = m_Dragging;
		m_Dragging = false;
		m_DragInActivationVolume = false;

		if (m_ToolUI != null)
		{
			UpdateTool();
		}
		
		// After completion the tool is removed and the countdown runs; with a delay of 1 the next
		// step begins about one second later.
		if (m_CurrentData != null && m_CurrentData.Complete)
		{
			// Toggle to the next task
			DestroyToolObject();
			if (m_CurrentData != null)
			{
				PetManager.MainPet.Controller.SetAnimFlag(m_CurrentData.m_Animation, false);
			}
			
			m_TaskChangeTime -= Time.deltaTime;
			if (m_TaskChangeTime < 0f)
			{
				BathingStateData data = null;
				switch(m_CurrentData.Type)
				{
				case EBathingStates.Shower:
					data = m_LatherData;
					break;
				case EBathingStates.Lather:
					data = m_RinseData;
					break;
				case EBathingStates.Rinse:
				default:
					data = null;
					break;					
				}
				
				ChangeTaskData(data);
			}
		}
		
		// Once all three steps are complete, clears the rinse animation flag and awards the full
		// points.
		if (m_ShowerData.Complete && m_LatherData.Complete && m_RinseData.Complete)
		{
			PetManager.MainPet.Controller.SetAnimFlag(m_RinseData.m_Animation, false);
			AwardPoints(MaxAvaliablePoints);
		}
		
		base.ActiveUpdate();
	}
	
	/// <summary>
	/// Blend rises by the rate per second, so rate 0.1 takes ten seconds from minimum to full
	/// volume, scaled by the NGUI sound volume. Pitch follows the distance to target: distance 0.5
	/// with magnitude 1 gives a pitch halfway between minimum and maximum, 1.0 with the defaults.
	/// </summary>
	private void UpdateWashing()
	{
		if (m_CurrentData != null)
		{
			if (m_CurrentData.m_ParticleTrigger == EToolParticleTrigger.OnUse)
			{
				if (m_ToolObject != null)
				{
					m_ToolObject.SendMessage(ParticleTrigger.ACTIVMSG);
				}
			}
			
			if (m_ToolAudioPlayer != null)
			{
				if (!m_ToolAudioPlayer.isPlaying)
				{
					m_ToolAudioPlayer.Play();
				}
				
				m_ToolSoundBlend = Mathf.Min(m_ToolSoundBlend + m_CurrentData.m_ActiveSoundBlendRate * Time.deltaTime, 1f);
				m_ToolAudioPlayer.volume = Mathf.Lerp(m_CurrentData.m_MinActiveVolume, m_CurrentData.m_ActiveVolume, m_ToolSoundBlend) * NGUITools.soundVolume;
				
				Vector3 src = m_ToolUI.transform.localPosition;
				Vector3 delta = m_ToolDst - src;
				m_ToolAudioPlayer.pitch = Mathf.Lerp(m_CurrentData.m_MinActivePitch, m_CurrentData.m_MaxActivePitch, Mathf.Clamp01(delta.magnitude / m_CurrentData.m_MaxActivePitchMagnatude));
			}
		}
	}
	
	/// <summary>
	/// Mirrors UpdateWashing: stops OnUse particles and lowers the blend at the same rate down to
	/// zero, keeping pitch tied to distance.
	/// </summary>
	private void UpdateIdle()
	{
		if (m_CurrentData != null)
		{
			if (m_CurrentData.m_ParticleTrigger == EToolParticleTrigger.OnUse)
			{
				if (m_ToolObject != null)
				{
					m_ToolObject.SendMessage(ParticleTrigger.DEACTMSG);
				}
			}
			
			if (m_ToolAudioPlayer != null && m_ToolUI != null)
			{
				m_ToolSoundBlend = Mathf.Max(m_ToolSoundBlend - m_CurrentData.m_ActiveSoundBlendRate * Time.deltaTime, 0f);
				m_ToolAudioPlayer.volume = Mathf.Lerp(m_CurrentData.m_MinActiveVolume, m_CurrentData.m_ActiveVolume, m_ToolSoundBlend) * NGUITools.soundVolume;
				
				Vector3 src = m_ToolUI.transform.localPosition;
				Vector3 delta = m_ToolDst - src;
				m_ToolAudioPlayer.pitch = Mathf.Lerp(m_CurrentData.m_MinActivePitch, m_CurrentData.m_MaxActivePitch, Mathf.Clamp01(delta.magnitude / m_CurrentData.m_MaxActivePitchMagnatude));
			}
		}
	}
	
	/// <summary>
	/// Moves the UI element a speed-scaled share of the remaining distance; at speed 20 and 0.016
	/// seconds per frame that is 0.32 of it. When that share passes the full distance it lands
	/// exactly on the target.
	/// </summary>
	private void UpdateTool()
	{
		if (m_CurrentData == null || m_ToolUI == null)
		{
			return;
		}
		
		Vector3 src = m_ToolUI.transform.localPosition;
		
		Vector3 delta = m_ToolDst - src;
		Vector3 move = delta * m_CurrentData.m_ToolMoveSpeed * Time.deltaTime;
		move = delta.sqrMagnitude < move.sqrMagnitude ? delta : move;
		
		Vector2 screenSize = new Vector2(Screen.width, Screen.height) * m_UIRoot.pixelSizeAdjustment;
		// The Rect's width and height slots hold the right and top edges, so the clamps run from
		// xMin to xMax and yMin to yMax of the screen; area (0, 0, 1, 1) on a 1920-wide screen
		// limits x to 0 to 1920.
		Rect rect = new Rect(m_CurrentData.m_MovementArea.xMin * screenSize.x, m_CurrentData.m_MovementArea.yMin * screenSize.y,
		                     m_CurrentData.m_MovementArea.xMax * screenSize.x, m_CurrentData.m_MovementArea.yMax * screenSize.y);
		src += move;
		src.x = Mathf.Clamp(src.x, rect.x, rect.width);
		src.y = Mathf.Clamp(src.y, rect.y, rect.height);
		
		m_ToolUI.transform.localPosition = src;
		
		UpdateToolObject();
		
		// Drags zero the timer; once it passes the limit, ResetTool with gliding moves the target
		// back to the start.
		if (m_CurrentData.m_IdleResetTime > 0f)
		{
			m_IdleTimer += Time.deltaTime;
			if (m_IdleTimer > m_CurrentData.m_IdleResetTime)
			{
				ResetTool();
			}
		}
	}
	
	/// <summary>
	/// Converts the UI position back to pixels, adds the depth and places the tool in the world
	/// through the main camera; with a look-at transform set, the tool's up axis points away from
	/// it.
	/// </summary>
	private void UpdateToolObject()
	{
		if (m_ToolObject == null || m_CurrentData == null)
		{
			return;
		}
		
		Vector3 screenPos = m_ToolUI.transform.localPosition;
		screenPos *= (1 / (m_UIRoot != null ? m_UIRoot.pixelSizeAdjustment : 1));
		screenPos.z = screenPos.z + m_CurrentData.m_ToolObjectDepth;
		
		Vector3 worldPos = Camera.main.ScreenToWorldPoint(screenPos);
		
		m_ToolObject.transform.position = worldPos;
		
		if( m_ToolLookAtTrans != null )
		{
			Vector3 look = m_ToolLookAtTrans.position - m_ToolObject.transform.position;
			m_ToolObject.transform.up = look * -1.0f;
		}
	}
	
	/// <summary>
	/// With the tool 10 units short of the target and overstep 0.75, the target moves 7.5 units
	/// further, so the tool glides past the release point.
	/// </summary>
	private void OnDragStop()
	{
		if (m_CurrentData == null || m_ToolUI == null)
		{
			return;
		}
		
		Vector3 src = m_ToolUI.transform.localPosition;
		Vector3 delta = m_ToolDst - src;
		m_ToolDst = m_ToolDst + delta * m_CurrentData.m_ToolOverStep;
	}
	
	/// <summary>
	/// With gliding, only the target changes and UpdateTool carries the tool there; without it, the
	/// UI element is also placed there at once.
	/// </summary>
	private void ResetTool(bool bTween = true)
	{
		if (m_CurrentData == null)
		{
			return;
		}
		
		Vector3 dst = new Vector3(m_CurrentData.m_ToolStartPosition.x, m_CurrentData.m_ToolStartPosition.y, 0f);
		dst.x = dst.x * Screen.width;
		dst.y = dst.y * Screen.height;
		dst = dst * (m_UIRoot != null ? m_UIRoot.pixelSizeAdjustment : 1);
		
		m_ToolDst = dst;
		if (!bTween && m_ToolUI != null)
		{
			m_ToolUI.transform.localPosition = dst;
		}
	}
	
	/// <summary>
	/// Null when no step is running, before start and after the last step.
	/// </summary>
	private BathingStateData m_CurrentData;
	
	private float m_IdleTimer;
	private float m_TaskChangeTime;
	
	private bool m_bStartAnimFinished;
	private bool m_bEndAnimFinished;
	
	private GameObject m_ToolUI;
	private UIRoot m_UIRoot;
	
	private GameObject m_ToolObject;

	private ParticleSystem m_ToolDestroyedEffect;
	private ParticleSystem m_ToolCreatedEffect;
	
	private AudioSource m_ToolAudioPlayer;
	private float m_ToolSoundBlend;
	
	private float m_WaitingTimer;
	
	private bool m_DragInActivationVolume = false;
	
	private bool m_PreDragging;
	private bool m_Dragging;
	
	/// <summary>
	/// Target for the tool's UI element in UI units, set by drags, release overstep and ResetTool.
	/// </summary>
	private Vector3 m_ToolDst;
	
	private float m_AnimationFadeTime = 0.25f;

	private float m_LastAnimChangeTime = 0.0f;
	private bool m_bPlayingWashAnim = false;
}
