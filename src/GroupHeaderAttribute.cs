using System;
using UnityEngine;

/// <summary>
/// Draws the fields that share a header under one heading in the inspector.
/// </summary>
[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
public class GroupHeaderAttribute : PropertyAttribute
{
    public readonly string m_Header;

    public GroupHeaderAttribute(string p_Header)
    {
        m_Header = p_Header;
    }
}
