/*
 * Shows one shop entry in a drag panel and keeps its shop data. The nested info class loads an
 * item from a JSON node, keeps its purchased and inspected flags in PlayerPrefs under keys built
 * from its UID, and localizes the title and description the first time each is read. The component
 * registers with ShopMain as a state-change listener in Initialise and unregisters in OnDestroy.
 * When the shop switches between shopping and gifting, or changes category, the component shows or
 * hides itself, redraws, and marks the item as inspected. Drawing finds its child widgets by name
 * first, then sets the collider, the locked text, the thumbnail, the price and the new-item
 * notification.
 */
using System;
using UnityEngine;

public class ShopItem : DragPanelItem, IShopStateChangeListener
{
    #region Const Data
    /// <summary>
    /// These suffixes are appended to m_LocalisePrefix to build localization keys; for example, a
    /// prefix "Foo" gives the keys "FooTitle" and "FooDescription".
    /// </summary>
    private const string m_kTitlePostfix = "Title";
    private const string m_kDescriptionPostfix = "Description";
    /// <summary>
    /// StoreDisplayObjects looks for these names among the direct children of the item. PriceLabel
    /// and BoughtLabel are looked for only under the PriceTag child.
    /// </summary>
    private const string m_kLockedLabelName = "LockedLabel";
    private const string m_kThumbnailName = "Thumbnail";
    private const string m_kPriceTagName = "PriceTag";
    private const string m_kPriceLabelName = "PriceLabel";
    private const string m_kBoughtLabelName = "BoughtLabel";
    private const string m_kNotificationTagName = "NewItemNotification";
    /// <summary>
    /// The localized text for this key holds the m_kLockedTag placeholder, which UpdateDisplay
    /// replaces with the level requirement.
    /// </summary>
    private const string m_kLockedLabelKey = "LockedItemNotice";
    private const string m_kLockedTag = "<level>";
    private const string m_kNotPurchasedKey = "NotPurchasedNotice";
    #endregion Const Data

    #region Info Data
    [Serializable]
    public class ShopItemInfo : DragPanelItemInfo
    {
        /// <summary>
        /// Stays Max until Init sets it from the JSON "Type" string.
        /// </summary>
        public ShopMain.ECategories m_Type = ShopMain.ECategories.Max;
        public string m_LocalisePrefix;
        public int m_Cost;
        public int m_LevelRequirement;
        public int m_Order;
        public bool m_RequiresEarFix;
        public bool m_Purchased;
        public bool m_InspectedPrePurchase;
        public bool m_InspectedPostPurchase;
        public Vector2 m_SpriteOffset = Vector2.zero;
        /// <summary>
        /// These defaults stay in place unless Init finds a matching JSON node to overwrite them.
        /// </summary>
        public Vector2 m_SpriteOffsetWithPrice = new Vector2(0.0f, 8.0f);
        public string m_SpriteName;
        public bool m_bGiftable;
        public float m_SpriteScale = 1.0f;
        public float m_SpriteScaleWithPrice = 1.0f;
        public Color m_ColourTint;
        public string m_TextureReplace;
        /// <summary>
        /// When true, Init sets both inspected flags without reading PlayerPrefs, so the item never
        /// counts as new.
        /// </summary>
        public bool m_bAlwaysShowInCloset = true;
        public string m_Owner;

        /// <summary>
        /// GenerateName puts this prefix at the front of every generated name.
        /// </summary>
        public static  string m_kItemPrefix = "Item ";

