using UnityEngine;

/// <summary>
/// One of the shop's pop-ups. The ensure-purchase pop-up's "ConfirmButton" buys the shop's active
/// item, or shows the no-funds pop-up when the credit is short; a "CancelButton" closes any of them.
/// </summary>
public class ShopPopup : MonoBehaviour
{
    public enum EPopupType
    {
        Shopping_EnsurePurchase,
        Shopping_NoFunds,
        Gifting_WrappingPaper,
        Gifting_SignUp
    }

    public EPopupType m_Type;

    public void OnClick(GameObject p_Hit, ShopPopupController p_Controller)
    {
        if (p_Hit == null)
        {
            return;
        }
        if (p_Hit.name == "ConfirmButton" && m_Type == EPopupType.Shopping_EnsurePurchase && ShopMain.ActiveShopItem != null)
        {
            if (ShopMain.ActiveShopItem.Purchase())
            {
                p_Controller.HideAllPopups();
            }
            else
            {
                p_Controller.ShowPopupOfType(EPopupType.Shopping_NoFunds);
            }
        }
        else if (p_Hit.name == "CancelButton")
        {
            p_Controller.HideAllPopups();
        }
    }
}
