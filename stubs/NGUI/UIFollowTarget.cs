// Replacement for NGUI's UIFollowTarget: keeps an interface object over a 3D object's place on the screen.
using UnityEngine;

public class UIFollowTarget : MonoBehaviour
{
    public Transform target;
    /// <summary>The camera that sees the target (the main camera when unset).</summary>
    public Camera gameCamera;
    /// <summary>The camera that draws the interface; when unset the object is placed in its UIRoot's units, pixels from the screen's centre.</summary>
    public Camera uiCamera;

    void LateUpdate()
    {
        Camera cam = gameCamera != null ? gameCamera : Camera.main;
        if (target == null || cam == null)
        {
            return;
        }
        Vector3 vp = cam.WorldToViewportPoint(target.position);
        if (uiCamera != null)
        {
            Vector3 world = uiCamera.ViewportToWorldPoint(vp);
            transform.position = new Vector3(world.x, world.y, transform.position.z);
            return;
        }
        UIRoot root = NGUITools.FindInParents<UIRoot>(gameObject);
        float adjust = root != null ? root.pixelSizeAdjustment : 1f;
        var local = new Vector3((vp.x - 0.5f) * Screen.width * adjust, (vp.y - 0.5f) * Screen.height * adjust, 0f);
        Vector3 pos = root != null ? root.transform.TransformPoint(local) : local;
        transform.position = new Vector3(pos.x, pos.y, transform.position.z);
    }
}
