/*
 * Drives a chore object's inspection through Deactive, Intro, Active and Outro before returning to
 * Deactive. On touch, it resolves a destination camera target, and if that target has a player
 * marker and a main pet exists, it waits for the pet to stop there via the NavigationListener
 * callback before starting the intro. The animation steps are bypassed, so each state change
 * finishes in the same call. A back press before the state reaches Active is stored in
 * m_bRequiresOutro and replayed when the intro finishes. Because it runs in edit mode, Start only
 * checks its main object while playing.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ChoreObjectInfo : InspectableObjectInfo, NavigationListener
{
    public enum EChoreType
    {
        Bathing = 0,
        Brushing,
        Swatting,

        /// <summary>
        /// Max marks the count of chore types, which is three.
        /// </summary>
        Max,
    }

    public ChoreObjectMain m_ChoreMain;

    public AnimationClip m_IntoInspect;
    public AnimationClip m_IdleInspect;
    public AnimationClip m_OutOfInspect;

    public enum EInspectionStates
    {
        Deactive = 0,
        Intro,
        Active,
        Outro
    }

    private EInspectionStates m_InspectionState = EInspectionStates.Deactive;
    private CameraTarget m_DstCameraTarget = null;
    private EChoreType m_Type;
    
    /// <summary>
    /// Set when the back button arrives before Active, so the outro runs as soon as the intro
    /// completes.
    /// </summary>
    private bool m_bRequiresOutro = false;

    // animation-related  
    private float m_AnimationFadeTime = 0.25f;

    /// <summary>
    /// Registers this info with its main object, so m_ChoreMain must be assigned before SetActive
    /// is called.
    /// </summary>
    public override void SetActive()
    {
        base.SetActive();
        m_ChoreMain.ChoreInfo = this;
    }

    protected override void Start()
    {
        base.Start();

        if (Application.isPlaying && (m_ChoreMain == null))
        {
            Debug.LogError("No 'main' object supplied to a ChoreObjectInfo component. Disabling component.");
            this.enabled = false;
        }
    }

    public bool InspectionActive
    {
        get { return m_InspectionState == EInspectionStates.Active; }
    }

    /// <summary>
    /// Keys game data by the main object's name when present, otherwise by this object's name.
    /// </summary>
    public override string GameKey
    {
        get { return (m_ChoreMain != null) ? m_ChoreMain.name : this.gameObject.name; }
    }

    /// <summary>
    /// Overriden from ObjectInfo.cs.
    /// </summary>
    public override void MESSAGE_OnTouch()
    {
        base.MESSAGE_OnTouch();

        // Without an intro clip, the state jumps straight to Active, skipping the camera lookup
        // and the wait for the pet.
        if (m_IntoInspect == null)
        {
            // no animation so brute-force completion
            IntoInspectFinished();
            return;
        }

        m_DstCameraTarget = null; // reset

        OTS_SetGUIGroupAndCameraTarget GUIGroupAndCameraTarget = GetComponent<OTS_SetGUIGroupAndCameraTarget>();
        if (GUIGroupAndCameraTarget != null)
        {
            if (GUIGroupAndCameraTarget.m_TargetIsPrevious)
            {
                CameraTargetController controller = Camera.main.GetComponent<CameraTargetController>();
                if (controller != null)
                {
                    m_DstCameraTarget = controller.PreviousTarget;
                }
            }
            else
            {
                m_DstCameraTarget = GUIGroupAndCameraTarget.m_Target;
            }
        }

        // With no destination target, the inspection never starts and the state stays as it was.
        if (m_DstCameraTarget == null)
        {
            return;
        }

        // tell pet to come to us first
        if (m_DstCameraTarget.m_PlayerMarker != null)
        {
            if (PetManager.MainPetController != null)
            {
                // The pet controller calls OnNavigationStop once the pet reaches its next stop.
                PetManager.MainPetController.AddNextStopListener(this, false);
            }
            else
            {
                OnNavigationStop((m_DstCameraTarget.m_PlayerMarker != null) ? m_DstCameraTarget.m_PlayerMarker.gameObject : null);
            }
        }
        else
        {
            // No marker to walk the pet to, so the intro starts at once.
            OnNavigationStop(null);
        }
    }

    /// <summary>
    /// NavigationListener implementation; 'this' class registered in MESSAGE_OnTouch()
    /// </summary>
    public virtual void OnNavigationStop(GameObject target)
    {
        // A stop at a different marker means another touch redirected the pet, so this callback is
        // ignored.
        if (target != null && m_DstCameraTarget.m_PlayerMarker != null)
        {
            CameraTargetMarker marker = target.GetComponent< CameraTargetMarker >();
            if (marker == null || m_DstCameraTarget.m_PlayerMarker != marker)
            {
                return; // race condition; another click in between nav to destination and now
            }
        }

        ToggleClientNavigator(false); // disable temporarily
        PlayIntro();
    }

    /// <summary>
    /// Play into-inspect animation for chosen chore.
    /// </summary>
    private void PlayIntro()
    {
        // Repeated touches during an inspection are ignored until the outro returns the state to
        // Deactive.
        if (m_InspectionState != EInspectionStates.Deactive)
            return;

        m_InspectionState = EInspectionStates.Intro;

        bool bAnimationProxy = false;
        if (!bAnimationProxy)
        {
            IntoInspectFinished();
        }
    }

    private void IntoInspectFinished()
    {
        m_InspectionState = EInspectionStates.Active;

        if (m_bRequiresOutro)
        {
            PlayOutro(); // we are waiting on completion
        }
    }

    /// <summary>
    /// Overriden callback from InspectableObjectInfo.cs.
    /// </summary>
    protected override void OnBackButtonClick()
    {
        base.OnBackButtonClick();

        // play animation and resume navigation upon completion
        PlayOutro();
    }

    /// <summary>
    /// The outro only proceeds from Active, and it clears the deferred flag before finishing
    /// immediately.
    /// </summary>
    private void PlayOutro()
    {
        if (m_InspectionState != EInspectionStates.Active)
        {
            m_bRequiresOutro = true;
            return; // return if we are attempting back in the middle of into or idle
        }

        m_InspectionState = EInspectionStates.Outro;
        m_bRequiresOutro = false;

        bool bAnimationProxy = false;
        if (!bAnimationProxy)
        {
            OutOfInspectFinished();
        }
    }

    private void OutOfInspectFinished()
    {
        // resume controller & navigation on return
        ToggleClientNavigator(true);

        m_InspectionState = EInspectionStates.Deactive;
    }

    /// <summary>
    /// Forwards the click to the main object after the base handling, unless no main object is set.
    /// </summary>
    public override void OnClick()
    {
        base.OnClick();

        if( m_ChoreMain == null )
        {
            return;
        }

        m_ChoreMain.OnClick();
    }

    private void ToggleClientNavigator(bool bEnable)
    {
    }
}
