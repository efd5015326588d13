/*
 * Holds one camera viewpoint: the target's transform gives the pose, and its fields hold camera
 * settings. ConfigureCamera copies these onto a Camera. The static LerpConfigureCamera blends a
 * camera between two targets as t advances. It applies the destination's non-blendable settings
 * once t passes a tip point, and it tracks the current pair in static fields shared by every
 * instance. TellPetToMove sends the main and secondary pets along a spline chosen by the entry
 * direction, which SetFromDirection sets beforehand, and then clears that direction.
 */
using UnityEngine;


[ExecuteInEditMode]
public sealed class CameraTarget : MonoBehaviour 
{

	/// <summary>
	/// Awake fills this with Camera.main when the inspector leaves it empty.
	/// </summary>
	[SerializeField]    private UnityEngine.Camera m_BasedOn;

	[SerializeField]    private CameraClearFlags m_ClearFlags;
	[SerializeField]    private bool m_bHasChanged_ClearFlags = false;

	[SerializeField]    private bool m_bHasChanged_BackgroundColour = false;
	[SerializeField]	private Color m_BackgroundColour = new Color(0.0f, 0.0f, 0.0f, 0.0f);

	/// <summary>
	/// ~0 sets every bit, so every layer is touchable by default; ConfigureCamera passes this to a
	/// CameraTargetController on the camera if there is one.
	/// </summary>
	public LayerMask m_TouchableLayers = ~0;
	[SerializeField]	private LayerMask m_CullingMask;
	[SerializeField]    private bool m_bHasChanged_CullingMask = false;

	/// <summary>
	/// Kept in 1–179 degrees by the inspector; ConfigureCamera writes it directly, and
	/// LerpConfigureCamera interpolates between two targets' values.
	/// </summary>
	[SerializeField]	[Range(1, 179)]	 private float m_Fov;
	[SerializeField]    private bool m_bHasChanged_Fov = false;

	[SerializeField]	private float m_FarClip;
	[SerializeField]	private float m_NearClip;
	[SerializeField]    private bool m_bHasChanged_NearFarClip = false;

	public Rect m_Rect;
	[SerializeField]    private bool m_bHasChanged_Rect = false;

	[SerializeField]	private float m_Depth;
	[SerializeField]	private float m_TransitionDurationScale = 1.0f;
	[SerializeField]    private bool m_bHasChanged_Depth = false;

	[SerializeField]	private RenderingPath m_RenderingPath;
	[SerializeField]    private bool m_bHasChanged_RenderingPath = false;

	[SerializeField]	private RenderTexture m_TargetTexture;
	[SerializeField]    private bool m_bHasChanged_TargetTexture = false;

	[SerializeField]	private bool m_HDR;
	[SerializeField]    private bool m_bHasChanged_HDR = false;
	
	[SerializeField]	private CameraTarget m_RightNeighbour;
	[SerializeField]	private CameraTarget m_LeftNeighbour;
	[SerializeField]    public CameraTarget m_TransitionTo;

	public ScreenFade.ScreenFadeParams m_ScreenFade;

	public CameraTargetMarker m_PlayerMarker;                // Reference to pet's marker to tell it where to go
	public BezierSpline m_BearLeftMovementSpline;
	public BezierSpline m_BearRightMovementSpline;

	public enum eDirection 
	{
		None,
		Left,
		Right,
	};

	/// <summary>
	/// Set by SetFromDirection and reset to None at the end of TellPetToMove, so a direction
	/// applies to one move only.
	/// </summary>
	eDirection m_FromDirection = eDirection.None;

	public eDirection FromDirection 
	{
		get { return m_FromDirection; }
	}


	public CameraTargetMarker m_SecondaryPlayerMarker;                // Reference to pet's marker to tell it where to go
	public BezierSpline m_ChildLeftMovementSpline;
	public BezierSpline m_ChildRightMovementSpline;
	public bool m_ChildPlayAnimationOnArrive = true;

	[SerializeField] public RandomParticleEvent m_RandomParticleEvent;

	#region Screen Cropping variables

	/// <summary>
	/// Copied to, or interpolated onto, the camera's DragRotation limits when that component
	/// exists.
	/// </summary>
	[Range(0, 180)]
	[SerializeField]	private float m_MaxXAngle;
	public bool m_bHasChanged_MaxXAngle = false;

	[Range(0, 180)]
	[SerializeField]	private float m_MaxYAngle;
	public bool m_bHasChanged_MaxYAngle = false;

	#endregion

	// For transitioning
	public string m_TransitionCompleteMessage = "TransitionComplete";
	public GameObject m_TransitionCompleteReceiver = null;

	void Awake() 
	{
		if (m_BasedOn == null)
		{
			m_BasedOn = Camera.main;
		}
	}

