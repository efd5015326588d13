using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The entry point into the shop.  Allows the player pick up accessories to wear
/// </summary>
public class ShopMain : UsableObjectMain
{
	public enum ECategories {Hats, UpperClothes, LowerClothes, Shoes, Accessories, Max};
	public enum EFunctions {All, Shopping, Gifting, Equiping, None};

	/// <summary>
	/// Equals the number of real categories because Max is the last enum value; Max itself is used
	/// as the "not found" result.
	/// </summary>
	public static int NumCategories = (int)ECategories.Max;

	private static ShopPopupController m_PopupController = null;
	private static EFunctions m_FunctionState = EFunctions.None;
	private static ECategories m_CategoryState = ECategories.Accessories;
	private static ShopItem m_ActiveShopItem = null;
	private static DragPanelContentManager m_ContentManager = null;
	private static List<IShopStateChangeListener> m_StateChangeListeners = new List<IShopStateChangeListener>();
	
	public GameObject m_WorldIcon;
	public GameObject m_WorldNotificationIcon;
	
	private GameObject m_ShopNotifyIcon;
	private GameObject m_GiftNotifyIcon;
	
	private int m_NewShopItemCount;
	private int m_NewGiftItemCount;
	
	const string m_kShoppingNotificaionIconAddress = "PanelShop/Anchor - Center/Functions/ShoppingTab/NewItemNotification";
	const string m_kGiftingNotificaionIconAddress = "PanelShop/Anchor - Center/Functions/GiftingTab/NewItemNotification";
	
	public static ECategories StringToECategories(string s) {
		// Only the real categories are compared, so Max is returned only when no name matches. The
		// comparison is case-sensitive.
		for(ECategories e = ECategories.Hats; e < ECategories.Max; ++e) {
			if(e.ToString().Equals(s)) {
				return e;
			}
		}
		return ECategories.Max;
	}
	
	public void MarkNewShopItem(ShopItem item) {
		// The counter is kept even while no icon exists yet, so the badge state is correct once
		// the panel loads.
		++m_NewShopItemCount;
		
		// Ensure we have loaded the correct star as this method is called when
		// the shop items are being loaded which happens before the shop panel is
		// loaded.
		if(GUIController.ActiveGroup != null && m_ShopNotifyIcon == null) {
			m_ShopNotifyIcon = GUIController.ActiveGroup.FindObject(m_kShoppingNotificaionIconAddress);
		}
		
		//Avoid garbage collection calling 'hello != null'
		bool bShowIcon = m_NewShopItemCount > 0;
		
		if (m_ShopNotifyIcon != null) {
			m_ShopNotifyIcon.SetActive(bShowIcon);
		}
	}
	
	public void UnMarkNewShopItem(ShopItem item) {
		// Nothing stops this from going below zero if an item is unmarked twice; any value of zero
		// or less hides the badge.
		--m_NewShopItemCount;
		//Avoid garbage collection calling 'hello != null'
		bool bShowIcon = m_NewShopItemCount > 0;
		
		if (m_ShopNotifyIcon != null) {
			m_ShopNotifyIcon.SetActive(bShowIcon);
		}
	}
	
	public void MarkNewGiftItem(ShopItem item) {
		++m_NewGiftItemCount;
		
		// Ensure we have loaded the correct star as this method is called when
		// the shop items are being loaded which happens before the shop panel is
		// loaded.
		if(GUIController.ActiveGroup != null && m_GiftNotifyIcon == null) {
			m_GiftNotifyIcon = GUIController.ActiveGroup.FindObject(m_kGiftingNotificaionIconAddress);
		}

		//Avoid garbage collection calling 'hello != null'
		bool bShowIcon = m_NewGiftItemCount > 0;
		
		if (m_GiftNotifyIcon != null) {
			m_GiftNotifyIcon.SetActive(bShowIcon);
		}
	}
	
	public void UnMarkNewGiftItem(ShopItem item) {
		--m_NewGiftItemCount;
		//Avoid garbage collection calling 'hello != null'
		bool bShowIcon = m_NewGiftItemCount > 0;
		
		if (m_GiftNotifyIcon != null) {
			m_GiftNotifyIcon.SetActive(bShowIcon);
		}
	}

	private static ShopMain m_Instance;
	public static ShopMain instance { get {
		if(m_Instance == null) {
			// Lazy lookup covers calls made before Awake has run; Awake overwrites it with this
			// instance.
			m_Instance = FindObjectOfType(typeof(ShopMain)) as ShopMain;
		}
		return m_Instance;
	}}

	private bool m_PurchasedItemOnThisVisit = false;
	
	public TrackingInfo m_ItemPurchasedTracker;
	public TrackingInfo m_AllItemsPurchasedTracker;
	
