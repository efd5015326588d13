using UnityEngine;

/// <summary>
/// The score panel's day bar: its fill shows the bear's happiness.
/// </summary>
public class DayBarController : MonoBehaviour
{
    public UIFilledSprite m_HappinessBar;

    public void UpdateHappiness()
    {
        m_HappinessBar.fillAmount = PlayerStats.Instance.HappinessValue;
    }
}
