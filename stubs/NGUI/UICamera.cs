// Replacement for NGUI's UICamera: turns the host's clicks into NGUI's OnPress/OnClick messages to the object hit.
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public static RaycastHit lastHit;
    public static GameObject lastHitGameObject;

    /// <summary>Host-facing: a click on an interface object, as NGUI notifies the object under the touch.</summary>
    public static void Click(GameObject go)
    {
        lastHit = new RaycastHit { transform = go.transform, point = go.transform.position, collider = go.GetComponent<Collider>() };
        lastHitGameObject = go;
        go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
        go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
        go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
    }
}