	/// <summary>
	/// Viewport width over height in pixels, e.g. a 1920x1080 screen with a rect 0.5 wide and 1
	/// high gives 960 / 1080 ≈ 0.889.
	/// </summary>
	private float CalculateAspect() 
	{
		return ((Screen.width * (m_Rect.xMax - m_Rect.xMin)) / (Screen.height * (m_Rect.yMax - m_Rect.yMin)));
	}

	public float transitionDurationScale
	{
		get { return m_TransitionDurationScale; }
	}

	public CameraTarget transitionToTarget
	{
		get { return m_TransitionTo; }
	}

	public CameraTarget neighbourRight
	{
		get { return m_RightNeighbour; }
	}

	public CameraTarget neighbourLeft
	{
		get { return m_LeftNeighbour; }
	}

	/// <summary>
	/// A null camera returns at once. Clear flags, culling mask, rendering path, target texture,
	/// HDR and touchable layers are always applied. Pose, colour, FOV, clip planes, rect, depth and
	/// crop angles are applied only when bSetBlendableVars is true; LerpConfigureCamera passes
	/// false because it interpolates those itself.
	/// </summary>
	public void ConfigureCamera(Camera camera, bool bSetBlendableVars = true, bool bInspector = false)
	{
		if (camera == null)
		{
			return;
		}

		camera.clearFlags = m_ClearFlags;
		camera.cullingMask = m_CullingMask;
		camera.renderingPath = m_RenderingPath;
		camera.targetTexture = m_TargetTexture;
		camera.hdr = m_HDR;

		CameraTargetController cameraTargetController = camera.GetComponent<CameraTargetController>();
		if (cameraTargetController)
		{
			cameraTargetController.TouchableLayers = m_TouchableLayers;
		}

		if (bSetBlendableVars)
		{
			// Runs before the pose is written, so the camera sits exactly on this target's
			// transform afterwards.
			TransformOffset.Reset(camera.gameObject);

            camera.transform.position = this.transform.position;
            camera.transform.rotation = this.transform.rotation;

			camera.backgroundColor = m_BackgroundColour;
			camera.fieldOfView = m_Fov;
			camera.farClipPlane = m_FarClip;
			camera.nearClipPlane = m_NearClip;

			camera.rect = m_Rect;
			camera.depth = m_Depth;

			// Screen cropping
			DragRotation dragRotationComponent = camera.GetComponent<DragRotation>();
			if (dragRotationComponent != null)
			{
				dragRotationComponent.m_MaxXAngle = m_MaxXAngle;
				dragRotationComponent.m_MaxYAngle = m_MaxYAngle;
			}
		}
	}

	public void OnCameraLeaveTarget(Camera camera, bool bInspector = false) 
	{
	}

	/// <summary>
	/// For each pet that exists and has a marker here, the left spline is used unless the pet came
	/// from the right. Otherwise the right spline is used unless it came from the left. Failing
	/// both, the pet teleports to the marker. Example: FromDirection is Right and both splines are
	/// set, so the left one is skipped and the right one is followed; with None, the left spline
	/// wins whenever it is set.
	/// </summary>
	public void TellPetToMove(bool bTeleport = false)
	{
		if(m_PlayerMarker != null && PetManager.HasMainPet)
		{
			PetController petController = PetManager.MainPet.Controller;

			if(petController)
			{
				if(m_BearLeftMovementSpline != null && m_FromDirection != eDirection.Right)
				{
					petController.GoToTarget(m_BearLeftMovementSpline);
				}
				else if(m_BearRightMovementSpline != null && m_FromDirection != eDirection.Left)
				{
					petController.GoToTarget(m_BearRightMovementSpline);
				}
				else
				{
					petController.Teleport(m_PlayerMarker.transform.position, m_PlayerMarker.transform.rotation);				
				}
			}
		}

		if(m_SecondaryPlayerMarker != null && PetManager.HasSecondaryPet)
		{
			PetController petController = PetManager.SecondaryPet.Controller;

			if(petController)
			{
				if(m_ChildLeftMovementSpline != null && m_FromDirection != eDirection.Right)
				{
					petController.GoToTarget(m_ChildLeftMovementSpline, m_ChildPlayAnimationOnArrive);
				}
				else if(m_ChildRightMovementSpline != null && m_FromDirection != eDirection.Left)
				{
					petController.GoToTarget(m_ChildRightMovementSpline, m_ChildPlayAnimationOnArrive);
				}
				else
				{
					petController.Teleport(m_SecondaryPlayerMarker.transform.position, m_SecondaryPlayerMarker.transform.rotation);
				}
			}
		}

		// Entry through a side sets a direction; a direction of None skips the particles.
		if(m_FromDirection != eDirection.None)
		{
			// Only play particles if we came in through a side; not if we came through a door
			if(m_RandomParticleEvent != null)
				m_RandomParticleEvent.TriggerEvent ();
		}

		// Cleared so that a later call without SetFromDirection behaves as an entry with no side.
		m_FromDirection = eDirection.None;
	}

