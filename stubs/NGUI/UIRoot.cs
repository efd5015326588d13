// Replacement for NGUI's UIRoot (2.x): the top of an interface, whose units are pixels times pixelSizeAdjustment.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
    /// <summary>When set, one unit is one pixel; otherwise the interface is manualHeight units tall whatever the screen.</summary>
    public bool automatic = true;
    public int manualHeight = 720;

    /// <summary>Interface units a screen pixel.</summary>
    public float pixelSizeAdjustment
    {
        get { return automatic ? 1f : (float)manualHeight / Mathf.Max(2, Screen.height); }
    }

    /// <summary>The pixelSizeAdjustment of the root above the object, or 1 when it has none.</summary>
    public static float GetPixelSizeAdjustment(GameObject go)
    {
        UIRoot root = NGUITools.FindInParents<UIRoot>(go);
        return root != null ? root.pixelSizeAdjustment : 1f;
    }
}
