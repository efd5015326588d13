// Replacement for NGUI's UITable: lays its active children out in rows of columns, each cell as large as the bounds of the widgets in it.
using System.Collections.Generic;
using UnityEngine;

public class UITable : MonoBehaviour
{
    /// <summary>Children a row; 0 keeps them all on one row.</summary>
    public int columns;
    public Vector2 padding = Vector2.zero;
    public bool sorted;
    public bool hideInactive = true;
    public bool repositionNow;

    readonly List<Transform> mChildren = new List<Transform>();

    /// <summary>The children laid out, as of the last Reposition.</summary>
    public List<Transform> children { get { return mChildren; } }

    void Start() { Reposition(); }

    void Update()
    {
        if (repositionNow)
        {
            repositionNow = false;
            Reposition();
        }
    }

    /// <summary>Places the children left to right and downwards, a padding round each, rows and columns as wide as their largest.</summary>
    public void Reposition()
    {
        mChildren.Clear();
        foreach (Transform child in transform)
        {
            if (child.gameObject.activeSelf || !hideInactive)
            {
                mChildren.Add(child);
            }
        }
        if (sorted)
        {
            mChildren.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
        }
        int cols = columns > 0 ? columns : Mathf.Max(1, mChildren.Count);
        var mins = new Vector2[mChildren.Count];
        var maxs = new Vector2[mChildren.Count];
        var widths = new float[cols];
        var heights = new float[(mChildren.Count + cols - 1) / cols];
        for (int i = 0; i < mChildren.Count; ++i)
        {
            Bounds(mChildren[i], out mins[i], out maxs[i]);
            widths[i % cols] = Mathf.Max(widths[i % cols], maxs[i].x - mins[i].x);
            heights[i / cols] = Mathf.Max(heights[i / cols], maxs[i].y - mins[i].y);
        }
        float y = 0f;
        for (int row = 0, i = 0; row < heights.Length; ++row)
        {
            float x = 0f;
            for (int col = 0; col < cols && i < mChildren.Count; ++col, ++i)
            {
                Transform child = mChildren[i];
                Vector3 pos = child.localPosition;
                pos.x += x + padding.x - mins[i].x;
                pos.y += -(y + padding.y) - maxs[i].y;
                child.localPosition = pos;
                x += widths[col] + padding.x * 2f;
            }
            y += heights[row] + padding.y * 2f;
        }
    }

    /// <summary>The rectangle of the widgets under a child, in this table's units.</summary>
    void Bounds(Transform child, out Vector2 min, out Vector2 max)
    {
        Vector3 at = transform.InverseTransformPoint(child.position);
        min = max = new Vector2(at.x, at.y);
        bool first = true;
        foreach (UIWidget w in child.GetComponentsInChildren<UIWidget>())
        {
            Vector3 p = transform.InverseTransformPoint(w.transform.position);
            Vector3 scale = w.transform.lossyScale;
            Vector3 own = transform.lossyScale;
            float width = w.relativeSize.x * scale.x / own.x, height = w.relativeSize.y * scale.y / own.y;
            float left = p.x - w.pivotFraction.x * width, bottom = p.y - w.pivotFraction.y * height;
            min = first ? new Vector2(left, bottom) : new Vector2(Mathf.Min(min.x, left), Mathf.Min(min.y, bottom));
            max = first ? new Vector2(left + width, bottom + height) : new Vector2(Mathf.Max(max.x, left + width), Mathf.Max(max.y, bottom + height));
            first = false;
        }
    }
}
