// Replacement for NGUI's UIDraggablePanel (2.x): a panel whose contents are scrolled by dragging them.
using UnityEngine;

public class UIDraggablePanel : MonoBehaviour
{
    /// <summary>How a drag's pixels move the panel on each axis (0 locks an axis).</summary>
    public Vector3 scale = new Vector3(1f, 0f, 0f);

    Vector3 mStart;

    /// <summary>The panel it moves: the one on its object.</summary>
    public UIPanel panel { get { return GetComponent<UIPanel>(); } }

    void Awake() { mStart = transform.localPosition; }

    /// <summary>Moves the panel with a drag of delta screen pixels.</summary>
    public void Drag(Vector2 delta)
    {
        float adjust = UIRoot.GetPixelSizeAdjustment(gameObject);
        transform.localPosition += new Vector3(delta.x * scale.x, delta.y * scale.y, 0f) * adjust;
    }

    /// <summary>Scrolls back to where the panel started.</summary>
    public void ResetPosition() { transform.localPosition = mStart; }
}
