/*
 * Keeps a chain of cubic curves that share end points, stored as anchors at multiples of three
 * with two handles between each pair. Each joint between curves has a control mode, and
 * SetControlPoint, SetControlPointMode and AddCurve all call EnforceMode so that the handle
 * opposite an edited one is rewritten to match. When looping, the first and last points and their
 * modes are kept equal. GetPoint and GetVelocity map a global t across all curves and then through
 * the same level planar transform as the single curve. That transform is built in Awake.
 */
using UnityEngine;

public class BezierSpline: MonoBehaviour {
    [SerializeField]
    public Vector3[] m_Points;

    [SerializeField]
    private BezierControlPointMode[] m_Modes;

    [SerializeField]
    private bool m_Loop;

    private Matrix4x4 m_PlanarTransform;

    private void CalculatePlanarTransform() {
        Vector3 l_Forward = transform.forward;
        l_Forward.y = 0;
        Vector3 l_Position = transform.position;
        l_Position.y = 0;

        m_PlanarTransform.SetTRS(l_Position, Quaternion.LookRotation(l_Forward.normalized), new Vector3(1f, 1f, 1f));
                            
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

    public void Reset () {
        m_Points = new Vector3[] {
            new Vector3(1f, 0f, 0f),
            new Vector3(2f, 0f, 0f),
            new Vector3(3f, 0f, 0f),
            new Vector3(4f, 0f, 0f)
        };
        m_Modes = new BezierControlPointMode[] {
            BezierControlPointMode.Free,
            BezierControlPointMode.Free
        };
    }

    public bool Loop {
        get {
            return m_Loop;
        }
        set {
            m_Loop = value;
            
            // Turning the loop on copies the first mode to the last joint. Re-setting point 0 to
            // its own value then runs the loop branch, which moves the last anchor onto point 0.
            if (value == true) {
                m_Modes[m_Modes.Length - 1] = m_Modes[0];
                SetControlPoint(0, m_Points[0]);
            }
        }
    }

    public BezierControlPointMode GetControlPointMode (int p_Index) {
        // Index plus one, divided by three, gives the joint: indices 2, 3 and 4 map to joint 1,
        // and 0 and 1 map to joint 0.
        return m_Modes[(p_Index + 1) / 3];
    }
        
    public void SetControlPointMode (int p_Index, BezierControlPointMode p_Mode) {
        int l_ModeIndex = (p_Index + 1) / 3;
        m_Modes[l_ModeIndex] = p_Mode;
        
        if (m_Loop) {
            // In a loop the first and last joints are the same place, so their modes are kept
            // equal.
            if (l_ModeIndex == 0) {
                m_Modes[m_Modes.Length - 1] = p_Mode;
            }
            else if (l_ModeIndex == m_Modes.Length - 1) {
                m_Modes[0] = p_Mode;
            }
        }
        EnforceMode(p_Index);
    }

    public int ControlPointCount {
        get {
            return m_Points.Length;
        }
    }

    public Vector3 GetControlPoint (int p_Index) {
        return m_Points[p_Index];
    }

    public void SetControlPoint (int p_Index, Vector3 p_Point) {
        // Only anchors drag their handles with them; the same offset is added to each neighbour so
        // the curve shape near the anchor is kept.
        if (p_Index % 3 == 0) {
            Vector3 l_Delta = p_Point - m_Points[p_Index];
            
            if (m_Loop) {
                // The first and last anchors coincide in a loop, so moving either one moves both,
                // along with the handles on each side at indices 1 and Length-2.
                if (p_Index == 0) {
                    m_Points[1] += l_Delta;
                    m_Points[m_Points.Length - 2] += l_Delta;
                    m_Points[m_Points.Length - 1] = p_Point;
                }
                else if (p_Index == m_Points.Length - 1) {
                    m_Points[0] = p_Point;
                    m_Points[1] += l_Delta;
                    m_Points[p_Index - 1] += l_Delta;
                }
                else {
                    m_Points[p_Index - 1] += l_Delta;
                    m_Points[p_Index + 1] += l_Delta;
                }
            }
            else {
                if (p_Index > 0) {
                    m_Points[p_Index - 1] += l_Delta;
                }
                if (p_Index + 1 < m_Points.Length) {
                    m_Points[p_Index + 1] += l_Delta;
                }	
            }
        }
        
        // Set after the branch so that it applies to handles as well as anchors.
        m_Points[p_Index] = p_Point;
        EnforceMode(p_Index);
    }

    private void EnforceMode (int p_Index) {
        int l_ModeIndex = (p_Index + 1) / 3;
        BezierControlPointMode l_Mode = m_Modes[l_ModeIndex];
        
        // Free joints and, unless looping, the two end joints are never constrained here.
        if (l_Mode == BezierControlPointMode.Free || (!m_Loop && (l_ModeIndex == 0 || l_ModeIndex == m_Modes.Length - 1))) {
            return;
        }
                    
        // For index 4, the joint is 1 and the middle is 3. Since 4 > 3, the fixed handle is 4 and
        // index 2 is rewritten; for index 2 it is the other way round. The handle that was just
        // edited therefore always stays put.
        int l_MiddleIndex = l_ModeIndex * 3;
        int l_FixedIndex;
        int l_EnforcedIndex;
        if (p_Index <= l_MiddleIndex) {
            l_FixedIndex = l_MiddleIndex - 1;
            // Wraps around for a looping spline: the handle before anchor 0 is taken as Length-2,
            // and the one after the last anchor as index 1.
            if (l_FixedIndex < 0) {
                l_FixedIndex = m_Points.Length - 2;					
            }
            l_EnforcedIndex = l_MiddleIndex + 1;
            if (l_EnforcedIndex >= m_Points.Length) {
                l_EnforcedIndex = 1;					
            }
        }
        else {
            l_FixedIndex = l_MiddleIndex + 1;
            if (l_FixedIndex >= m_Points.Length) {
                l_FixedIndex = 1;					
            }
            l_EnforcedIndex = l_MiddleIndex - 1;
            if (l_EnforcedIndex < 0) {
                l_EnforcedIndex = m_Points.Length - 2;					
            }
        }
            
        Vector3 l_Middle = m_Points[l_MiddleIndex];
        // By default the rewritten handle is the exact reflection of the fixed one. Aligned keeps
        // its old distance instead: with the middle at the origin, the fixed handle at (-1,0,0)
        // and the other handle at (0,2,0), it becomes (2,0,0).
        Vector3 l_Enforced = l_Middle - m_Points[l_FixedIndex];
            
        if (l_Mode == BezierControlPointMode.Aligned) {
            l_Enforced = l_Enforced.normalized * Vector3.Distance(l_Middle, m_Points[l_EnforcedIndex]);
        }
        m_Points[l_EnforcedIndex] = l_Middle + l_Enforced;
    }		

    public Vector3 GetPoint (float p_T) {
        int l_Index = 0;
        // For 7 points, CurveCount is 2, so t = 0.75 scales to 1.5, selecting curve 1 starting at
        // point 3 with a local t of 0.5. A t of 1 or more takes the last curve at its end, because
        // scaling would pick a start index with no three points after it.
        if (p_T >= 1f) {
            p_T = 1f;
            l_Index = m_Points.Length - 4;
        }
        else {
            p_T = Mathf.Clamp01(p_T) * CurveCount;
            l_Index = (int) p_T;
            p_T -= l_Index;
            l_Index *= 3;
        }
        return PlanarTransformPoint(Bezier.GetPoint(
            m_Points[l_Index], m_Points[l_Index + 1], m_Points[l_Index + 2], m_Points[l_Index + 3], p_T)
        );
    }

    /// <summary>
    /// The curve is picked exactly as in GetPoint.
    /// </summary>
    public Vector3 GetVelocity (float p_T) {
        int l_Index = 0;
        if (p_T >= 1f) {
            p_T = 1f;
            l_Index = m_Points.Length - 4;
        }
        else {
            p_T = Mathf.Clamp01(p_T) * CurveCount;
            l_Index = (int) p_T;
            p_T -= l_Index;
            l_Index *= 3;
        }

        return PlanarTransformVector(Bezier.GetFirstDerivative(
            m_Points[l_Index], m_Points[l_Index + 1], m_Points[l_Index + 2], m_Points[l_Index + 3], p_T)
        );
    }

    public Vector3 GetDirection (float p_T) {
        return (GetVelocity(p_T)).normalized;
    }

    /// <summary>
    /// Appends three points spaced one unit along x past the current end. The new joint's mode is
    /// copied from the previous last joint.
    /// </summary>
    public void AddCurve () {
        Vector3 l_Point = m_Points[m_Points.Length - 1];
        System.Array.Resize(ref m_Points, m_Points.Length + 3);
        l_Point.x += 1f;
        m_Points[m_Points.Length - 3] = l_Point;
        l_Point.x += 1f;
        m_Points[m_Points.Length - 2] = l_Point;
        l_Point.x += 1f;
        m_Points[m_Points.Length - 1] = l_Point;

        System.Array.Resize(ref m_Modes, m_Modes.Length + 1);
        m_Modes[m_Modes.Length - 1] = m_Modes[m_Modes.Length - 2];
        // Enforcing at the old end joint keeps the old curve's last handle fixed and rewrites the
        // new first handle.
        EnforceMode(m_Points.Length - 4);

        if (m_Loop) {
            // In a loop the new end is snapped back onto point 0 with point 0's mode, and joint 0
            // is re-enforced.
            m_Points[m_Points.Length - 1] = m_Points[0];
            m_Modes[m_Modes.Length - 1] = m_Modes[0];
            EnforceMode(0);
        }
    }

    public int CurveCount {
        get {
            // Four points give one curve and seven give two; any extra points beyond a multiple of
            // three are not counted.
            return (m_Points.Length - 1) / 3;
        }
    }
}
