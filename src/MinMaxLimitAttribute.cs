using System;
using UnityEngine;

/// <summary>
/// Limits the modes that the inspector offers for a MinMaxCurve field.
/// </summary>
[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
public class MinMaxLimitAttribute : PropertyAttribute
{
	public enum ELimitBy
	{
		/// <summary>
		/// Only Constant and RandomBetweenTwoConstants.
		/// </summary>
		OnlyConstants,
	}

	public readonly ELimitBy m_LimitBy;

	public MinMaxLimitAttribute(ELimitBy p_LimitBy)
	{
		m_LimitBy = p_LimitBy;
	}
}
