using UnityEngine;

public class OTS_SetGUIGroupAndCameraTarget : MonoBehaviour
{
	public bool m_GroupIsPrevious = false;
	public string m_GroupName;
	
	public bool m_TargetIsPrevious = false;
	public CameraTarget m_Target;
    public CameraTargetController.ETransitionType m_TrasitionType = CameraTargetController.ETransitionType.ETT_Lerp;
	
	private CameraTargetController m_Controller;
	
	public bool m_CheckInspectableInfo;
	public string m_InteractionName;
	public ChallengeManager.InteractionType m_LockedChallengeType;
	
	public AudioVariationAsset m_AllowInteractionAudioAsset;
	public AudioVariationAsset m_DenyInteractionAudioAsset;
	
	[HideInInspector]
	public bool m_bIgnoreCamSetOnce = false;
	[HideInInspector]
	public bool m_bIgnoreGUISetOnce = false;
	
	void Start()
	{
		// Disabling itself when the main camera has no controller stops later taps from reaching
		// the queue calls with a null controller.
		m_Controller = Camera.main.GetComponent<CameraTargetController>();
		if (m_Controller == null)
		{
			this.enabled = false;
		}
	}
	
	public void MESSAGE_OnTouch()
	{
		if (m_CheckInspectableInfo && !InspectableInfoCheck()) return;
		
		AudioVariationAsset allowAudioAsset = m_AllowInteractionAudioAsset;
		AudioVariationAsset denyAudioAsset = m_DenyInteractionAudioAsset;
		
		// if InspectableObjectInfo, check to see if the audio needs to be overriden
		InspectableObjectInfo infoHolder = GetComponent<InspectableObjectInfo>();
		if (infoHolder != null)
		{
			if (infoHolder.m_AllowInteractionAudioAsset != null)
			{
				allowAudioAsset = infoHolder.m_AllowInteractionAudioAsset;
			}
			if (infoHolder.m_DenyInteractionAudioAsset != null)
			{
				denyAudioAsset = infoHolder.m_DenyInteractionAudioAsset;
			}
		}
		
		// check tutorial first!
		if (!TutorialContext.Instance.AllowInspection(m_GroupName, m_InteractionName))
		{
			// play the disallow audio here and exit
			if (denyAudioAsset != null)
			{
				denyAudioAsset.Play();
			}
			return;
		}
		
        bool bSuccess = true;
        bool bLocked = !ChallengeManager.Instance.CanInteract(m_LockedChallengeType);

        // The camera is queued before the challenge lock is acted on, so a locked interaction still
        // moves the camera; only the menu switch and allow audio are withheld.
        bSuccess = false;

        if (m_TargetIsPrevious == true)
        {
            bSuccess = m_Controller.QueuePreviousTarget(m_TrasitionType);
        }
        else if (m_Target.transitionToTarget != null)
        {
		    // With a transition object, Activate runs from the completion callback instead of
		    // immediately, so the menu switches once the camera arrives; a locked one queues none.
		    bSuccess = m_Controller.QueueTarget(m_Target, m_TrasitionType, null, bLocked ? null : new CameraTargetController.CameraTargetInfo.TransitionCompleteFoo(Activate));
        }
        else
        {
		    bSuccess = m_Controller.QueueTarget(m_Target, m_TrasitionType, null ,null);
        }
		
		// check challenge if needed
		if (bLocked)
		{
			ChallengeManager.Instance.ShowLockedInfo(m_LockedChallengeType);
			
			if (denyAudioAsset != null)
			{
				denyAudioAsset.Play();
			}

            // For a locked Chase interaction the tapped object is still made the active info, so
            // later code can refer to it.
            if (m_LockedChallengeType == ChallengeManager.InteractionType.Chase)
            {
                InspectableObjectManager.ActiveInfo = this.gameObject.GetComponent<InspectableObjectInfo>();
            }
            
			return;
		}
		
		if (bSuccess)
		{
            // Without a transition object Activate runs here at once; with one it is left to the
            // queued callback.
            if (m_Target.transitionToTarget == null)
            {
                Activate();
            }
			
			if (allowAudioAsset != null)
			{
				allowAudioAsset.Play();
			}
		}
	}
	
	/// <summary>
	/// Returns true when no InspectableObjectInfo is attached, so objects without one are always
	/// activatable.
	/// </summary>
	public bool InspectableInfoCheck()
	{
		InspectableObjectInfo infoHolder = GetComponent<InspectableObjectInfo>();
		
		if (infoHolder != null)
		{
			return infoHolder.IsActivatable();
		}
		
		return true;
	}
	
	private void Activate()
	{
		InspectableObjectInfo infoHolder = this.gameObject.GetComponent<InspectableObjectInfo>();
		if (infoHolder != null && infoHolder.m_SetActiveOnTouch)
		{
			infoHolder.SetActive();
		}
		
		if (m_GroupIsPrevious == true)
		{
			GUIController.SwitchToPreviousGroup();
		}
		else
		{
			GUIController.SwitchToGroup(m_GroupName);
		}
	}
}
