using System;
using UnityEngine;

/// <summary>
/// One tracked counter, kept in PlayerPrefs under its own key (so a key that other code writes,
/// such as "&lt;UID&gt;Purchased", is tracked as it stands). Listeners hear of every change.
/// </summary>
public class TrackedData
{
    public readonly string m_Key;
    public Action OnValueChanged;

    int m_Value;

    public TrackedData(string p_Key)
    {
        m_Key = p_Key;
        m_Value = PlayerPrefs.GetInt(m_Key, 0);
    }

    public int value
    {
        get { return m_Value; }
        set
        {
            if (m_Value != value)
            {
                m_Value = value;
                if (OnValueChanged != null)
                {
                    OnValueChanged();
                }
            }
        }
    }

    public void Save()
    {
        PlayerPrefs.SetInt(m_Key, m_Value);
    }

    /// <summary>
    /// Reads the stored value again, for when other code has written the key.
    /// </summary>
    public void ForceRefreshValue()
    {
        value = PlayerPrefs.GetInt(m_Key, 0);
    }
}