        bool m_bTitleLocalised = false;
        string m_Title;
        public string Title
        {
            get
            {
                // The result is cached after the first read, so later reads return the text as it
                // was first localized.
                if (m_bTitleLocalised == false)
                {
                    m_Title = Localization.Localize(m_LocalisePrefix + m_kTitlePostfix);
                    m_bTitleLocalised = true;
                }
                return m_Title;
            }
        }
        bool m_bDescriptionLocalised = false;
        string m_Description;
        public string Description
        {
            get
            {
                if (m_bDescriptionLocalised == false)
                {
                    m_Description = Localization.Localize(m_LocalisePrefix + m_kDescriptionPostfix);
                    m_bDescriptionLocalised = true;
                }
                return m_Description;
            }
        }
        public bool Unlocked
        {
            get
            {
                // Compared against the player's current level on every read; for example, a
                // requirement of 5 is unlocked at level 5 or higher.
                return m_LevelRequirement <= PlayerLevel.Instance.Level;
            }
        }
        public override string GenerateName()
        {
            // Cost and order are left-padded with zeros to six digits, so names compare in text
            // order by order, then by cost. For example, order 12 and cost 350 give "Item [000012
            // 000350 <Title>]". Values longer than six digits are not padded.
            string cost = m_Cost.ToString();
            while (cost.Length < 6)
            {
                cost = "0" + cost;
            }
            string order = m_Order.ToString();
            while (order.Length < 6)
            {
                order = "0" + order;
            }
            return m_kItemPrefix + "[" + order + " " + cost + " " + Title + "]";
        }
        public override void Revert()
        {
            // Only the saved keys are removed; the flags held in memory keep their values until
            // Init runs again.
            PlayerPrefs.DeleteKey(UID + "Purchased");
            PlayerPrefs.DeleteKey(UID + "InspectedPrePurchase");
            PlayerPrefs.DeleteKey(UID + "InspectedPostPurchase");
        }
        public override void Save()
        {
            // Each flag is stored as 1 or 0 under the UID plus a fixed suffix, so UID must be set
            // before saving.
            PlayerPrefs.SetInt(UID + "Purchased", m_Purchased ? 1 : 0);
            PlayerPrefs.SetInt(UID + "InspectedPrePurchase", m_InspectedPrePurchase ? 1 : 0);
            PlayerPrefs.SetInt(UID + "InspectedPostPurchase", m_InspectedPostPurchase ? 1 : 0);
        }
        public override void Init(SimpleJSON.JSONNode data)
        {
            // UID is read first because the PlayerPrefs lookups at the end of Init build their
            // keys from it.
            UID = data["UID"].Value;
            m_LocalisePrefix = data["LocalisePrefix"].Value;
            // A start-purchased item counts as purchased and pre-purchase inspected, whatever
            // PlayerPrefs holds.
            bool bStartPurchased = (data["StartPurchased"].AsBool);
            m_Cost = data["Cost"].AsInt;
            m_LevelRequirement = data["LevelRequirement"].AsInt;
            m_Order = data["Order"].AsInt;
            m_RequiresEarFix = data["RequiresEarFix"].AsBool;
            m_Type = ShopMain.StringToECategories(data["Type"].Value);
            m_SpriteName = data["SpriteName"].Value;
            m_bGiftable = data["Giftable"].AsBool;
            m_bAlwaysShowInCloset = data["AlwaysShowInCloset"].AsBool;
            // Part System Colour Tint
            m_ColourTint.r = data["TintR"].AsInt / 255.0f;
            // Each channel is divided by 255, and a result of 0 becomes 1.0. For example, TintR
            // 128 gives about 0.502, while TintR 0 gives 1.0. Alpha is always 1.
            m_ColourTint.r = m_ColourTint.r == 0.0f ? 1.0f : m_ColourTint.r;
            m_ColourTint.g = data["TintG"].AsInt / 255.0f;
            m_ColourTint.g = m_ColourTint.g == 0.0f ? 1.0f : m_ColourTint.g;
            m_ColourTint.b = data["TintB"].AsInt / 255.0f;
            m_ColourTint.b = m_ColourTint.b == 0.0f ? 1.0f : m_ColourTint.b;
            m_ColourTint.a = 1.0f;

            // SpriteOffset
            SimpleJSON.JSONNode node = data["SpriteOffset"];
            // The offset is replaced only when the node exists; otherwise the field initializer
            // values stay.
            if (node != null)
            {
                m_SpriteOffset.x = node["X"].AsFloat;
                m_SpriteOffset.y = node["Y"].AsFloat;
            }
            // SpriteOffsetWithPrice
            node = data["SpriteOffsetWithPrice"];
            if (node != null)
            {
                m_SpriteOffsetWithPrice.x = node["X"].AsFloat;
                m_SpriteOffsetWithPrice.y = node["Y"].AsFloat;
            }
            // Replacement Texture
            m_TextureReplace = data["TextureReplace"].Value;
            m_Owner = data["Owner"].Value;

            // SpriteScale
            node = data["SpriteScale"];
            if (node != null)
            {
                m_SpriteScale = node.AsFloat;
            }
            node = data["SpriteScaleWithPrice"];
            if (node != null)
            {
                m_SpriteScaleWithPrice = node.AsFloat;
            }

            // When the key is missing, the current in-memory value is used as the default. The OR
            // with StartPurchased means saved data can never clear a start-purchased item.
            m_Purchased = bStartPurchased || (PlayerPrefs.GetInt(UID + "Purchased", m_Purchased ? 1 : 0) > 0);
            
            if (m_bAlwaysShowInCloset)
            {
                m_InspectedPrePurchase = true;
                m_InspectedPostPurchase = true;
            }
            else
            {
                m_InspectedPrePurchase = bStartPurchased || (PlayerPrefs.GetInt(UID + "InspectedPrePurchase", m_InspectedPrePurchase ? 1 : 0) > 0);
                // StartPurchased does not force the post-purchase flag, so a giftable
                // start-purchased item can still show as new in gifting.
                m_InspectedPostPurchase = PlayerPrefs.GetInt(UID + "InspectedPostPurchase", m_InspectedPostPurchase ? 1 : 0) > 0;
            }
        }
    }
    #endregion Info Data

