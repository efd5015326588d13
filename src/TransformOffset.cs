/*
 * Lets several components move, rotate and scale one object additively each frame without losing
 * its base transform. Callers add offsets during the frame. The first add of each kind in a frame
 * subtracts last frame's applied offset from the transform and clears the sum. LateUpdate then
 * applies the new sum, records it in the Prev properties and rearms that first-add reset. A kind
 * with no adds in a frame has its old offset removed in LateUpdate, which returns the transform to
 * its base.
 */
using UnityEngine;

public class TransformOffset : MonoBehaviour
{
    private Vector3 m_PositionalOffset = Vector3.zero;
    private Vector3 m_RotationalOffset = Vector3.zero;
    private Vector3 m_ScaleOffset = Vector3.zero;

    /// <summary>
    /// True until the first add of a frame; LateUpdate sets them again after applying.
    /// </summary>
    private bool m_ResetPosition = true;
    private bool m_ResetRotation = true;
    private bool m_ResetScale = true;

    public Vector3 PrevPositionalOffset { get; private set; }
    public Vector3 PrevRotationalOffset { get; private set; }
    public Vector3 PrevScaleOffset { get; private set; }

    public static TransformOffset GetComponentFrom(GameObject go)
    {
        TransformOffset tO = go.GetComponent(typeof(TransformOffset)) as TransformOffset;

        if (tO != null)
        {
            return tO;
        }

        // Reusing an existing instance lets every offset producer on an object share one
        // accumulator.
        return go.AddComponent<TransformOffset>();
    }

    public Quaternion PrevRotationalOffsetQ { get { return Quaternion.Euler(PrevRotationalOffset); } }

    public static void Reset(GameObject go)
    {
        TransformOffset tO = go.GetComponent(typeof(TransformOffset)) as TransformOffset;

        if (tO != null)
        {
            // Does nothing when the object has no TransformOffset.
            tO.Reset();
        }
    }
    
    public void AddPositionalOffset(Vector3 v)
    {
        if (m_ResetPosition)
        {
            ResetPosition();
            m_ResetPosition = false;
        }

        m_PositionalOffset += v;
    }

    public void AddRotationalOffset(Quaternion v)
    {
        AddRotationalOffset(v.eulerAngles);
    }

    public void AddRotationalOffset(Vector3 v)
    {
        if (m_ResetRotation)
        {
            ResetRotation();
            m_ResetRotation = false;
        }

        m_RotationalOffset += v;
    }

    public void AddScaleOffset(Vector3 v)
    {
        if (m_ResetScale)
        {
            ResetScale();
            m_ResetScale = false;
        }

        m_ScaleOffset += v;
    }

    /// <summary>
    /// Takes the applied offsets off the transform at once but leaves the reset flags as they are.
    /// </summary>
    public void Reset()
    {
        ResetPosition();
        ResetRotation();
        ResetScale();
        
    }

    void LateUpdate()
    {
        if (m_ResetPosition)
        {
            ResetPosition();
        }
        // Add new offset and tell other components..
        transform.localPosition += m_PositionalOffset;
        PrevPositionalOffset = m_PositionalOffset;
        m_ResetPosition = true;


        if (m_ResetRotation)
        {
            ResetRotation();
        }
        // Rotation offsets are summed as Euler angles and added to the current Euler angles, not
        // composed as quaternions.
        transform.localRotation = Quaternion.Euler(transform.localRotation.eulerAngles + m_RotationalOffset);
        PrevRotationalOffset = m_RotationalOffset;
        m_ResetRotation = true;

        if (m_ResetScale)
        {
            ResetScale();
        }
        transform.localScale += m_ScaleOffset;
        PrevScaleOffset = m_ScaleOffset;
        m_ResetScale = true;
    }

    /// <summary>
    /// Subtracting restores the base position as long as nothing else has moved the transform since
    /// the offset was applied.
    /// </summary>
    private void ResetPosition()
    {
        // remove offset
        transform.localPosition -= m_PositionalOffset;

        m_PositionalOffset = Vector3.zero;
    }

    private void ResetRotation()
    {
        transform.localRotation = Quaternion.Euler(transform.localRotation.eulerAngles - m_RotationalOffset);

         m_RotationalOffset = Vector3.zero;
    }

    private void ResetScale()
    {
        transform.localScale -= m_ScaleOffset;
        m_ScaleOffset = Vector3.zero;
    }
}
