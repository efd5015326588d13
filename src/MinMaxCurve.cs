using UnityEngine;

/// <summary>
/// A settings value given as a constant, a random value between two constants, a curve, or a random value
/// between two curves; value samples it (the curve modes at a random point of the curve).
/// </summary>
[System.Serializable]
public struct MinMaxCurve
{
	public enum EMode
	{
		Constant,
		RandomBetweenTwoConstants,
		Curve,
		RandomBetweenTwoCurves,
	}

	public EMode m_Mode;

	/// <summary>
	/// The lower constant (RandomBetweenTwoConstants).
	/// </summary>
	public float m_ConstantMin;

	/// <summary>
	/// The constant (Constant) and the upper constant (RandomBetweenTwoConstants).
	/// </summary>
	public float m_ConstantMax;

	/// <summary>
	/// The lower curve (RandomBetweenTwoCurves).
	/// </summary>
	public AnimationCurve m_CurveMin;

	/// <summary>
	/// The curve (Curve) and the upper curve (RandomBetweenTwoCurves).
	/// </summary>
	public AnimationCurve m_CurveMax;

	/// <summary>
	/// What the curves' values are scaled by.
	/// </summary>
	public float m_CurveMultiplier;

	/// <summary>
	/// A sample of the value.
	/// </summary>
	public float value
	{
		get
		{
			switch (m_Mode)
			{
			case EMode.RandomBetweenTwoConstants:
				return Random.Range(m_ConstantMin, m_ConstantMax);
			case EMode.Curve:
				return Evaluate(m_CurveMax, Random.value) * m_CurveMultiplier;
			case EMode.RandomBetweenTwoCurves:
				float time = Random.value;
				return Mathf.Lerp(Evaluate(m_CurveMin, time), Evaluate(m_CurveMax, time), Random.value) * m_CurveMultiplier;
			default:
				return m_ConstantMax;
			}
		}
	}

	/// <summary>
	/// The curve at a point between its first and last keys (0 to 1).
	/// </summary>
	private static float Evaluate(AnimationCurve p_Curve, float p_Time)
	{
		if (p_Curve == null || p_Curve.length == 0)
		{
			return 0.0f;
		}

		return p_Curve.Evaluate(Mathf.Lerp(p_Curve[0].time, p_Curve[p_Curve.length - 1].time, p_Time));
	}

	public static implicit operator MinMaxCurve(float p_Constant)
	{
		return new MinMaxCurve { m_Mode = EMode.Constant, m_ConstantMin = p_Constant, m_ConstantMax = p_Constant, m_CurveMultiplier = 1.0f };
	}
}
