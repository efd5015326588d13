using UnityEngine;

/// <summary>
/// Shows one of the shop's pop-ups at a time; while one shows, the shop's clicks go to it.
/// </summary>
public class ShopPopupController : MonoBehaviour
{
    public ShopPopup[] m_Popups = new ShopPopup[0];

    private static ShopPopup s_ActivePopup = null;

    public static ShopPopup ActivePopup
    {
        get { return s_ActivePopup; }
    }

    public bool HasActivePopup
    {
        get { return s_ActivePopup != null; }
    }

    public void ShowPopupOfType(ShopPopup.EPopupType p_Type)
    {
        HideAllPopups();
        foreach (ShopPopup popup in m_Popups)
        {
            if (popup.m_Type == p_Type)
            {
                popup.gameObject.SetActive(true);
                s_ActivePopup = popup;
                return;
            }
        }
    }

    public void HideAllPopups()
    {
        foreach (ShopPopup popup in m_Popups)
        {
            popup.gameObject.SetActive(false);
        }
        s_ActivePopup = null;
    }
}
