using UnityEngine;

[DisallowMultipleComponent]
public class BillboardComponent : MonoBehaviour
{
    public enum BillboardSetting
    {
        None,            // no effect and prevents work being done by setting enabled = false
        LockY,        // rotation applied excludes Y
        FaceCamera    // rotation applied face towards camera
    }

    [SerializeField]         private            BillboardSetting        m_Type;
    [SerializeField]         private            bool                    m_ReverseDirection;

    protected                Transform          m_Transform;
    private static           Transform          m_CamTransform;

    public BillboardSetting type
    {
        get { return m_Type; }
        // Only this setter changes enabled; None switches the component off so Update stops
        // running.
        set { m_Type = value; enabled = m_Type != BillboardSetting.None; }

    }

    protected virtual void Awake ()
    {
        m_Transform = transform;                                                                                    // cache this object transform for speed

        // One camera transform is shared by every instance, and Camera.main must exist at the
        // first Awake. A destroyed camera compares equal to null, so the next Awake fetches the
        // current main camera. A camera that merely stops being main is kept.
        if (m_CamTransform == null)             // only need to do this once for each derived class of billboard including this one
        {
            m_CamTransform = Camera.main.transform;                                                                    // cache the main camera transform for speed
        }
    }

    protected virtual void Update ()
    {
        // Still needed because m_Type set from the inspector bypasses the property and leaves the
        // component enabled.
        if (type == BillboardSetting.None) return;

        Vector3 lookVec = Vector3.zero;
        lookVec = (m_CamTransform.position - m_Transform.position);                        // base lookat for y lock and face camera , face camera overrides after this

        switch (m_Type)
        {
            case BillboardSetting.LockY:                 // special function to lock rot on y axis to rotation on y axis towards camera
            {
                // Zeroing y keeps the object upright, turning only around its Y axis.
                lookVec.y = 0;
                break;
            }
        }

        if (m_ReverseDirection)
        {
            // Points the forward axis away from the camera instead of toward it.
            lookVec = -lookVec;
        }

        m_Transform.rotation = Quaternion.LookRotation(lookVec);
    }

}
