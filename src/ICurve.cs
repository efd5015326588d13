/*
 * Curve contract: evaluate a point at t, get the length, draw the curve and set control points.
 */
using UnityEngine;

public interface ICurve
{
	Vector3 Evaluate (float t);
	float CurveLength();
	void DrawCurve();
	void SetPoints(Vector3[] points);
}
