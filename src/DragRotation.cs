using UnityEngine;

/// <summary>
/// Tilts the object by touch drag through a TransformOffset, clamped per axis, and springs back
/// toward zero once the drag ends.
/// </summary>
public class DragRotation : MonoBehaviour
{
    public float m_XSpeed = 50.0f;
    public float m_YSpeed = 50.0f;

    public float m_XReturnSpeed = 50.0f;
    public float m_YReturnSpeed = 50.0f;

    public float m_MaxXAngle = 25.0f;
    public float m_MaxYAngle = 45.0f;

    public bool m_InverseX = false;
    public bool m_InverseY = false;

    private TransformOffset m_TransOffset = null;
    private bool m_bStarted = false; 
    
    private Vector3 m_TotalRotation = Vector3.zero;

    private MobileInput.C_TouchExtended m_DragTouch = null;

    private Quaternion m_PrevFrameRotation;

	void Start ()
    {
        if (m_bStarted)
        {
            return;
        }

        // Shares one TransformOffset per object so shake, sway and drag offsets stack instead of
        // overwriting each other.
        m_TransOffset = TransformOffset.GetComponentFrom(gameObject);

        m_bStarted = true;
	}

    // Update is called once per frame
    void Update()
    {
        if (m_TransOffset == null ||
            !enabled)
        {
            return;
        }

        m_TransOffset.AddRotationalOffset(GetDragRotation());
    }

    void MESSAGE_OnDrag(MobileInput.C_TouchExtended exTouch)
    {
        if (!m_bStarted)
        {
            // Drag messages can arrive before Start has run, so initialise on demand.
            Start();
        }

        // we're already tracking a drag - ignore any others
        if (m_DragTouch == null &&
            exTouch != null)
        {
            m_DragTouch = exTouch;
        }
    }

    Vector3 GetDragRotation()
    {
        // With both limits at zero no tilt is possible, so skip the drag maths and leave the
        // accumulated total untouched.
        if (m_MaxXAngle == 0.0f && 
            m_MaxYAngle == 0.0f)
        {
            return Vector3.zero;
        }

        // Record the original rotation diffs - as we may clamp below
        Vector3 rCurrentRotation = Vector3.zero;

        // Still touching so get move the camera depending on its current position
        if (m_DragTouch != null)
        {
            Vector3 currentTouchDelta = m_DragTouch.averageDeltaPosition;
            // Vertical finger motion tilts about X and horizontal motion about Y, which is why the
            // Y speed and limit apply to x and the X ones to y.
            rCurrentRotation.x = m_InverseY ? currentTouchDelta.y : -currentTouchDelta.y;
            rCurrentRotation.y = m_InverseX ? -currentTouchDelta.x : currentTouchDelta.x;

            rCurrentRotation.x *= m_YSpeed;
            rCurrentRotation.y *= m_XSpeed;

            if (Mathf.Abs(m_TotalRotation.x + rCurrentRotation.x) > m_MaxYAngle)
            {
                // Trims the step so the total lands exactly on the limit it passed, e.g. total 40,
                // limit 45, step 10 gives a step of 5, and total 45, step -100 gives -90.
                rCurrentRotation.x = Mathf.Clamp(m_TotalRotation.x + rCurrentRotation.x, -m_MaxYAngle, m_MaxYAngle) - m_TotalRotation.x;
            }

            if (Mathf.Abs(m_TotalRotation.y + rCurrentRotation.y) > m_MaxXAngle)
            {
                rCurrentRotation.y = Mathf.Clamp(m_TotalRotation.y + rCurrentRotation.y, -m_MaxXAngle, m_MaxXAngle) - m_TotalRotation.y;
            }

            // Done draggging so invalidate the touch object
            if (m_DragTouch.phase == TouchPhase.Ended ||
                m_DragTouch.phase == TouchPhase.Canceled)
            {
                m_DragTouch = null;
            }
        }
        // Return to original rotation
        else
        {
            // Removes a fraction of the total each frame, an exponential ease back to rest; a
            // return speed times deltaTime above 1 overshoots past zero.
            rCurrentRotation.x = -m_TotalRotation.x * m_XReturnSpeed * Time.deltaTime;
            rCurrentRotation.y = -m_TotalRotation.y * m_YReturnSpeed * Time.deltaTime;
        }

        m_TotalRotation += rCurrentRotation;

        // Returns the full accumulated tilt, since TransformOffset expects the whole offset again
        // every frame.
        return m_TotalRotation;
    }

}
