using UnityEngine;

/// <summary>
/// An interface item that the player drags onto something (the closet's items onto the pet);
/// s_ActiveItem is the one held. While held it follows the touch and is told OnDragDropStart; let
/// go, it goes back to its place and is told OnDragDropStop, and what it was dropped on gets NGUI's
/// OnDrop.
/// </summary>
public class DragDropItem : MonoBehaviour
{
    public static DragDropItem s_ActiveItem = null;

    private Vector3 m_Origin;
    private bool m_bDragging = false;

    void OnPress(bool p_Pressed)
    {
        if (p_Pressed)
        {
            if (s_ActiveItem == null)
            {
                s_ActiveItem = this;
                m_Origin = transform.localPosition;
            }
        }
        else if (s_ActiveItem == this)
        {
            if (m_bDragging)
            {
                m_bDragging = false;
                transform.localPosition = m_Origin;
                SendMessage("OnDragDropStop", SendMessageOptions.DontRequireReceiver);
            }
            s_ActiveItem = null;
        }
    }

    void OnDrag(Vector2 p_Delta)
    {
        if (s_ActiveItem != this)
        {
            return;
        }
        if (!m_bDragging)
        {
            m_bDragging = true;
            SendMessage("OnDragDropStart", SendMessageOptions.DontRequireReceiver);
        }
        transform.localPosition += new Vector3(p_Delta.x, p_Delta.y, 0f) * UIRoot.GetPixelSizeAdjustment(gameObject);
    }
}
