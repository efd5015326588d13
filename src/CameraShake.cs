using UnityEngine;
using System;

/// <summary>
/// Custom camera shake script to allow for multiple shake events to happen, as well as scalable intensity.
/// </summary>
public class CameraShake : MonoBehaviour
{
    public bool m_IsStationaryCamera;

    public bool CameraShakeEnabled { get; set; }

    /// <summary>
    /// Length of time that the camera will shake, in seconds.
    /// </summary>
    public float m_CameraShakeDuration = 0.4f;

    /// <summary>
    /// Default transform offset that the camera will shake against, in world units from the current camera position.
    /// </summary>
    public float m_CameraShakeStrength = 0.9f;
    
    //private accessors:
    private float m_CameraShakeTimer = 0.0f;
    /// <summary>
    /// The offset is tracked so that a moving camera can have its shake removed without losing
    /// movement made by other scripts.
    /// </summary>
    private Vector3 m_PrevShakeOffset = Vector3.zero;
    private Vector3 m_TotalShakeOffset = Vector3.zero;

    private bool m_Infinite;

    private Vector3 m_StationaryCameraLocation;

    void Awake()
    {
        // The component starts disabled; EnableCameraShake turns it on.
        enabled = false;
        CameraShakeEnabled = false;
    }

    void LateUpdate()
    {
        if (CameraShakeEnabled) UpdateCameraShake();
    }
    
    /// <summary>
    /// Enables or disables the shaking for the camera. Use this function instead of enabling or disabling the component directly!
    /// </summary>
    /// <param name="inEnable">If set to <c>true</c>, Enables the camera shake; else, disables the camera shake.</param>
    /// <param name="inInfinite">If set to <c>true</c>, specifies that the shaking should last "forever"! Note that you need to disable
    /// the shake using this function in order to stop it.</param>
    public void EnableCameraShake (bool inEnable, bool inInfinite = false)
    {
        if (inEnable)
        {
            // Ignored while a shake is already running, so a new request neither restarts the
            // shake nor changes whether it is infinite.
            if (CameraShakeEnabled) return;
            m_Infinite = inInfinite;
            if (!inInfinite && m_CameraShakeDuration <= 0.0f)
            {
                Debug.LogWarning("CameraShake is supposed to use a given duration, but it has not been set!");
                return;
            }            
            CameraShakeEnabled = true;
            //reset all parameters:
            m_CameraShakeTimer = 0f;
            m_PrevShakeOffset  = Vector3.zero;
            m_TotalShakeOffset = Vector3.zero;

            //if using a stationary camera, get the camera's current location so we can re-apply it later.
            if (m_IsStationaryCamera) { m_StationaryCameraLocation = Camera.main.transform.position; }
            //enable the component:
            enabled = true;
        }
        else
        {
            if (!CameraShakeEnabled) return;
            CameraShakeEnabled = false;
            if (m_IsStationaryCamera)
            {
                // A stationary camera snaps back to the position captured at start.
                Camera.main.transform.position = m_StationaryCameraLocation;
            }
            else
            {
                // A moving camera only has the accumulated shake removed.
                Camera.main.transform.position -= m_TotalShakeOffset;
            }
            //disable the component:
            enabled = false;
        }
    }

    private void UpdateCameraShake ()
    {
        m_CameraShakeTimer += Time.deltaTime;
        //are we at the end of the shake?
        if (!m_Infinite && m_CameraShakeTimer >= m_CameraShakeDuration)
        {
            //disable the shake - do NOT just disable the component, or the camera may end up displaced!
            EnableCameraShake(false);
            return;
        }
        //else, update the camera's position:
        float progress = m_CameraShakeTimer / m_CameraShakeDuration;
        // The strength falls off quadratically toward the end. For example, at half progress it is
        // 0.9*(1-0.25)=0.675.
        float dampFactor = m_Infinite ? m_CameraShakeStrength : m_CameraShakeStrength * (1.0f - progress * progress);
        Vector3 newShakeOffset = (new Vector3(NextRandom(), NextRandom(), NextRandom())) * dampFactor;

        if (m_IsStationaryCamera)
        {
            Camera.main.transform.position = m_StationaryCameraLocation + newShakeOffset;
        }
        else
        {
            // Only the change from last frame's offset is applied, so other motion of the camera
            // during the shake is kept.
            Vector3 shakeOffset = newShakeOffset - m_PrevShakeOffset;
            Camera.main.transform.position += shakeOffset;                    
            m_TotalShakeOffset += shakeOffset;
            m_PrevShakeOffset = newShakeOffset;
        }
    }

    private float NextRandom()
    {
        //return -1 to 1:
        return UnityEngine.Random.value * 2.0f - 1.0f;
    }
}
