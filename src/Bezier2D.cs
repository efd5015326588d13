using System;
using UnityEngine;

/// <summary>
/// Cubic Bezier confined to one axis plane. Evaluate always returns zero on the axis outside
/// BezierPlane, whatever the control points hold there.
/// </summary>
[Serializable]
public class Bezier2D : ICurve                                                                       // new 2D class combining coll cAp and my old gizmo class.
{
    public enum eBezierPlane                                                    // what is the plane of bezier 0=x/z, 1=x/y, 2=z/y
    {
        xz,                                                                    // x/z horizontal plane - good for ground surfaces with Z vector along the surface normal
        xy,                                                                    // x/y vertical plane - good for walls or cliffs with Z to reprsent distance into wall
        zy                                                                     // z/y vertical plane - good for walls or cliffs with X to represent distance into the wall
    };

    public eBezierPlane BezierPlane;

    public Vector3 p0 = Vector3.zero;
    public Vector3 p1 = Vector3.zero;
    public Vector3 p2 = Vector3.zero;
    public Vector3 p3 = Vector3.zero;

    public Color m_CurveColor = Color.yellow;                                // color of the bezier curve
    public Color m_StartToEndColor = Color.blue;                            // color of the strait line between start and end
    public Color m_SplitColor = Color.white;                                // color of the bezier splits
    public Color m_PointsColor = Color.red;                                    // color of the start and end points
    public Color m_CageColor = new Color(0, 0.6f, 0);                        // color of the cage
    /// <summary>
    /// Gizmo segments per unit of the straight p0 to p3 distance. With a distance of 10, 1.0 gives
    /// 10 segments and 0.5 gives 5.
    /// </summary>
    public float m_DrawLineFrequency = 1.0f;                                // gizmo draw frequency - 1 draw every unit, 0.5f draw every half a unit etc..


    /// <summary>
    /// Needs at least four entries; only the first four are used.
    /// </summary>
    public void SetPoints(Vector3[] points)
    {
        SetPoints(points[0], points[1], points[2], points[3]);
    }

    public void SetPoints(Vector3 inP0, Vector3 inP1, Vector3 inP2, Vector3 inP3)
    {
        p0 = inP0;
        p1 = inP1;
        p2 = inP2;
        p3 = inP3;
    }

    /// <summary>
    /// Set the gizmo draw colours manually.
    /// </summary>
    /// <param name="inCurve">color of the bezier curve</param>
    /// <param name="inStartToEnd">color of the strait line between start and end</param>
    /// <param name="inSplit">color of the bezier splits</param>
    /// <param name="inPoints">color of the start and end points</param>
    /// <param name="inCage">color of the cage</param>
    public void SetDrawColors(Color inCurve, Color inStartToEnd, Color inSplit, Color inPoints, Color inCage)
    {
        m_CurveColor = inCurve;
        m_StartToEndColor = inStartToEnd;
        m_SplitColor = inSplit;
        m_PointsColor = inPoints;
        m_CageColor = inCage;
    }

    public Vector3 Evaluate(float t)
    {
        // Out-of-range t snaps to the end points instead of extending the curve past them.
        t = Mathf.Clamp(t, 0, 1);

        // The four weights always sum to 1. At t = 0.5 they are 0.125, 0.375, 0.375 and 0.125 for
        // p0 to p3.
        float tSq = t*t;
        float tCu = tSq*t;
        float iT = 1 - t;
        float iTSq = iT*iT;
        float iTCy = iTSq*iT;

        switch (BezierPlane)
        {
        case eBezierPlane.xy:                                                    // x and y are used in this bezier class
        {
            // b(t) = (1-t)^3 P0 + 3(1-t)^2 t P1 + 3(1-t)t^2 P2 + t^3 P3
            return new Vector3(    iTCy * p0.x + 3 * iTSq * t * p1.x + 3 * iT * tSq * p2.x + tCu * p3.x,
                                iTCy * p0.y + 3 * iTSq * t * p1.y + 3 * iT * tSq * p2.y + tCu * p3.y,
                                0);
        }
        case eBezierPlane.xz:                                                    // x and z are used in this bezier class
        {
            // b(t) = (1-t)^3 P0 + 3(1-t)^2 t P1 + 3(1-t)t^2 P2 + t^3 P3
            return new Vector3(    iTCy * p0.x + 3*iTSq*t * p1.x + 3*iT*tSq * p2.x + tCu * p3.x,
                                0,
                                iTCy * p0.z + 3*iTSq*t * p1.z + 3*iT*tSq * p2.z + tCu * p3.z);
        }
        case eBezierPlane.zy:                                                    // z and y are used in this bezier class
        {
            // b(t) = (1-t)^3 P0 + 3(1-t)^2 t P1 + 3(1-t)t^2 P2 + t^3 P3
            return new Vector3(0,
                                iTCy * p0.y + 3*iTSq*t * p1.y + 3*iT*tSq * p2.y + tCu * p3.y,
                                iTCy * p0.z + 3*iTSq*t * p1.z + 3*iT*tSq * p2.z + tCu * p3.z);
        }
        default:
        {
            Debug.LogWarning("Something went wrong evaluating a bezier curve!");
            return Vector3.zero;
        }
        }
    }

        
    public Vector3 EvaluateByDistance(float inDistance)
    {
        // we evaluate the curve by its hypotenuse length (p0 to p3) to give a t value for evaluate()
        float hyp = (p3-p0).magnitude;
        // t comes from the straight p0 to p3 length, not the arc length, so on a bowed curve the
        // point is not inDistance along it. With p0 and p3 10 apart, a distance of 5 gives t =
        // 0.5. Coincident ends give t = 0.
        float t = (hyp > 0.0f) ? Mathf.Clamp(inDistance / hyp, 0, 1) : 0.0f;
        return Evaluate(t);
    }