    #region Internal Data
    public static readonly System.Type InfoType = typeof(ShopItem.ShopItemInfo);
    private ShopItem.ShopItemInfo m_ShopInfo;
    /// <summary>
    /// The cast of m_Info is cached on the first non-null result and is null when m_Info is another
    /// type. Once cached, later changes to m_Info are not picked up.
    /// </summary>
    public ShopItem.ShopItemInfo ShopInfo
    {
        get
        {
            if (m_ShopInfo == null)
            {
                m_ShopInfo = m_Info as ShopItem.ShopItemInfo;
            }
            return m_ShopInfo;
        }
    }
    public ShopMain.ECategories Type
    {
        get { return ShopInfo != null ? ShopInfo.m_Type : ShopMain.ECategories.Max; }
    }
    public int Cost
    {
        // When there is no ShopItemInfo, Cost and LevelRequirement return -1 and Type returns Max.
        get { return ShopInfo != null ? ShopInfo.m_Cost : -1; }
    }
    public int LevelRequirement
    {
        get { return ShopInfo != null ? ShopInfo.m_LevelRequirement : -1; }
    }
    public bool ItemUnlocked
    {
        get { return ShopInfo.Unlocked; }
    }
    public bool IsGiftable
    {
        get { return ShopInfo != null ? ShopInfo.m_bGiftable : false; }
    }
    /// <summary>
    /// With bTest set, this only reports whether the item could be bought. It returns true only for
    /// an unpurchased item the player can afford. For example, with 500 credit and a cost of 350 it
    /// returns true, and a real purchase leaves 150 credit.
    /// </summary>
    public bool Purchase(bool bTest = false)
    {
        if (Info is ShopItem.ShopItemInfo == false)
        {
            return false;
        }

        ShopItem.ShopItemInfo shopInfo = Info as ShopItem.ShopItemInfo;

        if (shopInfo.m_Purchased == false && GameCredit.Instance.InGameCredit >= Cost)
        {
            if (!bTest)
            {
                // Credit is taken and the flag set and saved before the shop refreshes and is
                // notified, so both see the item as bought.
                GameCredit.Instance.ChangeInGameCredit(-Cost);
                shopInfo.m_Purchased = true;
                shopInfo.Save();
                ShopMain.RefreshContents();
                ShopMain.OnItemPurphased(this);
            }
            return true;
        }

        return false;
    }
    public bool InspectedPrePurchase
    {
        get { return ShopInfo != null ? ShopInfo.m_InspectedPrePurchase : false; }
        // The setter saves only when the value changes, and it does nothing without a
        // ShopItemInfo.
        set
        {
            if (ShopInfo == null)
            {
                return;
            }

            if (ShopInfo.m_InspectedPrePurchase != value)
            {
                ShopInfo.m_InspectedPrePurchase = value;
                ShopInfo.Save();
            }
        }
    }
    public bool InspectedPostPurchase
    {
        get { return ShopInfo != null ? ShopInfo.m_InspectedPostPurchase : false; }
        set
        {
            if (ShopInfo == null)
            {
                return;
            }

            if (ShopInfo.m_InspectedPostPurchase != value)
            {
                ShopInfo.m_InspectedPostPurchase = value;
                ShopInfo.Save();
            }
        }
    }
    #endregion Internal Data