	public void SetFromDirection(eDirection fromDirection)
	{
		m_FromDirection = fromDirection;
	}

	#region Static calls

	/// <summary>
	/// Static, so only one transition is tracked at a time across all targets.
	/// </summary>
	private static CameraTarget m_sCachedSrcTarget = null;
	private static CameraTarget m_sCachedDstTarget = null;
	private static bool m_sbHasTipped = false;
	private static bool m_sbHasToldPetToMove = false;

	/// <summary>
	/// Meant to be called repeatedly with t rising from 0 to 1. Each blendable value is
	/// interpolated, but only where source and destination differ; equal values leave the camera
	/// field untouched. Example: FOV 60 to 40 at t = 0.25 gives 55.
	/// </summary>
	public static void LerpConfigureCamera(Camera camera, CameraTarget srcTarget, CameraTarget dstTarget, float t, float lerpVarTipPoint, float lerpVarTellPetToMove)
	{
		// A new source/destination pair restarts the one-time tip, so reusing the same pair later
		// without a different pair in between would not fire it again.
		if (m_sCachedSrcTarget != srcTarget ||
			m_sCachedDstTarget != dstTarget)
		{
			m_sCachedSrcTarget = srcTarget;
			m_sCachedDstTarget = dstTarget;
			m_sbHasTipped = false;
			m_sbHasToldPetToMove = false;
		}

		// Fires once per pair, on the first call with t strictly above the tip point: the source
		// is told it is left, and only the destination's non-blendable settings are applied.
		if (t > lerpVarTipPoint &&
			!m_sbHasTipped)
		{
			srcTarget.OnCameraLeaveTarget(camera);
			dstTarget.ConfigureCamera(camera, false);

			m_sbHasTipped = true;
		}

		TransformOffset.Reset(camera.gameObject);

		if (srcTarget.transform.position != dstTarget.transform.position)
		{
            camera.transform.position = Vector3.Lerp(srcTarget.transform.position, dstTarget.transform.position, t);
		}

		if (srcTarget.transform.rotation != dstTarget.transform.rotation)
		{
            // Slerp follows the shortest arc between the two rotations rather than blending
            // components.
            camera.transform.rotation = Quaternion.Slerp(srcTarget.transform.rotation, dstTarget.transform.rotation, t);
		}

		if (!srcTarget.m_BackgroundColour.Equals(dstTarget.m_BackgroundColour))
		{
			camera.backgroundColor = Color.Lerp(srcTarget.m_BackgroundColour, dstTarget.m_BackgroundColour, t);
		}

		if (!srcTarget.m_Fov.Equals(dstTarget.m_Fov))
		{
			camera.fieldOfView = Mathf.Lerp(srcTarget.m_Fov, dstTarget.m_Fov, t);
		}

		if (!srcTarget.m_FarClip.Equals(dstTarget.m_FarClip))
		{
			camera.farClipPlane = Mathf.Lerp(srcTarget.m_FarClip, dstTarget.m_FarClip, t);
		}

		if (!srcTarget.m_NearClip.Equals(dstTarget.m_NearClip))
		{
			camera.nearClipPlane = Mathf.Lerp(srcTarget.m_NearClip, dstTarget.m_NearClip, t);
		}

		if (!srcTarget.m_Rect.Equals(dstTarget.m_Rect))
		{
			// Rect corners are blended separately, e.g. xMin 0 to 0.5 at t = 0.5 gives 0.25.
			camera.rect = Rect.MinMaxRect(Mathf.Lerp(srcTarget.m_Rect.xMin, dstTarget.m_Rect.xMin, t), 
				                   Mathf.Lerp(srcTarget.m_Rect.yMin, dstTarget.m_Rect.yMin, t), 
			    				   Mathf.Lerp(srcTarget.m_Rect.xMax, dstTarget.m_Rect.xMax, t), 
				                   Mathf.Lerp(srcTarget.m_Rect.yMax, dstTarget.m_Rect.yMax, t));
		}

		if (!srcTarget.m_Depth.Equals(dstTarget.m_Depth))
		{
			camera.depth = Mathf.Lerp(srcTarget.m_Depth, dstTarget.m_Depth, t);
		}

		// Screen cropping
		DragRotation dragRotationComponent = camera.GetComponent<DragRotation>();
		if (dragRotationComponent != null)
		{
			if (!srcTarget.m_MaxXAngle.Equals(dstTarget.m_MaxXAngle))
			{
				dragRotationComponent.m_MaxXAngle = Mathf.Lerp(srcTarget.m_MaxXAngle, dstTarget.m_MaxXAngle, t);
			}

			if (!srcTarget.m_MaxYAngle.Equals(dstTarget.m_MaxYAngle))
			{
				dragRotationComponent.m_MaxYAngle = Mathf.Lerp(srcTarget.m_MaxYAngle, dstTarget.m_MaxYAngle, t);
			}
		}
	}

	#endregion
}