	private int m_NoOfPurchasableItems = -1;
	private bool m_bNoOfPurchasableItemsDirty = true;
	public int NoOfPurchasableItems {
		get {
			// The count is cached and recomputed only after a level change or a purchase sets the
			// dirty flag.
			if(m_bNoOfPurchasableItemsDirty) {
				int purchasableItems = 0;
			    if(m_ContentManager != null) {
			      foreach (KeyValuePair<string, DragPanelItemInfo> pair in m_ContentManager.ItemsInfo) {
				        ShopItem.ShopItemInfo item = pair.Value as ShopItem.ShopItemInfo;
				        // Only unlocked, not yet purchased items count; entries of other info
				        // types are skipped.
				        if (item != null && item.Unlocked && !item.m_Purchased) {
				            ++purchasableItems;
				        }
			        }
			    }
				m_NoOfPurchasableItems = purchasableItems;
				m_bNoOfPurchasableItemsDirty = false;
			}
			return m_NoOfPurchasableItems;
		}
	}

	public static EFunctions FunctionState {
		get { return m_FunctionState; }
		// Listeners are notified only on an actual change, so assigning the current value does
		// nothing.
		set { if(m_FunctionState != value) { m_FunctionState = value; OnFunctionChanged(); } }
	}
	public static ECategories CategoryState {
		get { return m_CategoryState; }
		set { if(m_CategoryState != value) { m_CategoryState = value; OnCategoryChanged(); } }
	}
	public static ShopItem ActiveShopItem {
		get { return m_ActiveShopItem; }
	}
	
	/// <summary>
	/// Always false here, so gifting always opens the sign-up popup.
	/// </summary>
	private bool bSignedIn { get { return false; } }

	///  Member Functions

	public void Awake()
	{
		m_Instance = this;
	}

	// Use this for initialization
	override public void Start () 
	{
		base.Start();
		
		m_ContentManager = gameObject.GetComponent<DragPanelContentManager>();
		m_PopupController = gameObject.GetComponent<ShopPopupController>();
		
		RefreshNotifications();
	}

	public void MSG_OnLevelChange(int level)
	{
		if(m_ContentManager != null) {
      		foreach(KeyValuePair<string, DragPanelItemInfo> itemInfo in m_ContentManager.ItemsInfo) {
		        ShopItem.ShopItemInfo info = itemInfo.Value as ShopItem.ShopItemInfo;
	    	    if(info != null) foreach(DragPanelItem component in info.LinkedComponents) {
        			ShopItem shopComponent = component as ShopItem;
        			if(shopComponent != null) {
            			shopComponent.UpdateNotificationIcon();
            		}
		        }
        	}
        }
		
		// A level change can unlock items, so the cached purchasable count must be recomputed.
		m_bNoOfPurchasableItemsDirty = true;
		RefreshNotifications();
	}

	public static ShopItem.ShopItemInfo GetItemInfo(string uid) {
	  if(m_Instance != null) {
	    return m_Instance._GetItemInfo(uid);
	  }
	  return null;
	}

	//  Returns the read-only info of the shop item with a unique id the same as the given name.
	public ShopItem.ShopItemInfo _GetItemInfo(string uid)
	{
		if(m_ContentManager == null) {
			return null;
		}
		// Ask the content manager for the info
		if (m_ContentManager.ItemsInfo.ContainsKey(uid))
		{
			// Returns null when the stored info is not a ShopItemInfo, even though the key exists.
			return m_ContentManager.ItemsInfo[uid] as ShopItem.ShopItemInfo;
		}
		else
		{
			return null;
		}
	}

	override protected bool UsableStart()
	{
		if ( ! base.UsableStart() )
		{
			return false;
		}
		
		// The shop opens on its first tabs: shopping, hats.
		FunctionState = EFunctions.Shopping;
		CategoryState = ECategories.Hats;
		// Make sure that all content container shop items are refreshed. This is necessary
		//  to cause paginators to resize themselves properly (especially from whatever they
		//  might have been left as in another mode)
		RefreshContents();
		
		if(m_PopupController != null) {
			m_PopupController.HideAllPopups();
		}
		m_PurchasedItemOnThisVisit = false;

		
		return true;
	}
	
	override protected bool UsableQuit()
	{
		if ( ! base.UsableQuit() )
		{
			return false;
		}
		
		return true;
	}
	
	override public void OnClick()
	{
		base.OnClick();
		
		GameObject hitObj = UICamera.lastHitGameObject;
		
		if(m_PopupController != null) {
		    // While a popup is open, clicks go to the popup instead of to items underneath it.
		    if(m_PopupController.HasActivePopup == false) {
    			// Clicked on an item (if it's "inspect item"-mode)
    			ShopItem shopItem = null;
    			if(hitObj != null) {
    				if( (shopItem = hitObj.GetComponent<ShopItem>()) != null ) {
    					OnClickedItem(shopItem);
    				}
    				// The function and category tabs are named after their state, e.g. "GiftingTab", "HatsTab".
    				else if(hitObj.name == "ShoppingTab" || hitObj.name == "GiftingTab") {
    					FunctionState = hitObj.name == "ShoppingTab" ? EFunctions.Shopping : EFunctions.Gifting;
    				}
    				else if(StringToECategories(hitObj.name.Replace("Tab", "")) != ECategories.Max) {
    					CategoryState = StringToECategories(hitObj.name.Replace("Tab", ""));
    				}
    			}
    		} else {
    			ShopPopupController.ActivePopup.OnClick(hitObj, m_PopupController);
		    }
		}
	}
	