    #region Component Data
    // Main Functions
    public override void Initialise(DragPanelItemInfo _info)
    {
        // An info of the wrong type is logged, breaks into the debugger and returns early. The
        // item is then neither drawn nor registered as a listener.
        if (_info is ShopItem.ShopItemInfo == false)
        {
            Debug.LogError("Attempted to initialise a ShopItem with an incorrect info class type");
            Debug.DebugBreak();
            return;
        }
        // Info must be set before UpdateDisplay, because drawing reads it through ShopInfo.
        Info = _info;
        UpdateDisplay();

        // Paired with the removal in OnDestroy, so ShopMain does not keep a destroyed item as a
        // listener.
        ShopMain.AddStateChangeListener(this);
    }

    public override void OnDestroy()
    {
        ShopMain.RemoveStateChangeListener(this);
    }

    public override void Refresh()
    {
        // Function is applied before category. Each handler returns early when nothing changed and
        // may redraw by itself, so an item can be drawn more than once here.
        OnShopFunctionChange(ShopMain.FunctionState);
        OnShopCategoryChange(ShopMain.CategoryState);
        UpdateDisplay();
    }

    // Display Functions
    private bool m_ActiveByFunction = true;
    /// <summary>
    /// The game object is active only while both this flag and m_ActiveByFunction are true.
    /// </summary>
    private bool m_ActiveByCategory = true;

    /// <summary>
    /// Captured when the thumbnail is found. FormatThumbnail adds offsets to this position, so
    /// repeated formatting does not move the sprite further each time.
    /// </summary>
    private Vector3 m_ThumbnailOrigin = new Vector3();

    /// <summary>
    /// None and Max mean that no state has been received yet; UpdateDisplay fills them in from
    /// ShopMain.
    /// </summary>
    ShopMain.EFunctions m_ShopFunctionState = ShopMain.EFunctions.None;
    ShopMain.ECategories m_ShopCategoryState = ShopMain.ECategories.Max;

