/*
 * Base for an object that the player can start and stop using. Using it moves the camera to the
 * object's target, fades to its music and waits for the secondary pet to stop at a marker.
 * Quitting brings back the return camera, the main music and the return GUI, through a screen fade
 * when the return target has one enabled. Subclasses override UsableStart, UsableQuit and
 * OnNavigationStop, and read m_bNavigationStopped to know whether the pet has arrived.
 */
using UnityEngine;

public abstract class UsableObjectMain : MonoBehaviour,
NavigationListener
{
	public UnityEngine.AudioClip m_Music;
	public CameraTarget m_UsableCameraTarget;
	public CameraTargetController.ETransitionType m_CameraTrasitionType;

	public CameraTarget m_ReturnCameraTarget;
    public CameraTargetController.ETransitionType m_CameraReturnTrasitionType;

	public float m_FadeTime = 0.2f;
	
	public string m_UsableGUI = "Shop";
	public string m_ReturnGUI = "Roaming";

	private CameraTargetController m_CameraController;

	protected UnityEngine.GameObject m_NavigationTarget;
	protected bool m_bNavigationStopped = false;
	private bool m_bNavNextStopListenerAdded = false;

	protected UsableObjectInfo m_GameInfo;
	public UsableObjectInfo GameInfo
	{
		get
		{
			return m_GameInfo;
		}
		set
		{
			m_GameInfo = value;
		}
	}
	
	/// <summary>
	/// Dispatches on the name of the last object the UI camera hit; any name other than the two
	/// buttons is ignored.
	/// </summary>
	public virtual void OnClick()
	{
		GameObject clickedButton = UICamera.lastHitGameObject;
		
		switch(clickedButton.name)
		{
			case "UseButton":
				OnUseButtonClick ();
			break;
			
			case "QuitButton":
				OnUseQuitButtonClick ();
			break;
		}
	}
	
	#region UserInput feedback
	public void OnUseButtonClick()
	{		
		UsableStart ();
		
	}
		
	public void OnUseQuitButtonClick()
	{
		UsableQuit ();
		
	}
	#endregion

	public virtual void Start()
	{
		m_CameraController = Camera.main.GetComponent<CameraTargetController>();
	}

    /// <summary>
    /// Returns false only when the camera controller rejects the queued target. The navigation
    /// listener is added once per use, until OnNavigationStop clears the flag. Without a marker or
    /// pet controller the pet is treated as already stopped.
    /// </summary>
    protected virtual bool UsableStart()
    {
		if (m_UsableCameraTarget != null && m_CameraController != null &&
            !m_CameraController.QueueTarget(m_UsableCameraTarget, m_CameraTrasitionType))
        {
            return false;
        }

        VolumeController.FadeTo(m_Music, m_FadeTime);

        if (!m_bNavNextStopListenerAdded)
        {
            m_bNavNextStopListenerAdded = true;
            m_bNavigationStopped = false;

            if (m_UsableCameraTarget != null && m_UsableCameraTarget.m_SecondaryPlayerMarker != null && PetManager.SecondaryPet.Controller != null)
            {
                m_NavigationTarget = m_UsableCameraTarget.m_SecondaryPlayerMarker.gameObject;
                PetManager.SecondaryPet.Controller.AddNextStopListener(this);
            }
            else
            {
                Debug.LogWarning("Couldn't set NavigationListener for a usable object because there was no SecondaryPlayerMarker for '" + m_UsableCameraTarget + "'");
                m_bNavigationStopped = true;
            }
        }

		return true;
	}

	/// <summary>
	/// When the return target has an enabled fade, all the work moves into DeferredUsableQuit,
	/// which the fade calls back, and true is returned at once.
	/// </summary>
	protected virtual bool UsableQuit()
	{
        if (m_ReturnCameraTarget != null && m_CameraController != null)
        {
			if(m_ReturnCameraTarget.m_ScreenFade != null && m_ReturnCameraTarget.m_ScreenFade.m_Enable)
			{
				ScreenFade.Instance.StartFadeWithCallback(m_ReturnCameraTarget.m_ScreenFade, DeferredUsableQuit);
                return true;
			}
			
            if (!m_CameraController.QueueTarget(m_ReturnCameraTarget, m_CameraReturnTrasitionType))
            {
                return false;
            }
        }

        VolumeController.FadeToMain(m_FadeTime);

        GUIController.SwitchToGroup(m_ReturnGUI);

        return true;
	}

    /// <summary>
    /// Repeats the quit steps after the fade but does not check whether the camera accepted the
    /// target.
    /// </summary>
    void DeferredUsableQuit()
    {
        m_CameraController.QueueTarget(m_ReturnCameraTarget, m_CameraReturnTrasitionType);
        VolumeController.FadeToMain(m_FadeTime);
        GUIController.SwitchToGroup(m_ReturnGUI);
    }



	/// <summary>
	/// Counts a stop only while a navigation target is set. It clears the flag so that the next
	/// UsableStart registers the listener again.
	/// </summary>
	public virtual void OnNavigationStop(GameObject target)
	{
		if (target == null || m_NavigationTarget == null)
		{
			return;
		}
		

		m_bNavNextStopListenerAdded = false;
		m_bNavigationStopped = true;

		m_NavigationTarget = null;

	}
}