	// Some shop item has been clicked
	public void OnClickedItem(ShopItem item)
	{
		// The active item is recorded before the null check, so it changes even when no popup can
		// be shown.
		m_ActiveShopItem = item;

		if(m_PopupController == null) {
			return;
		}
		// In any other function state the click only records the active item.
		switch (m_FunctionState) {
		case EFunctions.Shopping:
			m_ActiveShopItem.InspectedPrePurchase = true;
			m_ActiveShopItem.Refresh();
			m_PopupController.ShowPopupOfType(ShopPopup.EPopupType.Shopping_EnsurePurchase);
			break;
		case EFunctions.Gifting:
			m_ActiveShopItem.Refresh();
			m_PopupController.ShowPopupOfType(bSignedIn ? ShopPopup.EPopupType.Gifting_WrappingPaper : ShopPopup.EPopupType.Gifting_SignUp);
			break;
		}
	}
	
	public void RefreshNotifications() {
		if(GUIController.ActiveGroup != null) {
			if(m_ShopNotifyIcon == null) {
				m_ShopNotifyIcon = GUIController.ActiveGroup.FindObject(m_kShoppingNotificaionIconAddress);
			}
			if(m_GiftNotifyIcon == null) {
				m_GiftNotifyIcon = GUIController.ActiveGroup.FindObject(m_kGiftingNotificaionIconAddress);
			}
		}
		//Avoid garbage collection calling 'hello != null'
		bool bShopIcon = m_NewShopItemCount > 0;
		bool bGiftIcon = m_NewGiftItemCount > 0;
		
		if (m_ShopNotifyIcon != null) {
			m_ShopNotifyIcon.SetActive(bShopIcon);
		}
		if (m_GiftNotifyIcon != null) {
			m_GiftNotifyIcon.SetActive(bGiftIcon);
		}
		if(m_WorldIcon != null) {
			// The plain world icon and the notification icon are mutually exclusive: the
			// notification icon shows when either tab has new items.
			m_WorldIcon.SetActive(!(bShopIcon || bGiftIcon));
		}
		if(m_WorldNotificationIcon != null) {
			// This reads m_WorldIcon without a check, so it assumes m_WorldIcon is assigned
			// whenever m_WorldNotificationIcon is.
			m_WorldNotificationIcon.SetActive(!m_WorldIcon.activeSelf);
		}
	}

	public static void RefreshContents()
	{
		if(m_ContentManager != null) {
			// Contents are refreshed before notifications so that the badge counts reflect the
			// reloaded items.
			m_ContentManager.RefreshContent();
		}
		if(instance != null) {
			instance.RefreshNotifications();
		}
	}
	
	public static void OnFunctionChanged()
	{
		// Null listeners are pruned during the loop; i-- keeps the next entry from being skipped
		// after RemoveAt.
		for ( int i = 0; i < m_StateChangeListeners.Count; ++i )
		{
			if (m_StateChangeListeners[i] != null)
			{
				m_StateChangeListeners[i].OnShopFunctionChange(m_FunctionState);
			}
			else
			{
				m_StateChangeListeners.RemoveAt(i);
				i--;
			}
		}
		
		if(m_ContentManager != null) {
			m_ContentManager.RefreshDragPannel();
		}
	}
	
	public static void OnCategoryChanged()
	{
		// Same pruning as OnFunctionChanged: i-- compensates for the shift after RemoveAt.
		for ( int i = 0; i < m_StateChangeListeners.Count; ++i )
		{
			if (m_StateChangeListeners[i] != null)
			{
				m_StateChangeListeners[i].OnShopCategoryChange(m_CategoryState);
			}
			else
			{
				m_StateChangeListeners.RemoveAt(i);
				i--;
			}
		}

		if(m_ContentManager != null) {
			m_ContentManager.RefreshDragPannel();
		}
	}

	public static void OnItemPurphased(ShopItem p_Item)
	{
		if(instance != null && p_Item != null) {
			instance._OnItemPurchased(p_Item);
		}
	}

	private void _OnItemPurchased(ShopItem p_Item)
	{
		instance.m_PurchasedItemOnThisVisit = true;
		instance.m_bNoOfPurchasableItemsDirty = true;
		
		// Refresh the tracked purchase state of the item
		TrackedData progressData = PlayerStats.Instance.GetTrackedData(p_Item.ShopInfo.UID + "Purchased");
		if(progressData != null) {
			progressData.ForceRefreshValue();
		}
	}

	public static void AddStateChangeListener(IShopStateChangeListener listener)
	{
		m_StateChangeListeners.Add(listener);
	}
	
	public static void RemoveStateChangeListener(IShopStateChangeListener listener)
	{
		m_StateChangeListeners.Remove(listener);
	}
}