    protected override void UpdateDisplay()
    {
        // Without every child widget, nothing is drawn and the collider is left as it was.
        if (!StoreDisplayObjects())
        {
            return;
        }

        if (m_ShopFunctionState == ShopMain.EFunctions.None)
        {
            m_ShopFunctionState = ShopMain.FunctionState;
        }
        if (m_ShopCategoryState == ShopMain.ECategories.Max)
        {
            m_ShopCategoryState = ShopMain.CategoryState;
        }

        bool bUnlocked = ItemUnlocked; // Character Level unlocked
        // For example, an unlocked, unpurchased item is clickable while shopping, and a purchased
        // item is clickable while gifting. A purchased item while shopping is not clickable, but
        // its icon still shows.
        bool bClickable = bUnlocked &&
                            (
                                (!ShopInfo.m_Purchased && m_ShopFunctionState == ShopMain.EFunctions.Shopping) ||
                                (ShopInfo.m_Purchased && m_ShopFunctionState == ShopMain.EFunctions.Gifting)
                            );
        // The price tag appears only while shopping and only for unlocked items.
        bool bPriceRelevant = bUnlocked && m_ShopFunctionState == ShopMain.EFunctions.Shopping;
        bool bShowIcon = bClickable || ((m_ShopFunctionState == ShopMain.EFunctions.Shopping && ShopInfo.m_Purchased));

        // Clicks are switched on and off through the Collider on this object, which must have one.
        gameObject.GetComponent<Collider>().enabled = bClickable;

        // The locked label shows whenever the icon is hidden. A level-locked item shows its
        // requirement, with a requirement of 5 replacing the placeholder with "5". An unlocked
        // item that is hidden, such as an unpurchased one while gifting, shows the not-purchased
        // notice.
        m_LockedLabel.gameObject.SetActive(!bShowIcon);
        if (!bShowIcon)
        {
            if (!bUnlocked)
            {
                m_LockedLabel.text = Localization.Localize(m_kLockedLabelKey).Replace(m_kLockedTag, LevelRequirement.ToString());
            }
            else
            {
                m_LockedLabel.text = Localization.Localize(m_kNotPurchasedKey);
            }
        }
        m_Thumbnail.gameObject.SetActive(bShowIcon);
        if (bShowIcon)
        {
            FormatThumbnail(m_Thumbnail, m_ThumbnailOrigin, ShopInfo, bPriceRelevant);
        }
        m_PriceTag.SetActive(bPriceRelevant);
        if (bPriceRelevant)
        {
            // Inside the price tag, a purchased item shows the bought label and an unpurchased one
            // shows its cost.
            m_BoughtLabel.gameObject.SetActive(ShopInfo.m_Purchased);
            m_PriceLabel.gameObject.SetActive(!ShopInfo.m_Purchased);
            if (!ShopInfo.m_Purchased)
            {
                m_PriceLabel.text = Cost.ToString();
            }
        }

        UpdateNotificationIcon();
    }

    // Static Helper
    public static void FormatThumbnail(UISprite thmubnail, Vector3 originalPosition, DragPanelItemInfo info, bool bHasPriceLabel = false)
    {
        // Any info that is not a ShopItemInfo leaves the sprite unchanged.
        if (info is ShopItem.ShopItemInfo == false)
        {
            return;
        }
        ShopItem.ShopItemInfo shopInfo = info as ShopItem.ShopItemInfo;

        // Set Sprite Name
        thmubnail.spriteName = shopInfo.m_SpriteName;
        thmubnail.MakePixelPerfect();
        // With a price label the WithPrice values are used; for example, the default offset adds 8
        // to y. The position is rebuilt from the origin each time, while the scale multiplies
        // whatever localScale the sprite has after MakePixelPerfect.
        Vector3 offset = new Vector3(bHasPriceLabel ? shopInfo.m_SpriteOffsetWithPrice.x : shopInfo.m_SpriteOffset.x,
        bHasPriceLabel ? shopInfo.m_SpriteOffsetWithPrice.y : shopInfo.m_SpriteOffset.y, 0.0f);
        thmubnail.transform.localPosition = originalPosition + offset;
        thmubnail.transform.localScale = thmubnail.transform.localScale * (bHasPriceLabel ? shopInfo.m_SpriteScaleWithPrice : shopInfo.m_SpriteScale);
    }


