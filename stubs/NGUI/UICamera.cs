// Replacement for NGUI's UICamera: turns the host's touches on interface objects into NGUI's OnPress/OnClick/OnDrag/OnDrop messages.
using UnityEngine;

/// <summary>
/// Host-facing: Click(go) is a touch down and up on one object; Drag(from, onto) a touch down on
/// one object, moved onto another and lifted there; Press(go) and Release(over) are the two ends
/// of a touch, for a host that steps frames while the touch is held (a slider being dragged).
/// As NGUI, OnPress(true/false) and OnDrag(delta) go to the pressed object, OnClick to it when the
/// touch is lifted over it, and OnDrop(pressed object) to the object it is lifted over; lastHit and
/// lastHitGameObject name the object under the touch. An object whose collider is disabled is not
/// hit (as a ray misses it).
/// </summary>
public class UICamera : MonoBehaviour
{
    public static RaycastHit lastHit;
    public static GameObject lastHitGameObject;

    static GameObject mPressed;

    public static void Click(GameObject go)
    {
        Press(go);
        Release(go);
    }

    public static void Drag(GameObject from, GameObject onto)
    {
        Press(from);
        SetHit(onto);
        if (from != null)
        {
            Vector3 delta = ScreenPoint(onto) - ScreenPoint(from);
            from.SendMessage("OnDrag", new Vector2(delta.x, delta.y), SendMessageOptions.DontRequireReceiver);
        }
        Release(onto);
    }

    public static void Press(GameObject go)
    {
        mPressed = SetHit(go);
        if (mPressed != null)
        {
            mPressed.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
        }
    }

    public static void Release(GameObject over)
    {
        GameObject pressed = mPressed;
        mPressed = null;
        over = SetHit(over);
        if (pressed != null)
        {
            pressed.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
            if (over == pressed)
            {
                pressed.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
            }
            else if (over != null)
            {
                over.SendMessage("OnDrop", pressed, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    /// <summary>Makes the object the last hit, or clears the hit when nothing can be hit there.</summary>
    static GameObject SetHit(GameObject go)
    {
        Collider col = go != null ? go.GetComponent<Collider>() : null;
        if (go == null || !go.activeInHierarchy || (col != null && !col.enabled))
        {
            lastHit = new RaycastHit();
            lastHitGameObject = null;
            return null;
        }
        lastHit = new RaycastHit { transform = go.transform, point = go.transform.position, collider = col };
        lastHitGameObject = go;
        return go;
    }

    /// <summary>Where the object is on the screen: under a UIRoot, its place in the root's units turned to pixels from the screen's centre;
    /// elsewhere, through the main camera.</summary>
    static Vector3 ScreenPoint(GameObject go)
    {
        if (go == null)
        {
            return Vector3.zero;
        }
        UIRoot root = NGUITools.FindInParents<UIRoot>(go);
        if (root != null)
        {
            Vector3 local = root.transform.InverseTransformPoint(go.transform.position) / root.pixelSizeAdjustment;
            return new Vector3(local.x + Screen.width * 0.5f, local.y + Screen.height * 0.5f, 0f);
        }
        Camera cam = Camera.main;
        return cam != null ? cam.WorldToScreenPoint(go.transform.position) : go.transform.position;
    }
}
