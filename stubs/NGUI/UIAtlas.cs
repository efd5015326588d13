// Replacement for NGUI's UIAtlas (2.x): the material of one texture and its named sprites, with their rectangles in pixels.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
    [Serializable]
    public class Sprite
    {
        public string name;
        /// <summary>The whole sprite in the texture.</summary>
        public Rect outer = new Rect(0f, 0f, 1f, 1f);
        /// <summary>Its middle, inside the borders that a sliced sprite keeps unscaled.</summary>
        public Rect inner = new Rect(0f, 0f, 1f, 1f);
    }

    [SerializeField] Material material;

    public List<Sprite> spriteList = new List<Sprite>();

    /// <summary>The material that draws the atlas texture.</summary>
    public Material spriteMaterial { get { return material; } set { material = value; } }

    /// <summary>The sprite of that name, or null.</summary>
    public Sprite GetSprite(string name)
    {
        return string.IsNullOrEmpty(name) ? null : spriteList.Find(s => s.name == name);
    }
}
