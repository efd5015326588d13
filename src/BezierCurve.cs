/*
 * Holds four control points in a local frame and maps curve points and derivatives into world
 * space through a matrix built in Awake. The matrix uses the object's position and forward
 * direction with their y parts zeroed, so the frame turns only about the vertical axis. GetPoint
 * and GetVelocity depend on Awake having run first.
 */
using UnityEngine;

public class BezierCurve: MonoBehaviour {
    private Matrix4x4 m_PlanarTransform;

    public Vector3[] m_Points;

    public void Reset () {
        m_Points = new Vector3[] {
            new Vector3(1f, 0f, 0f),
            new Vector3(2f, 0f, 0f),
            new Vector3(3f, 0f, 0f),
            new Vector3(4f, 0f, 0f)
        };
    }

    private void CalculatePlanarTransform() {
        Vector3 l_Forward = transform.forward;
        l_Forward.y = 0;
        Vector3 l_Position = transform.position;
        l_Position.y = 0;
    
        // Unit scale, so the matrix only rotates and moves points and leaves distances unchanged.
        m_PlanarTransform.SetTRS(l_Position, Quaternion.LookRotation(l_Forward.normalized),
                                new Vector3(1f, 1f, 1f));
                            
    }

    private void Awake() {
        CalculatePlanarTransform();
    }

    public Vector3 PlanarInverseTransformPoint(Vector3 p_Point) {
        return m_PlanarTransform.inverse.MultiplyPoint(p_Point);
    }

    public Vector3 PlanarTransformPoint(Vector3 p_Point) {
        return m_PlanarTransform.MultiplyPoint(p_Point);
    }

    public Vector3 PlanarTransformVector(Vector3 p_Vector) {
        return m_PlanarTransform.MultiplyVector(p_Vector);
    }	
        
    public Vector3 GetPoint (float p_T) {
        return PlanarTransformPoint((Bezier.GetPoint(m_Points[0], m_Points[1], m_Points[2], m_Points[3], p_T)));
    }

    /// <summary>
    /// The derivative goes through MultiplyVector, so only rotation applies to it and the position
    /// offset does not.
    /// </summary>
    public Vector3 GetVelocity (float p_T) {
        return PlanarTransformVector((Bezier.GetFirstDerivative(m_Points[0], m_Points[1], m_Points[2], m_Points[3], p_T)));
    }

    public Vector3 GetDirection (float p_T) {
        return (GetVelocity(p_T)).normalized;
    }
}
