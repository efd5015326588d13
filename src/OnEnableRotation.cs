/*
 * Each time the object is enabled, overwrites the chosen local Euler axes with values from the
 * matching curve fields and keeps the other axes as they were.
 */
using UnityEngine;

public sealed class OnEnableRotation : MonoBehaviour
{
    [SerializeField]
    private bool m_EnableXRotation;

    [SerializeField]
    private bool m_EnableYRotation;

    [SerializeField]
    private bool m_EnableZRotation;

    [MinMaxLimitAttribute( MinMaxLimitAttribute.ELimitBy.OnlyConstants )]
    [SerializeField]
    private MinMaxCurve m_xRotation = 0.0f;

    [MinMaxLimitAttribute( MinMaxLimitAttribute.ELimitBy.OnlyConstants )]
    [SerializeField]
    private MinMaxCurve m_yRotation = 0.0f;

    [MinMaxLimitAttribute( MinMaxLimitAttribute.ELimitBy.OnlyConstants )]
    [SerializeField]
    private MinMaxCurve m_zRotation = 0.0f;

    void OnEnable()
    {
        // Disabled axes keep their current angles, read back from the rotation as Euler angles.
        Vector3 localEulerAngles = transform.localRotation.eulerAngles;

        if ( m_EnableXRotation )
        {
            localEulerAngles.x = m_xRotation.value;
        }

        if ( m_EnableYRotation )
        {
            localEulerAngles.y = m_yRotation.value;
        }

        if ( m_EnableZRotation )
        {
            localEulerAngles.z = m_zRotation.value;
        }

        // The rotation is rebuilt from the edited angles, so it replaces the old rotation rather
        // than adding to it.
        transform.localRotation = Quaternion.Euler( localEulerAngles );
    }
}
