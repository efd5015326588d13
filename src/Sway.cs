/*
 * Moves an object along a sine wave on each axis and adds the combined offset through
 * TransformOffset every Update. Each axis keeps its own phase, advanced by m_Speed radians per
 * second and shifted by m_TrackOffset, and scales the sine by m_Extent.
 */
using UnityEngine;

public class Sway : MonoBehaviour
{
    [System.Serializable]
    public class C_SwayAxisVariables
    {
        public float  m_TrackOffset = 0.0f;

        private float m_Track = 0.0f;
        public float  m_Speed = 1.0f;
        public float  m_Extent = 1.0f;

        public float SwayOffset
        {
            // Speed 1 and extent 0.5 swing between -0.5 and 0.5 once every 2π, about 6.3, seconds.
            get { return Mathf.Sin(m_Track + m_TrackOffset)* m_Extent; }
        }

        public void UpdateTrack()
        {
            m_Track += m_Speed * Time.deltaTime;

            // Wraps at one whole sine period in radians, so the phase carries on unbroken.
            if (m_Track > Mathf.PI * 2.0f)
            {
                m_Track -= Mathf.PI * 2.0f;
            }
        }

    } // C_SwayAxisVariables

    private TransformOffset     m_TransOffset = null;

    public C_SwayAxisVariables  m_XAxis = new C_SwayAxisVariables();
    public C_SwayAxisVariables  m_YAxis = new C_SwayAxisVariables();
    public C_SwayAxisVariables  m_ZAxis = new C_SwayAxisVariables();

    // Use this for initialization
    void Awake()
    {
        m_TransOffset = TransformOffset.GetComponentFrom(gameObject);
    }

    // Update is called once per frame
    void Update()
    {
        if (m_TransOffset == null)
        {
            return;
        }

        // Offsets are read before the phases advance, so the first frame uses phase 0 plus each
        // axis's m_TrackOffset.
        m_TransOffset.AddPositionalOffset(new Vector3(m_XAxis.SwayOffset, m_YAxis.SwayOffset, m_ZAxis.SwayOffset));

        m_XAxis.UpdateTrack();
        m_YAxis.UpdateTrack();
        m_ZAxis.UpdateTrack();
    } // Update

} // Sway
