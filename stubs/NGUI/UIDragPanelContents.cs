// Replacement for NGUI's UIDragPanelContents (2.x): drags its draggable panel when the object it is on is dragged.
using UnityEngine;

public class UIDragPanelContents : MonoBehaviour
{
    public UIDraggablePanel draggablePanel;

    void Start()
    {
        if (draggablePanel == null)
        {
            draggablePanel = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
        }
    }

    void OnDrag(Vector2 delta)
    {
        if (enabled && draggablePanel != null)
        {
            draggablePanel.Drag(delta);
        }
    }
}
