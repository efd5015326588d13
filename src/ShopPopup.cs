using UnityEngine;

/// <summary>
/// One of the shop's pop-ups. Its "ConfirmButton" buys the shop's active item and its
/// "CancelButton" closes it.
/// </summary>
public class ShopPopup : MonoBehaviour
{
    public enum EPopupType
    {
        Shopping_EnsurePurchase,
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
        if (p_Hit.name == "ConfirmButton" && ShopMain.ActiveShopItem != null)
        {
            ShopMain.ActiveShopItem.Purchase();
        }
        if (p_Hit.name == "ConfirmButton" || p_Hit.name == "CancelButton")
        {
            p_Controller.HideAllPopups();
        }
    }
}
