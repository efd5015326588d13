/*
 * Each time the object is enabled, fills its UILabel with the active closet item's cost or with
 * one of the fixed localised shop strings chosen by m_InfoType. The label keeps its previous text
 * when the label, the closet or the active item is missing.
 */
using UnityEngine;

public sealed class ShopItemInfoReplace : MonoBehaviour
{
    #region Enumerators

    public enum ShopItemInfoType
    {
        Cost = 0,
        PurchaseDescription,
        PurchaseYes,
        PurchaseNo,
        NoFundsDescription,
        NoFundsContinue
    }

    #endregion Enumerator

    #region Public Variables

    public ClosetMain m_ClosetObject = null;

    public ShopItemInfoType m_InfoType = ShopItemInfoType.Cost;

    #endregion Public Variables

    #region Private Methods

    void OnEnable()
    {
        UILabel textLabel = gameObject.GetComponent(typeof(UILabel)) as UILabel;

        if (textLabel == null)
        {
            return;
        }

        if (m_ClosetObject == null)
        {
            return;
        }

        if (m_ClosetObject.ActiveItem == null)
        {
            return;
        }

        switch (m_InfoType)
        {
            case ShopItemInfoType.Cost:
                // Only the cost comes from the item; the other cases ignore it but still require
                // an active item.
                textLabel.text = string.Format("{0}", m_ClosetObject.ActiveItem.ClosetInfo.m_Cost);
				break;

			case ShopItemInfoType.PurchaseDescription:
				// The "{0}" format only converts the value to a string, so the localised text
				// passes through unchanged.
				textLabel.text = string.Format("{0}", Localization.Localize("Shop_PurchaseDescription"));
				break;

			case ShopItemInfoType.PurchaseYes:
				textLabel.text = string.Format("{0}", Localization.Localize("Shop_PurchaseYes"));
				break;

			case ShopItemInfoType.PurchaseNo:
				textLabel.text = string.Format("{0}", Localization.Localize("Shop_PurchaseNo"));
				break;

			case ShopItemInfoType.NoFundsDescription:
				textLabel.text = string.Format("{0}", Localization.Localize("Shop_NoFundsDescription"));
				break;

			case ShopItemInfoType.NoFundsContinue:
				textLabel.text = string.Format("{0}", Localization.Localize("Shop_NoFundsContinue"));
				break;

        }
    }

    #endregion Private Methods
}
