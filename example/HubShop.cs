using UnityEngine;
using static SceneKit;

/// <summary>
/// The shop: the world object to tap (its inspection opens the shop's GUI group "Shop", whose buttons
/// go to the object and through it to ShopMain), the shop's view and the view inside with the child's
/// path there, ShopMain with its content manager (the items file, the item prefab, the grid in a
/// draggable panel) and pop-ups, the function and category tabs with their new-item badges, the
/// credit label, the world icons, and the level's listener.
/// </summary>
public static class HubShop
{
    static readonly string[] kSprites = { "Hat_Cap", "Hat_Red", "Hat_Crown", "Hat_Top", "Upper_Tee", "Lower_Shorts", "Shoes_Boots", "Acc_Scarf", "Acc_Bow" };

    public static void Build(HubContext hub)
    {
        // The project's script execution order starts the shop first, so that its items are known
        // when the characters put on their saved outfits.
        EngineHost.ExecutionOrder[typeof(ShopMain)] = -100;

        GameObject mainObject = Obj("ShopMain");
        ShopMain shop = Add<ShopMain>(mainObject);
        GameObject shopObject = Usable(hub, shop, "Shop", new Vector3(-8f, 0f, 6f), "Shop");
        shop.m_Music = Clip("ShopMusic", 60f);
        shop.m_WorldIcon = Watch(Obj("ShopIcon", shopObject));
        shop.m_WorldNotificationIcon = Watch(Obj("ShopNewIcon", shopObject));
        PlayerLevel level = hub.Managers.GetComponent<PlayerLevel>();
        level.m_Listeners = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Append(level.m_Listeners, mainObject));

        GameObject panel = Obj("PanelShop", hub.Group("Shop"));
        HubContext.Button("UseButton", panel, shopObject);
        HubContext.Button("QuitButton", panel, shopObject);
        GameObject credit = Obj("CreditLabel", panel);
        Add<UILabel>(credit);
        Add<UILocalize>(credit).key = "Shop_Credit";
        Add<UserDataReplace>(credit).Tag = "<credit>";
        GameObject center = Obj("Anchor - Center", panel);
        GameObject functions = Obj("Functions", center);
        foreach (string tab in new[] { "ShoppingTab", "GiftingTab" })
        {
            Add<UISprite>(Obj("NewItemNotification", HubContext.Button(tab, functions, shopObject))).spriteName = "NewStar";
        }
        GameObject categories = Obj("Categories", center);
        for (ShopMain.ECategories category = ShopMain.ECategories.Hats; category < ShopMain.ECategories.Max; ++category)
        {
            HubContext.Button(category + "Tab", categories, shopObject);
        }

        UIAtlas atlas = Add<UIAtlas>(Obj("ShopAtlas", hub.Gui.gameObject));
        foreach (string sprite in kSprites)
        {
            atlas.spriteList.Add(new UIAtlas.Sprite { name = sprite, outer = new Rect(0f, 0f, 100f, 100f), inner = new Rect(0f, 0f, 100f, 100f) });
        }
        DragPanelContentManager content = Add<DragPanelContentManager>(mainObject);
        content.m_ContentJSONFile = Resources.Load<TextAsset>("ShopItems");
        Items(content, center, "Shop");
        content.ItemPrefab = Prefab("ShopItem", go =>
        {
            Add<BoxCollider>(go);
            Add<ShopItem>(go);
            Add<UIDragPanelContents>(go);
            UIButtonMessage button = Add<UIButtonMessage>(go);
            button.target = shopObject;
            button.functionName = "OnClick";
            Add<UILabel>(Obj("LockedLabel", go));
            Add<UISprite>(Obj("Thumbnail", go)).atlas = atlas;
            GameObject price = Obj("PriceTag", go);
            Add<UILabel>(Obj("PriceLabel", price));
            Add<UILocalize>(Add<UILabel>(Obj("BoughtLabel", price)).gameObject).key = "Shop_Bought";
            Add<UISprite>(Obj("NewItemNotification", go)).spriteName = "NewStar";
        });

        ShopPopupController popups = Add<ShopPopupController>(mainObject);
        popups.m_Popups = new[]
        {
            Popup("PopupEnsurePurchase", ShopPopup.EPopupType.Shopping_EnsurePurchase, panel, shopObject, "ConfirmButton", "CancelButton"),
            Popup("PopupNoFunds", ShopPopup.EPopupType.Shopping_NoFunds, panel, shopObject, "CancelButton"),
            Popup("PopupSignUp", ShopPopup.EPopupType.Gifting_SignUp, panel, shopObject, "CancelButton"),
        };
    }

    /// <summary>The world object NAME that the player taps to use a usable object's main: its info (which forwards the
    /// clicks of the buttons aimed at it to the main) and its inspection, which takes the camera to its view and opens the
    /// group; the main's target inside, with the child's marker and path there, and the way back.</summary>
    public static GameObject Usable(HubContext hub, UsableObjectMain main, string name, Vector3 position, string group)
    {
        GameObject go = Obj(name);
        go.transform.position = position;
        Add<BoxCollider>(go).center = new Vector3(0f, 1f, 0f);
        Add<UsableObjectInfo>(go).m_UsableObjectMain = main;
        OTS_SetGUIGroupAndCameraTarget ots = Add<OTS_SetGUIGroupAndCameraTarget>(go);
        ots.m_GroupName = group;
        ots.m_Target = hub.Target(name + "Target", position + new Vector3(0f, 2f, -5f), new Vector3(10f, 0f, 0f));

        main.m_UsableCameraTarget = hub.Target(name + "InsideTarget", position + new Vector3(0f, 1.5f, -3f), new Vector3(10f, 0f, 0f));
        BezierSpline path = Add<BezierSpline>(Obj(name + "ChildPath"));
        Vector3 start = position + new Vector3(2f, 0f, -3f), end = position - new Vector3(0f, 0f, 1f);
        main.m_UsableCameraTarget.m_SecondaryPlayerMarker = HubContext.Marker(name + "ChildMarker", end, 180f);
        path.m_Points = new[] { start, Vector3.Lerp(start, end, 0.33f), Vector3.Lerp(start, end, 0.66f), end };
        main.m_UsableCameraTarget.m_ChildLeftMovementSpline = path;
        main.m_CameraTrasitionType = CameraTargetController.ETransitionType.ETT_Lerp;
        main.m_ReturnCameraTarget = hub.Targets["HubTarget"];
        main.m_CameraReturnTrasitionType = CameraTargetController.ETransitionType.ETT_Lerp;
        return go;
    }

    /// <summary>The items' grid in a draggable panel under the parent, named after the area, for its content manager.</summary>
    public static void Items(DragPanelContentManager content, GameObject parent, string area)
    {
        GameObject panel = Obj(area + "ItemsPanel", parent);
        Add<UIPanel>(panel);
        content.m_DragPannel = Add<UIDraggablePanel>(panel);
        content.m_Grid = Add<UIGrid>(Obj(area + "Grid", panel));
        content.m_Grid.cellWidth = 120f;
        content.m_Grid.sorted = true;
    }

    static ShopPopup Popup(string name, ShopPopup.EPopupType type, GameObject parent, GameObject clickTarget, params string[] buttons)
    {
        ShopPopup popup = Add<ShopPopup>(Watch(Obj(name, parent, false)));
        popup.m_Type = type;
        foreach (string button in buttons)
        {
            HubContext.Button(button, popup.gameObject, clickTarget);
        }
        return popup;
    }
}
