// Replacement for NGUI's UISprite (2.x): shows a named sprite of an atlas; keeps the name and how much of it is filled.
using UnityEngine;

public class UISprite : UIWidget
{
    [SerializeField] UIAtlas mAtlas;
    [SerializeField] string mSpriteName;
    [SerializeField] float mFillAmount = 1f;

    public UIAtlas atlas { get { return mAtlas; } set { mAtlas = value; } }
    public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }

    /// <summary>How much of the sprite shows, from 0 to 1.</summary>
    public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }

    /// <summary>The atlas entry of the sprite, or null.</summary>
    public UIAtlas.Sprite GetAtlasSprite() { return mAtlas != null ? mAtlas.GetSprite(mSpriteName) : null; }

    /// <summary>The widths of the borders round the inner rectangle: left, bottom, right, top (pixel rows run downwards).</summary>
    public Vector4 border
    {
        get
        {
            UIAtlas.Sprite sp = GetAtlasSprite();
            if (sp == null)
            {
                return Vector4.zero;
            }
            return new Vector4(sp.inner.xMin - sp.outer.xMin, sp.outer.yMax - sp.inner.yMax, sp.outer.xMax - sp.inner.xMax, sp.inner.yMin - sp.outer.yMin);
        }
    }

    /// <summary>Scales the sprite to its size in the atlas, one unit a pixel, and puts it on whole pixels.</summary>
    public override void MakePixelPerfect()
    {
        UIAtlas.Sprite sp = GetAtlasSprite();
        if (sp != null)
        {
            transform.localScale = new Vector3(sp.outer.width, sp.outer.height, transform.localScale.z);
        }
        base.MakePixelPerfect();
    }
}