    public void UpdateNotificationIcon()
    {
        // Pre-purchase means unlocked and not yet seen while shopping. Post-purchase means
        // purchased, giftable and not yet seen while gifting. The icon itself shows only in the
        // matching function.
        bool showIcon_Prepurchase = ItemUnlocked && !InspectedPrePurchase;
        bool showIcon_Postpurchase = ShopInfo.m_Purchased && IsGiftable && !InspectedPostPurchase;
        bool showIcon = (showIcon_Prepurchase && m_ShopFunctionState == ShopMain.EFunctions.Shopping) ||
                        (showIcon_Postpurchase && m_ShopFunctionState == ShopMain.EFunctions.Gifting);
        m_NotificationIcon.SetActive(showIcon);

        // The mark flags follow both conditions whatever the current function is. Each flag makes
        // sure a Mark call is made once and is matched by one UnMark call. Without a ShopMain
        // instance, the flags and the marks stay as they are.
        ShopMain shopMain = ShopMain.instance;
        if (shopMain != null)
        {
            if (showIcon_Prepurchase)
            {
                if (!m_bMarkedNewShopItem)
                {
                    shopMain.MarkNewShopItem(this);
                    m_bMarkedNewShopItem = true;
                }
            }
            else if (m_bMarkedNewShopItem)
            {
                shopMain.UnMarkNewShopItem(this);
                m_bMarkedNewShopItem = false;
            }

            if (showIcon_Postpurchase)
            {
                if (!m_bMarkedNewGiftItem)
                {
                    shopMain.MarkNewGiftItem(this);
                    m_bMarkedNewGiftItem = true;
                }
            }
            else if (m_bMarkedNewGiftItem)
            {
                shopMain.UnMarkNewGiftItem(this);
                m_bMarkedNewGiftItem = false;
            }
        }
    }

    public void OnShopFunctionChange(ShopMain.EFunctions toState)
    {
        // Equal states return at once, so repeated calls from Refresh cost nothing.
        if (m_ShopFunctionState == toState)
        {
            return;
        }

        // The active/inactive state depends on what view we are
        // in. Update our visibillity accordingly. This way gameobject.activeself
        // always represents visible in the currently showing category.
        m_ShopFunctionState = toState;
        // While gifting, only giftable items stay active; in other functions, the function does
        // not hide the item.
        m_ActiveByFunction = (m_ShopFunctionState != ShopMain.EFunctions.Gifting) || IsGiftable;
        gameObject.SetActive(m_ActiveByFunction && m_ActiveByCategory);
        // An inactive item still updates its notification marks, so ShopMain can count new items
        // that are not on screen.
        if (gameObject.activeSelf)
        {
            UpdateDisplay();
        }
        else
        {
            UpdateNotificationIcon();
        }

        // Only items in the current category are marked as seen. A purchased item is marked while
        // gifting, and an unlocked item while shopping. Each setter saves the flag.
        if (m_ShopCategoryState == ShopInfo.m_Type)
        {
            switch (m_ShopFunctionState)
            {
                case ShopMain.EFunctions.Gifting:
                {
                    if (ShopInfo.m_Purchased)
                    {
                        InspectedPostPurchase = true;
                    }
                    break;
                }
                case ShopMain.EFunctions.Shopping:
                {
                    if (ItemUnlocked)
                    {
                        InspectedPrePurchase = true;
                    }
                    break;
                }
                default:
                {
                    break;
                }
            }
        }
    }

    public void OnShopCategoryChange(ShopMain.ECategories toState)
    {
        if (m_ShopCategoryState == toState)
        {
            return;
        }

        // The active/inactive state depends on what view we are
        // in. Update our visibillity accordingly. This way gameobject.activeself
        // always represents visible in the currently showing category.
        m_ShopCategoryState = toState;
        // An item is active by category only when the new category equals its own type.
        m_ActiveByCategory = toState == Type;
        gameObject.SetActive(m_ActiveByFunction && m_ActiveByCategory);
        if (gameObject.activeSelf)
        {
            UpdateDisplay();
        }
        else
        {
            UpdateNotificationIcon();
        }

        // Uses the same rule as the function handler, so opening a category marks its visible
        // items as inspected.
        if (m_ShopCategoryState == ShopInfo.m_Type)
        {
            switch (m_ShopFunctionState)
            {
                case ShopMain.EFunctions.Gifting:
                {
                    if (ShopInfo.m_Purchased)
                    {
                        InspectedPostPurchase = true;
                    }
                    break;
                }
                case ShopMain.EFunctions.Shopping:
                {
                    if (ItemUnlocked)
                    {
                        InspectedPrePurchase = true;
                    }
                    break;
                }
                default:
                {
                    break;
                }
            }
        }
    }
    #endregion Component Data

