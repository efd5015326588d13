using UnityEngine;

/// <summary>
/// An interface item that the player drags onto something; s_ActiveItem is the one held.
/// </summary>
public class DragDropItem : MonoBehaviour
{
    public static DragDropItem s_ActiveItem = null;

    void OnPress(bool p_Pressed)
    {
        if (p_Pressed)
        {
            s_ActiveItem = this;
        }
        else if (s_ActiveItem == this)
        {
            s_ActiveItem = null;
        }
    }
}
