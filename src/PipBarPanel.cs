/*
 * Shows a step value by switching pip objects on and off instead of moving a thumb. It can also
 * mark one pip as locked by moving a shared locked-pip object onto it and showing a border.
 */
using UnityEngine;

public sealed class PipBarPanel : NonInteractiveSlider
{
    #region Serialised Fields

    [SerializeField] private GameObject[] m_ActivePips;
    [SerializeField] private GameObject[] m_InactivePips;
    [SerializeField] private Transform m_LockedPipGameObject = null;
    [SerializeField] private GameObject m_LockedBorder = null;

    #endregion

    #region MonoBehaviour Overrides

    /// <summary>
    /// Calls the override, so the bar starts with no active pips and every inactive pip showing.
    /// </summary>
    void Awake() { Set(0); }
    void Start()
    {
        if (m_LockedPipGameObject != null)
        {
            m_LockedPipGameObject.gameObject.SetActive(false);
        }

        if (m_LockedBorder != null)
        {    
            m_LockedBorder.SetActive(false);
        }
    }
    #endregion

    #region Member Methods

    public override void Set(int stepValue)       // use this to set the value directly
    {
        int numPips = m_ActivePips.Length;
        for (int i = 0, imax = numPips; i < imax; ++i)
            m_ActivePips[i].SetActive(i >= numPips - stepValue);

        numPips = m_InactivePips.Length;
        for (int i = 0, imax = numPips; i < imax; ++i)
            m_InactivePips[i].SetActive(i < numPips - stepValue);
    }

    public void ChangeLockState(int p_PipToLock, bool p_State)
    {
        // Counts from the array end to match Set: with 5 pips, 0 maps to index 4 and 4 to index 0.
        // Values outside 0..4 are logged and ignored.
        int PipToLock = m_ActivePips.Length - p_PipToLock - 1;

        if(PipToLock >= m_ActivePips.Length || PipToLock < 0) 
        {
            Debug.Log("Trying to lock invalid pip! Returning");
            return;
        }

        // The locked object moves only when locking; unlocking just hides it and the border.
        if (p_PipToLock >= 0 && p_State && m_LockedPipGameObject != null)
        {
            Transform PipToReplace = m_ActivePips[PipToLock].transform;
            m_LockedPipGameObject.position = PipToReplace.position;
        }

        if (m_LockedPipGameObject != null)
        {    
            m_LockedPipGameObject.gameObject.SetActive(p_State);
        }

        if (m_LockedBorder != null)
        {    
            m_LockedBorder.SetActive(p_State);
        }
    }

    #endregion
}