    /// <summary>
    /// Gives the curve a mock length calculation, more of an estimation.
    /// </summary>
    /// <returns></returns>
    public float CurveLength()
    {
        float curveLength = 0.0f;
        // Five chords from the end points and interior samples at t = 0.2, 0.4, 0.6 and 0.8. A sum
        // of chords is never longer than the arc it follows, so tightly bent curves read short.
        int testSamples = 5;    // how many test samples to generate
            
        float timeInc = 1.0f / testSamples;
        Vector3 p0t = p0;

        Vector3 p3t = p3;

        // End points are flattened to match Evaluate, which already zeroes the off-plane axis.
        // Otherwise the first and last chords would include that offset.
        switch (BezierPlane)            // modify the p0 and p3 y or z to give a fixed plane to get length from
        {
        case eBezierPlane.xy:
            p0t.z = p3t.z = 0.0f;
            break;
        case eBezierPlane.xz:
            p0t.y = p3t.y = 0.0f;
            break;
        case eBezierPlane.zy:
            p0t.x = p3t.x = 0.0f;
            break;
        }

        for(int i = 1; i < testSamples; i++)
        {
            Vector3 pt = this.Evaluate(i * timeInc);             // point t = current time * timeinc

            curveLength += (pt - p0t).magnitude;                // neighbour pt distance
            p0t = pt;
        }

        // final p3t difference
        curveLength += (p3t - p0t).magnitude;

        // results in the length + some error
        return curveLength;
    }


    public void DrawCurve()
    {
        Vector3     p0l, pt, ps;
        Vector3     nEnd = p3 - p0;
            
        Debug.DrawLine(p0, p3, m_StartToEndColor);                                // draw the connecting line between the start and end

        // use DrawLineFrequency to determine how many debug lines we draw.
        float dist = Vector3.Distance(p0, p3);
        // Truncated toward zero, so a distance of 7.9 at frequency 1 gives 7 divisions, but never
        // fewer than one.
        int divisions = Mathf.Max(1, (int)(dist * m_DrawLineFrequency));
        float time = 1.0f / divisions;

        p0l = p0;        
        // Runs divisions + 1 times so the last sample lands on t = 1. With 5 divisions, samples
        // are at t = 0, 0.2 ... 1.
        for(int i = 0; i < divisions + 1; i ++)
        {
            // Split lines join each point on the straight chord to the curve point with the same
            // t, showing how far the curve bows away.
            ps = p0 + (nEnd * (i*time));            // draw the split between p0 and p3
            pt = this.Evaluate(i*time);             // point t = current time * timeinc
                
            Debug.DrawLine(ps, pt, m_SplitColor);

            // A curve segment needs a previous sample, so the first pass draws only the split.
            if (i > 0)
            {
                ps = p0l;                           // start from the last evaluated point
                Debug.DrawLine(ps, pt, m_CurveColor);
            }
                
            p0l = pt;            
        }

        // draw the control points
        Debug.DrawLine(p0, p0 + new Vector3(0, 10, 0), m_PointsColor);
        // Each control point is marked by a 10-unit vertical tick.
        Debug.DrawLine(p1, p1 + new Vector3(0, 10, 0), m_PointsColor);
        Debug.DrawLine(p2, p2 + new Vector3(0, 10, 0), m_PointsColor);
        Debug.DrawLine(p3, p3 + new Vector3(0, 10, 0), m_PointsColor);

        // draw cage
        Debug.DrawLine(p0, p1, m_CageColor);
        // The cage runs p0, p1, p2, p3 in order, showing the control polygon.
        Debug.DrawLine(p1, p2, m_CageColor);
        Debug.DrawLine(p2, p3, m_CageColor);
    }
}
