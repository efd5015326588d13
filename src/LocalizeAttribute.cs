using System;
using UnityEngine;

/// <summary>
/// Marks a field that holds a localisation key, or a method that returns localised text, with the
/// group its keys belong to, for the key listing tools.
/// </summary>
[AttributeUsage(AttributeTargets.Field | AttributeTargets.Method, AllowMultiple = false)]
public class LocalizeAttribute : PropertyAttribute
{
    public readonly string m_Group;

    public LocalizeAttribute() : this(null)
    {
    }

    public LocalizeAttribute(string p_Group)
    {
        m_Group = p_Group;
    }
}
