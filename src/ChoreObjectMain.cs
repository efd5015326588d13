/*
 * Base class for a chore interaction run as a per-frame state machine. Each Attempt method calls a
 * virtual hook (PrepareChore, StartChore, EndChore, RefuseChore, CloseChore). If the hook
 * succeeds, the state moves to the matching in-progress state; if it fails, it moves to the
 * Pending state and Update retries the next frame. Update polls the Has checks to reach each
 * finished state and then calls the On follow-up, which chains to the next phase. The usual path
 * is: use button, prepare (camera, pet position, GUI), start, active updates until ChoreComplete,
 * end (points and awards), close (camera, GUI and music restored). The component is enabled only
 * between prepare and close.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Implements NavigationListener so the pet controller can call OnNavigationStop after PrepareChore
/// registers this object with AddNextStopListener.
/// </summary>
public abstract class ChoreObjectMain : MonoBehaviour, NavigationListener
{
	protected const string k_GroupHeaderGUI			= "GUI";
	protected const string k_GroupHeaderCamTarget		= "Camera Targets";
	protected const string k_GroupHeaderAudio			= "Audio";
	/// <summary>
	/// Links a named pet bone to a sphere collider created under a given parent. Setup must run
	/// before Update or TestCollider, because those need the collider and the bone Transform that
	/// Setup assigns.
	/// </summary>
	[Serializable]
	public class BoneAttachment
	{
		public GameObject Collider
		{
			get { return m_Collider; }
			set { m_Collider = value; }
		}

		public SphereCollider SphereCollider
		{
			get { return m_SphereCollider; }
			set { m_SphereCollider = value; }
		}

		public Transform Transform
		{
			get { return m_Transform; }
			set { m_Transform = value; }
		}

		public ParticleSystem ParticleSystemInstance
		{
			get { return m_ParticleSystemInstance; }
			set { m_ParticleSystemInstance = value; }
		}

		/// <summary>
		/// Resolves the bone by m_Name and creates a new GameObject holding a SphereCollider of
		/// radius m_Radius, placed at the bone's position.
		/// </summary>
		public void Setup(Pet p_Pet, Transform p_Parent, bool p_Enabled)
		{
			Transform = p_Pet.GetBone(m_Name);
			Enable(p_Enabled);
			Collider = new GameObject();
			Collider.transform.parent = p_Parent;
			SphereCollider = Collider.AddComponent<SphereCollider>();
			SphereCollider.radius = m_Radius;
			SphereCollider.gameObject.transform.position = Transform.position;
		}
		
		/// <summary>
		/// The Unity boolean check on Collider also treats a destroyed object as false, so a second
		/// call skips the destroy.
		/// </summary>
		public void Shutdown()
		{
			if (ParticleSystemInstance != null)
			{
				Enable(false);
				ParticleSystemInstance = null;
			}
			if (Collider)
			{
				Destroy(Collider);
				Collider = null;
			}
		}

		public void Enable(bool p_Enable)
		{
		}
		
		/// <summary>
		/// Moves the collider to the bone and then applies the offset in camera space: x along
		/// camera right, y along camera up, and z toward the camera because forward is subtracted.
		/// With the default offset (0,0,1), the collider sits one unit in front of the bone as seen
		/// by the camera.
		/// </summary>
		public void Update()
		{
			if (SphereCollider != null)
			{
				SphereCollider.gameObject.transform.position = Transform.position;
				SphereCollider.gameObject.transform.position += Camera.main.transform.right * m_ScreenSpaceOffset.x;
				SphereCollider.gameObject.transform.position += Camera.main.transform.up * m_ScreenSpaceOffset.y;
				SphereCollider.gameObject.transform.position -= Camera.main.transform.forward * m_ScreenSpaceOffset.z;
			}
		}

		/// <summary>
		/// Casts a ray from the screen point against this single sphere only, out to 100 units.
		/// Returns false when Setup has not created a collider.
		/// </summary>
		public bool TestCollider(Vector2 p_TouchPos)
		{
			if (SphereCollider == null)
			{
				return false;
			}
			Ray ray = Camera.main.ScreenPointToRay(p_TouchPos);
			RaycastHit h = new RaycastHit();
			return SphereCollider.Raycast(ray, out h, 100.0f);

		}
		
		public string m_Name;
		public Vector3 m_ScreenSpaceOffset = new Vector3(0.0f, 0.0f, 1.0f);
		public ParticleSystem m_ParticleSystem;
		public string m_Animation;
        public float m_Radius;
		
		private ParticleSystem m_ParticleSystemInstance;
		private GameObject m_Collider;
		private SphereCollider m_SphereCollider;
		private Transform m_Transform;
	}
	/// <summary>
	/// Most phases come as a triple: Pending means the hook failed and is retried each frame, the
	/// -ing state waits for the Has check, and the -ed state means that phase finished.
	/// </summary>
	public enum EState
	{
		Deactive,
		PendingPrepare,
		Preparing,
		Prepared,
		PendingStart,
		Starting,
		Started,
		PendingEnd,
		Ending,
		Ended,
		PendingRefuse,
		Refusing,
		Refused,
		PendingClose,
		Closing,
		Closed
	}

	public EState State
	{
		get;
		private set;
	}

	public bool IsActive { get { return State == EState.Started; } }
	public abstract ChoreObjectInfo.EChoreType ChoreType { get; }
	
	
	public PlayerStats.EActivityType m_ActivityType;
	
	[GroupHeader(k_GroupHeaderGUI)]
	public string m_PrepareGUI = "PrepareTask";
	[GroupHeader(k_GroupHeaderGUI)]
	public string m_ChoreGUI = "ChoreBrushing";
	[GroupHeader(k_GroupHeaderGUI)]
	public string m_ReturnGUI = "Roaming";

	/// <summary>
	/// When false, OnUseButtonClick never starts preparation.
	/// </summary>
	public bool	m_PrepareAfterUseButton	= true;
	
	[GroupHeader(k_GroupHeaderAudio)]
	public float m_FadeTime				= 0.2f; // controls audio fades.
	[GroupHeader(k_GroupHeaderAudio)]
	public AudioClip m_Music;
	public float m_MinPoints;
	public List<C_AwardInfo.C_AwardDef> m_Awards = new List<C_AwardInfo.C_AwardDef>();
	
	[GroupHeader(k_GroupHeaderCamTarget)]
	public CameraTarget m_ChoreCameraTarget = null;
	[GroupHeader(k_GroupHeaderCamTarget)]
	public CameraTargetController.ETransitionType m_CameraTrasitionType;
	[GroupHeader(k_GroupHeaderCamTarget)]
	public CameraTarget m_RefusalCameraTarget = null;
	[GroupHeader(k_GroupHeaderCamTarget)]
	public CameraTargetController.ETransitionType m_CameraRefusalTrasitionType;
	[GroupHeader(k_GroupHeaderCamTarget)]
	public CameraTarget m_ReturnCameraTarget = null;
	[GroupHeader(k_GroupHeaderCamTarget)]
	public CameraTargetController.ETransitionType m_CameraReturnTrasitionType;

	[GroupHeader("Challenges")]
	public TrackingInfo m_CompletionTrackingInfo;

	public string m_RefusalVoUid = string.Empty;
	public bool m_TeleportPetToCorrectPosition = true;
	
	[GroupHeader(k_GroupHeaderAudio)]
	public CharacterAudioOptionAsset m_OnUseCharacterAudio = null;

	protected bool			m_InteractionsEnabled;
	protected float			m_UseCap = 1.0f;	// the maximum amount a player can give this chore.

	protected CameraTargetController	m_CameraController;
	/// <summary>
	/// m_AllowanceStartValue and m_ChoreStartValue bound scoring in AwardedMaxPoints and
	/// MaxAvaliablePoints: the chore value stops at 1 and the allowance at 0.
	/// </summary>
	protected float						m_AllowanceStartValue;
	protected float						m_ChoreStartValue;
	protected float						m_AddedPoints; // How many points has this task added. Used to determine when values are no longer needed.
	protected bool						m_bRefusingChore;
	
	protected CameraTarget				m_MainCameraTarget;
	protected CameraTargetController.ETransitionType m_MainTrasitionType;
	
	protected GameObject				m_NavigationTarget;
	bool								m_bNavigationStopped;
	bool								m_bNavNextStopListenerAdded;
	GameObject	m_QuitButton	= null;

	protected ChoreObjectInfo	m_ChoreInfo;

	public ChoreObjectInfo ChoreInfo
	{
		get { return m_ChoreInfo; }
		set	{ m_ChoreInfo = value; }
	}
	
	/// <summary>
	/// Process whether or not this chore is completed via awarding max points or whether or not it has received the maximum allocated by the level
	/// </summary>
	protected virtual bool ChoreComplete { get { return AwardedMaxPoints; } }
	
	/// <summary>
	///  Process whether or not this chore is considered awarded.
	/// </summary>
	protected bool AwardedMaxPoints { get { return m_AddedPoints >= m_UseCap || (m_ChoreStartValue + m_AddedPoints >= 1.0f) || (m_AllowanceStartValue - m_AddedPoints <= 0.0f); } }
	
	/// <summary>
	/// Limit the allocatable points, taking into account what the current player level allows.
	/// </summary>
	protected float MaxAvaliablePoints { get { return Mathf.Min(1.0f - m_ChoreStartValue, Mathf.Min(m_UseCap, m_AllowanceStartValue)); } }

	/// <summary>
	/// Caches the camera controller and disables the component, so Update does not run until
	/// PrepareChore sets enabled again.
	/// </summary>
	public virtual void Start ()
	{
		m_CameraController = Camera.main.GetComponent<CameraTargetController>();
		State = EState.Deactive;
		enabled = false;
	}
	
	/// <summary>
	/// Dispatches on the name of the last hit object: "UseButton" must match exactly, while any
	/// name containing "BackButton", such as "ChoreBackButton", counts as quit.
	/// </summary>
	public virtual void OnClick()
	{
		GameObject clickedObject = UICamera.lastHitGameObject;
		
		if(clickedObject.name.Equals("UseButton"))
		{
			OnUseButtonClick();
		}
		// The back button is a generic name. Keep it that way so that if we have a true quit option in-game we can reuse the back button functionality
		// for that additional GUI item.
		else if(clickedObject.name.Contains("BackButton"))
		{
			OnUseQuitButtonClick();
		}
	}

	/// <summary>
	/// Only starts from Deactive or Closed, so clicks during a running chore are ignored.
	/// </summary>
	public void OnUseButtonClick()
	{
		if(State == ChoreObjectMain.EState.Deactive || State == ChoreObjectMain.EState.Closed)
		{
			if(m_PrepareAfterUseButton == true)
			{
				AttemptPrepare();
			}
		}
	}

	/// <summary>
	/// Quitting from Started goes through AttemptClose to AttemptEnd, so earned points are still
	/// confirmed.
	/// </summary>
	public void OnUseQuitButtonClick()
	{
		if(State != ChoreObjectMain.EState.Deactive && State != ChoreObjectMain.EState.Closed)
		{
			AttemptClose();
		}
	}
	
	/// <summary>
	/// Ignores stops at any other target. Only a CameraTargetMarker on the stored player-marker
	/// GameObject counts. Clearing the listener flag lets the next PrepareChore register again.
	/// </summary>
	public virtual void OnNavigationStop(GameObject target)
	{
		if (target == null || m_NavigationTarget == null)
		{
			return;
		}
		
		CameraTargetMarker targetComponent = target.GetComponent<CameraTargetMarker>();
		
		if (targetComponent == null || m_NavigationTarget != targetComponent.gameObject)
		{
			return;
		}
		
		m_bNavNextStopListenerAdded   = false;
		m_bNavigationStopped		  = true;
		m_NavigationTarget			  = null;
	}
	
	virtual protected void OnStarting() {}
	virtual protected void OnEnding() {}

	/// <summary>
	/// Pending states re-run their Attempt method each frame until the hook returns true. The -ing
	/// states poll Has checks. Started runs ActiveUpdate. Deactive, Prepared, Ended, Refused and
	/// Closed do nothing here.
	/// </summary>
	private void Update()
	{
		switch (State)
		{
		case EState.PendingPrepare:
		{
			AttemptPrepare();
			break;
		}
		case EState.Preparing:
		{
			if (HasPrepared())
			{
				// OnPrepared immediately attempts start or refusal, so Prepared lasts only inside
				// this call.
				State = EState.Prepared;
				OnPrepared();
			}
			break;
		}
		case EState.PendingStart:
		{
			AttemptStart();
			break;
		}
		case EState.Starting:
		{
			if (HasStarted())
			{
				State = EState.Started;
				OnStarted();
			}
			else
			{
				OnStarting();
			}
			break;
		}
		case EState.Started:
		{
			ActiveUpdate();
			break;
		}
		case EState.PendingEnd:
		{
			AttemptEnd();
			break;
		}
		case EState.Ending:
		{
			if (HasEnded())
			{
				State = EState.Ended;
				OnEnded();
			}
			else
			{
				OnEnding();
			}
			break;
		}
		case EState.PendingRefuse:
		{
			AttemptRefuse();
			break;
		}
		case EState.Refusing:
		{
			if (HasRefused())
			{
				State = EState.Refused;
				OnRefused();
			}
			break;
		}
		case EState.PendingClose:
		{
			AttemptClose();
			break;
		}
		case EState.Closing:
		{
			if(HasClosed())
			{
				State = EState.Closed;
				OnClosed();
			}
			break;
		}
		default:
		{
			break;
		}
		}
	}

	/// <summary>
	/// Raises the total to at least m_MinPoints, so 0.1 earned with a minimum of 0.25 reports 0.25.
	/// </summary>
	void ConfirmPoints()
	{
		m_AddedPoints = Mathf.Max(m_AddedPoints, m_MinPoints);
		if (AwardFeed.instance != null)
		{
			AwardFeed.instance.AddAwards(m_Awards, m_AddedPoints, ChoreInfo);
		}
	}
	
	/// <summary>
	/// Points are blocked only once the maximum is reached, not clipped, so the last award can
	/// overshoot. For example, with a cap of 1, a total of 0.9 plus an award of 0.3 gives 1.2.
	/// </summary>
	protected void AwardPoints(float points)
	{
		if (AwardedMaxPoints)
		{
			return;
		}
		
		m_AddedPoints += points;
	}
	
	protected void AttemptPrepare()
	{
		State = (PrepareChore()) ? EState.Preparing : EState.PendingPrepare;
	}
	
	/// <summary>
	/// m_bRefusingChore is forced false, so the chore camera target is always chosen. Returning
	/// false leaves the state at PendingPrepare, so a null target logs an error every frame until
	/// one is set.
	/// </summary>
	protected virtual bool PrepareChore()
	{
		enabled			= true;
		m_bRefusingChore = false;
		
		// Refuse chore off for now.  Always Use chore
		m_MainCameraTarget	= (!m_bRefusingChore) ? m_ChoreCameraTarget : m_RefusalCameraTarget;
		m_MainTrasitionType = (!m_bRefusingChore) ? m_CameraTrasitionType : m_CameraRefusalTrasitionType;
		if (m_MainCameraTarget == null)
		{
			Debug.LogError("Camera target is null. (Refsing: " + m_bRefusingChore + ")");
			return false;
		}
		// A camera controller that refuses to queue the target causes another attempt on the next
		// frame.
		if (m_MainCameraTarget != null && m_CameraController != null && !m_CameraController.QueueTarget(m_MainCameraTarget, m_MainTrasitionType))
		{
			return false;
		}
		//NavigationListener isn't nessasary if we're teleporting to the correct location. 
		if (m_TeleportPetToCorrectPosition == true)
		{
			if (m_MainCameraTarget.m_PlayerMarker != null && m_MainCameraTarget.m_PlayerMarker.gameObject != null && PetManager.MainPet.Controller != null)
			{
				PetManager.MainPet.Controller.Teleport(m_MainCameraTarget.m_PlayerMarker.gameObject.transform.position, m_MainCameraTarget.m_PlayerMarker.gameObject.transform.rotation);
				m_bNavigationStopped = true;
			}
			else
			{
				m_bNavigationStopped = true;
			}
		}
		else if(m_bNavNextStopListenerAdded == false)
		{
			m_bNavNextStopListenerAdded   = true;
			m_bNavigationStopped		  = false;
			
			if (m_MainCameraTarget.m_PlayerMarker != null && PetManager.MainPet.Controller != null)
			{
				m_NavigationTarget = m_MainCameraTarget.m_PlayerMarker.gameObject;
				PetManager.MainPet.Controller.AddNextStopListener(this);
			}
			else
			{
				Debug.LogWarning("Couldn't set NavigationListener for a chore because there was no PlayerMarker for '" + m_MainCameraTarget + "'");
				m_bNavigationStopped = true;
			}
		}

		GUIController.SwitchToGroup(m_PrepareGUI);
		return true;			
	}
	
	/// <summary>
	/// Preparation completes only when the pet has arrived, ChoreInfo reports an active inspection,
	/// and the camera transition has finished.
	/// </summary>
	protected virtual bool HasPrepared()
	{
		return m_bNavigationStopped && ChoreInfo.InspectionActive && !m_CameraController.bIsTransitioning;
	}

	protected virtual void OnPrepared()
	{
		State = EState.Prepared;
		if (m_bRefusingChore)
		{
			AttemptRefuse();
		}
		else
		{
			AttemptStart();
		}
	}

	protected void AttemptStart()
	{
		State = (StartChore()) ? EState.Starting : EState.PendingStart;
	}

	/// <summary>
	/// Resets the points total on every start, so points from an earlier run do not carry over.
	/// </summary>
	protected virtual bool StartChore()
	{
		VolumeController.FadeTo(m_Music, m_FadeTime);
		m_AddedPoints = 0.0f;

		if(m_OnUseCharacterAudio != null)
		{
			m_OnUseCharacterAudio.Play();
		}

		return true;
	}

	protected virtual bool HasStarted()
	{
		return true;
	}
	
	/// <summary>
	/// The use cap for this chore type is read here, so AwardedMaxPoints uses the default cap of 1
	/// before the chore starts. The quit button found here is what SetActiveQuitButton toggles.
	/// </summary>
	protected virtual void OnStarted()
	{
		GUIController.SwitchToGroup(m_ChoreGUI);

		m_UseCap = PlayerLevel.GetCurrentLevelData().GetUseCap(ChoreType);

		if((m_QuitButton = GUIController.ActiveGroup.FindObject("ChoreBackButton")) == null)
		{
			Debug.LogWarning("Failed to find the ChoreBackButton in the active GUI group");
		}
	}
	
	/// <summary>
	/// The base only ends the chore once ChoreComplete holds; points come from subclasses calling
	/// AwardPoints.
	/// </summary>
	protected virtual void ActiveUpdate()
	{
		if (ChoreComplete)
		{
			AttemptEnd();
		}
	}
	
	protected void AttemptEnd()
	{
		State = (EndChore()) ? EState.Ending : EState.PendingEnd;
	}
	
	protected virtual bool EndChore()
	{
		GUIController.SwitchToGroup(m_PrepareGUI);
		return true;
	}
	
	protected virtual bool HasEnded()
	{
		return true;
	}
	
	/// <summary>
	/// The completion check runs before ConfirmPoints, which can raise the total to m_MinPoints and
	/// would otherwise make the chore count as complete. State is Ended here, so AttemptClose goes
	/// on to CloseChore.
	/// </summary>
	protected virtual void OnEnded()
	{
		if (ChoreComplete && m_CompletionTrackingInfo != null)
		{
			PlayerStats.Instance.IncreaseTrackableValue(m_CompletionTrackingInfo);
		}

		ConfirmPoints();
		AttemptClose();
	}
	
	protected void AttemptRefuse()
	{
		State = (RefuseChore()) ? EState.Refusing : EState.PendingRefuse;
	}
	
	protected virtual bool RefuseChore()
	{
		return true;
	}
	
	/// <summary>
	/// The base returns false, so Refusing never advances unless a subclass overrides this.
	/// </summary>
	protected virtual bool HasRefused()
	{
		return false;
	}
	
	protected virtual void OnRefused()
	{
		AttemptClose();
	}
	
	/// <summary>
	/// Closing from Started is redirected to AttemptEnd; OnEnded calls back here after points are
	/// confirmed.
	/// </summary>
	protected void AttemptClose()
	{
		if(State == EState.Started)
		{
			AttemptEnd();
			return;
		}

		State = (CloseChore()) ? EState.Closing : EState.PendingClose;
	}
	
	/// <summary>
	/// In Starting, Started or Refusing, this returns false and AttemptClose sets PendingClose. On
	/// the next frame the state is PendingClose, which reaches the default branch, so the close is
	/// delayed by only one frame. A failed return-camera queue also leaves PendingClose for a
	/// retry.
	/// </summary>
	protected virtual bool CloseChore()
	{
		switch (State)
		{
		case EState.Starting:
		case EState.Started:
		case EState.Refusing:
		{
			return false;
		}
		default:
			if (m_ReturnCameraTarget != null && m_CameraController != null && !m_CameraController.QueueTarget(m_ReturnCameraTarget, m_CameraReturnTrasitionType))
			{
				return false;
			}
			
			GUIController.SwitchToGroup(m_ReturnGUI);
			VolumeController.FadeToMain(m_FadeTime);
			InspectableObjectManager.ActiveInfo = null;
			return true;
		}
	}
	
	protected virtual bool HasClosed()
	{
		return true;
	}
	
	/// <summary>
	/// Disabling stops Update until the next PrepareChore.
	/// </summary>
	protected virtual void OnClosed()
	{
		enabled = false;
	}
	
	protected void ToggleClientNavigator(bool bEnable)
	{
	}

	/// <summary>
	/// Does nothing when OnStarted found no ChoreBackButton or has not run yet.
	/// </summary>
	protected void SetActiveQuitButton(bool isActive)
	{
		if(m_QuitButton != null)
		{
			m_QuitButton.SetActive(isActive);
		}
	}
}
