/*
 * Base for touch-scratch minigames. Each running, unpaused frame reads the first touch and
 * sphere-casts from it. When the hit object is a ScratchCollectScratchPost, it wears the post down
 * by the finger's movement and collects it once it is finished. ActiveUpdate is called afterwards
 * for the subclass. Touch state lives in the GameInput struct stored by value in m_GameInput.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class ScratchCollectMain<ST> : MiniGameMain<ST> where ST:ScratchCollectSettings
{
	#region Game Input Structure

	/// <summary>
	/// As a struct, the gameInput property returns a copy, so Update has to be called on the
	/// m_GameInput field itself for changes to stick.
	/// </summary>
	protected struct GameInput
	{
		private bool m_bPressed;
		private Vector2 m_Position;
		private Vector2 m_PositionDelta;
		public Vector2 m_TouchOffset;

		public bool worldObjectChanged {get { return m_ChangedWorldObjectThisFrame; } }
		public GameObject worldObject { get { return m_HoveredWorldObject; }}
		public bool isPressed { get { return m_bPressed; } }
		public Vector2 position { get { return m_Position; } }
		public Vector2 delta { get { return m_PositionDelta; } }
		private GameObject m_HoveredWorldObject;
		private bool m_ChangedWorldObjectThisFrame;

		public LayerMask touchableLayers {get;set;}

		public void Reset()
		{
			m_Position = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
		}

		/// <summary>
		/// A touch offset of (0.1, 0) on a 1080-pixel-wide screen adds 108 px to x. Once released,
		/// the position and delta keep their last values, and any hovered object is cleared and
		/// flagged as changed.
		/// </summary>
		public void Update()
		{
			m_ChangedWorldObjectThisFrame = false;
			m_bPressed = Input.touches.Length > 0;
		
			if (m_bPressed)
			{
				m_Position = Input.touches[0].position;
				m_Position.x += (Screen.width*m_TouchOffset.x);
				m_Position.y += (Screen.height*m_TouchOffset.y);
				m_PositionDelta = Input.touches[0].deltaPosition;
			}
		
			if(m_bPressed)
			{
				Ray ray = Camera.main.ScreenPointToRay(m_Position);
				RaycastHit hitInfo;
			
				// A 0.12-radius sphere cast up to 50 units; the change flag compares the new hit
				// with the object hovered before.
				bool hit = Physics.SphereCast(ray, kRaycastRadius, out hitInfo, 50f, touchableLayers);
				m_ChangedWorldObjectThisFrame = m_HoveredWorldObject != (hit ? hitInfo.collider.gameObject : null);
				m_HoveredWorldObject = (hit ? hitInfo.collider.gameObject : null);
			}
			else
			{
				if(m_HoveredWorldObject!=null)
				{
					m_HoveredWorldObject = null;
					m_ChangedWorldObjectThisFrame = true;
				}
			}

		}
	}
	#endregion


	#region Properties
	protected Camera m_MainCamera;
	protected GameInput m_GameInput;
	protected GameInput gameInput { get { return m_GameInput; } }
	public Vector2 m_TouchOffset;
	#endregion


	private const float kRaycastRadius = 0.12f; 
	public override void Awake()
	{
		base.Awake();
		m_CollectabledCount = new Dictionary<int, int>();
		m_MainCamera = Camera.main;
		m_GameInput = new GameInput();
		m_GameInput.Reset();
	}

	private void Update()
	{
		if (m_bGamePaused || !m_bGameRunning)
			return;
		
		// Input comes before ActiveUpdate, so subclasses see this frame's scratching.
		HandleInput();
		ActiveUpdate();
	}



	private void HandleInput()
	{
		// Copied every frame so that edits to the public offset take effect.
		m_GameInput.m_TouchOffset = m_TouchOffset;
		m_GameInput.Update();
		
		Ray ray = m_MainCamera.ScreenPointToRay(m_GameInput.position);
		RaycastHit hitInfo;
		
		// The && skips the cast unless a touch is down; it reaches 40 units and uses the camera
		// target's layers, not the struct's touchableLayers.
		if (m_GameInput.isPressed && Physics.SphereCast(ray, kRaycastRadius, out hitInfo, 40f, m_GameCameraTarget.m_TouchableLayers))
		{
			
			ScratchCollectScratchPost grassTuft = (hitInfo.transform.gameObject.GetComponent(typeof(ScratchCollectScratchPost)) as ScratchCollectScratchPost);
			if(grassTuft!=null)
			{
				// The scratch amount is the touch's pixel movement this frame; the collected check
				// keeps Collect from being called on a post that is already collected.
				grassTuft.GiveScratch(m_GameInput.delta.magnitude);
				if(grassTuft.finished && !grassTuft.collected)
				{
					grassTuft.Collect(this);
				}
			}
		}
	}

	protected abstract void ActiveUpdate();


	private Dictionary<int, int> m_CollectabledCount;
	public override bool PrepareGame()
	{
		if(base.PrepareGame()==false)
		{
			return false;
		}

		return true;
	}



}
