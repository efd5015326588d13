// Replacement for NGUI's UIWidget (2.x): a drawable interface element that keeps its colour, alpha, depth and pivot; its size is its scale.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public enum Pivot
    {
        TopLeft,
        Top,
        TopRight,
        Left,
        Center,
        Right,
        BottomLeft,
        Bottom,
        BottomRight,
    }

    [SerializeField] Color mColor = Color.white;
    [SerializeField] int mDepth;
    [SerializeField] Pivot mPivot = Pivot.Center;

    public Color color { get { return mColor; } set { mColor = value; } }
    public float alpha { get { return mColor.a; } set { mColor.a = value; } }
    public int depth { get { return mDepth; } set { mDepth = value; } }
    public Pivot pivot { get { return mPivot; } set { mPivot = value; } }

    /// <summary>The size in units of the transform's scale (so a widget scaled 200 x 40 with size 1 x 1 is 200 x 40 pixels).</summary>
    public virtual Vector2 relativeSize { get { return Vector2.one; } }

    /// <summary>Puts the widget on whole pixels.</summary>
    public virtual void MakePixelPerfect()
    {
        Vector3 pos = transform.localPosition;
        transform.localPosition = new Vector3(Mathf.RoundToInt(pos.x), Mathf.RoundToInt(pos.y), pos.z);
    }

    /// <summary>The rectangle's lower left corner from its pivot, as a fraction of the size (0 to 1 on each axis).</summary>
    internal Vector2 pivotFraction
    {
        get
        {
            int i = (int)mPivot;
            return new Vector2((i % 3) * 0.5f, 1f - (i / 3) * 0.5f);
        }
    }
}
