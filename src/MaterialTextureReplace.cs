using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Dresses a character by texture: the materials of an outfit slot (materials named after the
/// category, e.g. "UpperClothes") under the character get the named texture from Resources, and a
/// null texture gives them back their own.
/// </summary>
public static class MaterialTextureReplace
{
    private static Dictionary<Material, Texture> s_Originals = new Dictionary<Material, Texture>();

    /// <summary>
    /// Returns whether the character has a material for the slot.
    /// </summary>
    public static bool SetTexture(GameObject p_Character, ShopMain.ECategories p_Type, string p_Texture)
    {
        Texture texture = string.IsNullOrEmpty(p_Texture) ? null : Resources.Load(p_Texture, typeof(Texture2D)) as Texture;
        bool found = false;
        foreach (Renderer renderer in p_Character.GetComponentsInChildren<Renderer>(true))
        {
            foreach (Material material in renderer.materials)
            {
                if (material == null || !material.name.Contains(p_Type.ToString()))
                {
                    continue;
                }
                if (!s_Originals.ContainsKey(material))
                {
                    s_Originals[material] = material.mainTexture;
                }
                material.mainTexture = texture != null ? texture : s_Originals[material];
                found = true;
            }
        }
        return found;
    }
}
