using System;
using UnityEngine;

/// <summary>
/// Per-object values of the stylised (outline and scribble) shader: ForceUpdate pushes each value
/// that is overridden to the materials of the object's renderers.
/// </summary>
public class StylisedShaderOverrides : MonoBehaviour
{
	private const string kOutlineWidth = "_OutlineWidth";
	private const string kScribbliness = "_Scribbliness";

	[Serializable]
	public class FloatOverride
	{
		public bool m_Override;
		public float m_Value;
	}

	public FloatOverride m_OutlineWidth = new FloatOverride();
	public FloatOverride m_Scribbliness = new FloatOverride();

	public void ForceUpdate()
	{
		foreach (Renderer renderer in GetComponentsInChildren<Renderer>(true))
		{
			foreach (Material material in renderer.materials)
			{
				Apply(material, kOutlineWidth, m_OutlineWidth);
				Apply(material, kScribbliness, m_Scribbliness);
			}
		}
	}

	private static void Apply(Material p_Material, string p_Property, FloatOverride p_Override)
	{
		if (p_Material != null && p_Override.m_Override)
		{
			p_Material.SetFloat(p_Property, p_Override.m_Value);
		}
	}
}