    #region Component References
    UILabel m_LockedLabel;
    UISprite m_Thumbnail;
    GameObject m_PriceTag;
    UILabel m_PriceLabel;
    UILabel m_BoughtLabel;
    /// <summary>
    /// These record whether ShopMain currently holds this item in its new-gift and new-shop lists.
    /// </summary>
    bool m_bMarkedNewGiftItem = false;
    bool m_bMarkedNewShopItem = false;
    GameObject m_NotificationIcon;

    protected override bool StoreDisplayObjects()
    {
        // Fast path: once all six widgets are found, no later call searches again.
        if (m_LockedLabel != null &&
            m_Thumbnail != null &&
            m_PriceTag != null &&
            m_PriceLabel != null &&
            m_BoughtLabel != null &&
            m_NotificationIcon != null)
        {
            return true;
        }
        Transform tempTransform = null;
        for (int i = 0; i < gameObject.transform.childCount; i++)
        {
            tempTransform = gameObject.transform.GetChild(i);
            if (tempTransform != null)
            {
                // Children with other names are skipped. A matching child without the required
                // component logs an error and leaves its field null, so the search runs again on
                // the next call.
                switch (tempTransform.name)
                {
                    case m_kLockedLabelName:
                        {
                            m_LockedLabel = tempTransform.GetComponent<UILabel>();
                            if (m_LockedLabel == null)
                            {
                                Debug.LogError("Found the locked label child for item '" + gameObject.name + "' but it does not have the required UILabel component.");
                            }
                            break;
                        }
                    case m_kThumbnailName:
                        {
                            m_Thumbnail = tempTransform.GetComponent<UISprite>();
                            if (m_Thumbnail == null)
                            {
                                Debug.LogError("Found the thumbnail child for item '" + gameObject.name + "' but it does not have the required UISprite component.");
                            }
                            else
                            {
                                m_ThumbnailOrigin = m_Thumbnail.transform.localPosition;
                            }
                            break;
                        }
                    case m_kPriceTagName:
                        {
                            m_PriceTag = tempTransform.gameObject;
                            break;
                        }
                    case m_kNotificationTagName:
                        {
                            m_NotificationIcon = tempTransform.gameObject;
                            break;
                        }
                    default:
                        {
                            break;
                        }
                }
                // The scan stops once the four direct children are found; the price and bought
                // labels are found below.
                if (m_LockedLabel != null &&
                    m_Thumbnail != null &&
                    m_PriceTag != null &&
                    m_NotificationIcon != null)
                {
                    break;
                }
            }
        }
        if (m_PriceTag != null)
        {
            Transform priceLabelTransform = null;
            Transform boughtLabelTransform = null;
            string tempString = string.Empty;
            // This loop does not stop early, so if two children share a name, the last one is
            // used.
            for (int i = 0; i < m_PriceTag.transform.childCount; i++)
            {
                tempString = m_PriceTag.transform.GetChild(i).name;
                if (tempString == m_kPriceLabelName)
                {
                    priceLabelTransform = m_PriceTag.transform.GetChild(i);
                }
                else if (tempString == m_kBoughtLabelName)
                {
                    boughtLabelTransform = m_PriceTag.transform.GetChild(i);
                }
            }
            if (priceLabelTransform != null)
            {
                m_PriceLabel = priceLabelTransform.GetComponent<UILabel>();
            }
            if (boughtLabelTransform != null)
            {
                m_BoughtLabel = boughtLabelTransform.GetComponent<UILabel>();
            }
        }
        // Returns true only when all six widgets are present, which is what lets UpdateDisplay go
        // ahead.
        return m_LockedLabel != null &&
                m_Thumbnail != null &&
                m_PriceTag != null &&
                m_PriceLabel != null &&
                m_BoughtLabel != null &&
                m_NotificationIcon != null;
    }
    #endregion Component References
}
