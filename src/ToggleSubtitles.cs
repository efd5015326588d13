/*
 * Restores the saved subtitle toggle index at Start, defaulting to 1 when m_ActiveByDefault is
 * set, and OnToggle saves each new index.
 */
using UnityEngine;

public class ToggleSubtitles : MonoBehaviour
{
    public bool m_ActiveByDefault = true;
    
    public void Start()
    {
        BS_Toggle toggle = GetComponent<BS_Toggle>();

        if (toggle != null)
        {
            toggle.SetActiveIndex( PlayerPrefs.GetInt("SubtitlesActive", (m_ActiveByDefault ? 1 : 0)), true );
        }
    }

    public void OnToggle(int idx)
    {
        PlayerPrefs.SetInt("SubtitlesActive", idx);
    }
}
