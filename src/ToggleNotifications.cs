/*
 * Restores the saved notification toggle index at Start, then disables itself. OnToggle treats
 * index 1 as on and stores the index.
 */
using UnityEngine;

public class ToggleNotifications : MonoBehaviour
{
    public bool m_ActiveByDefault = true;
    
    public void Start()
    {
        BS_Toggle toggle = GetComponent<BS_Toggle>();

        if (toggle != null)
        {
            toggle.SetActiveIndex( PlayerPrefs.GetInt("NotificationsActive", (m_ActiveByDefault ? 1 : 0)), true );
        }

        enabled = false;
    }

    public void OnToggle(int idx)
    {
        NotificationsHandler.EnableNotifications((idx == 1));
        PlayerPrefs.SetInt("NotificationsActive", idx);
    }
}
