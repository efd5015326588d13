using UnityEngine;

public class DragableObject : MonoBehaviour 
{
	public float    m_ObjectDepth            =  2;
	public float 	m_ObjectScale = 1;
	public Collider m_ActivationVolume       = null;
	public GameObject m_ObjectToNotify		= null;
	public ParticleSystem m_ChildParticle    = null;

	//private member variables
	private bool  m_DragInActivationVolume = false;
	private bool  m_DragOnObject           = false;
	private bool  m_Dragging               = false;
	private bool  m_Enabled                = false;
	private bool  m_PreDragging            = false;
	private Collider      m_Collider          = null;
	private Vector3       m_InitialPosition   = new Vector3();
	private Quaternion    m_InitialRotaiton   = new Quaternion();
	private Vector3       m_InitialScale      = new Vector3();
	private Vector3       m_InitialDragPoint  = Vector3.zero;
	private bool		  m_HaveStartedDrag		= false;
	
	// Use this for initialization
	void Start () 
	{
		m_Collider         = GetComponent<Collider>();
		m_InitialPosition  = transform.position;
		m_InitialRotaiton  = transform.rotation;
		m_InitialScale     = transform.localScale;
	}

	public bool Enabled
	{
		get { return m_Enabled && (m_Collider != null); }
		set { m_Enabled = value; ActivateChildParticle(m_Enabled); }
	}
	
	public bool BeingDragged
	{
		// Stays true for a frame after the last drag message, because Update moves m_Dragging into
		// m_PreDragging.
		get { return m_Dragging && m_PreDragging; }
	}
	
	public void Reset()
	{
		gameObject.SetActive(true);

		m_DragInActivationVolume    = false;
		m_DragOnObject              = false;
		m_Dragging                  = false;
		m_Enabled                   = false;
		m_PreDragging               = false;

		ActivateChildParticle(false);
	}

	/// <summary>
	/// Drag messages must arrive every frame to keep m_Dragging alive; this reset clears it each
	/// frame.
	/// </summary>
	void Update()
	{
		m_PreDragging = m_Dragging;
		m_Dragging    = false;
	}

	/// <summary>
	/// Always snaps back to the start pose. The drop is reported only if the drag really started
	/// and ended inside the activation volume with a listener set.
	/// </summary>
	private void OnDragStop()
	{
		transform.position   = m_InitialPosition;
		transform.rotation   = m_InitialRotaiton;
		transform.localScale = m_InitialScale;

		//if we have stopped dragging notify the owning object that we have stopped dragging
		if (m_DragInActivationVolume && m_ObjectToNotify != null && m_HaveStartedDrag)
		{
			transform.SendMessage("OnDragDropStop", SendMessageOptions.DontRequireReceiver);
			m_ObjectToNotify.SendMessage("MESSAGE_OnDropped", this.gameObject, SendMessageOptions.DontRequireReceiver);

			//disable and hide our self
			Enabled = false;
			gameObject.SetActive(false);
		}

		//clear our flags
		m_Dragging = false;
		m_Dragging = false;
		m_DragInActivationVolume = false;
		m_DragOnObject           = false;

		if (m_ChildParticle != null && m_HaveStartedDrag)
		{
			m_ChildParticle.gameObject.SetActive(true);
			m_ChildParticle.Play();
		}

		m_HaveStartedDrag = false;
	}

	public void MESSAGE_OnDragStop(MobileInput.C_TouchExtended exTouch)
	{
		OnDragStop();
	}
	
	public void MESSAGE_OnDrag(MobileInput.C_TouchExtended exTouch)
	{
		//catch the invalid cases
		if (!Enabled)
		{
			return;
		}
		
		//Check to see if we are about to enter the DRAG state
		if (!m_Dragging && !m_PreDragging)
		{
			//Check if we are dragging the object
			Ray	          ray    = Camera.main.ScreenPointToRay(exTouch.position);
			RaycastHit  hitInfo; hitInfo = new RaycastHit();
			m_DragOnObject = m_Collider.Raycast(ray, out hitInfo, 100.0f);

			//Send the start drag message if required
			if (m_DragOnObject && !m_HaveStartedDrag)
			{
				m_InitialDragPoint = hitInfo.point;
				transform.SendMessage("OnDragDropStart", SendMessageOptions.DontRequireReceiver);
				m_HaveStartedDrag = true;
			}
		}
		
		//apply our current position if we are in a valid drag state
		if (m_DragOnObject)
		{
			if (m_ChildParticle != null)
			{
				m_ChildParticle.gameObject.SetActive(false);
			}

			//Find the screen depth
			float targetDepth    = (m_InitialPosition - Camera.main.transform.position).magnitude;
			
			//Modify our object position
			Vector3 worldPos = Camera.main.ScreenToWorldPoint(new Vector3(exTouch.position.x, exTouch.position.y, targetDepth));

			//Add in our fake scaling effect, add a slight depth perception effect when we drag it around the screen
			Vector3 pointingDirection = (worldPos - Camera.main.transform.position).normalized;
			transform.position = worldPos - pointingDirection * m_ObjectDepth;
			transform.localScale = new Vector3(m_ObjectScale, m_ObjectScale, m_ObjectScale);
		}
		
		//Flag that we are now being dragged
		if (m_DragOnObject)
		{
			m_Dragging = true;
		}
		
		//Check if we are dragging the object within the activation volume
		if (m_ActivationVolume != null)
		{
			Ray	          ray            = Camera.main.ScreenPointToRay(exTouch.position);
			RaycastHit    hitInfo;       hitInfo = new RaycastHit();
			m_DragInActivationVolume =m_ActivationVolume.Raycast(ray, out hitInfo, 100.0f);
		}
		else
		{
			// With no volume set, any drop counts as inside the volume.
			m_DragInActivationVolume = true;
		}
	}

	void ActivateChildParticle(bool inEnabled)
	{
		if (m_ChildParticle != null)
		{
			m_ChildParticle.gameObject.SetActive(inEnabled);

			if (inEnabled)
			{
				m_ChildParticle.Play();
			}
			else
			{
				m_ChildParticle.Stop();
			}
		}
	}
}
