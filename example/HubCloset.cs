using System.Collections.Generic;
using UnityEngine;
using static SceneKit;

/// <summary>
/// The closet: the world object to tap and use, ClosetMain at the child's place there with its drop
/// volume (the drop target round the child) and drop particles, its items' list (the shop's items
/// through a content manager linked to the shop's), the item prefab that is dragged onto the child,
/// the GUI groups the closet switches to (waiting for the pose, the closet for a boy or a girl with
/// its tabs and buttons, the purchase confirmation and not-enough-credits groups), the children's
/// wearable slots (on the pets' models and the chooser's characters) and the wearables' art.
/// </summary>
public static class HubCloset
{
    static readonly string[] kWearables = { "Hat_Cap", "Hat_Red", "Hat_Crown", "Hat_Top", "Upper_Tee", "Shoes_Boots", "Acc_Scarf", "Acc_Bow" };

    public static void Build(HubContext hub)
    {
        GameObject mainObject = Obj("ClosetMain");
        ClosetMain closet = Add<ClosetMain>(mainObject);
        GameObject closetObject = HubShop.Usable(hub, closet, "Closet", new Vector3(9f, 0f, 9f), "InspectCloset");
        closet.m_Music = Clip("ClosetMusic", 60f);
        closet.m_UsableGUI = "Closet";
        mainObject.transform.position = closet.m_UsableCameraTarget.m_SecondaryPlayerMarker.transform.position;
        BoxCollider volume = Add<BoxCollider>(mainObject);
        volume.center = new Vector3(0f, 1f, 0f);
        volume.size = new Vector3(1.5f, 2.5f, 1.5f);
        closet.m_ActivationVolume = volume;
        closet.m_OnDropParticle = Add<ParticleSystem>(Obj("ClosetDropParticle"));

        GameObject inspect = hub.Group("InspectCloset");
        HubContext.Button("UseButton", inspect, closetObject);
        HubContext.Button("BackButton", inspect, closetObject);
        if (hub.Gui.m_GUIGroups.Find(g => g.m_Name == "ActivityWaitOnPose") == null)
        {
            hub.Group("ActivityWaitOnPose");
        }
        GameObject panel = hub.Group("ClosetBoy");
        hub.Gui.m_GUIGroups.Add(new GUIController.C_GUIGroup { m_Name = "ClosetGirl", m_GUIObjects = new List<GameObject> { panel } });
        foreach (string button in new[] { "ResetButton", "QuitButton", "BackButtonCloset" })
        {
            HubContext.Button(button, panel, closetObject);
        }
        for (ShopMain.ECategories category = ShopMain.ECategories.Hats; category < ShopMain.ECategories.Max; ++category)
        {
            HubContext.Button(category + "Tab", panel, closetObject);
        }
        closet.m_CategoryLabel = Add<UILabel>(Obj("ClosetCategoryLabel", panel));

        DragPanelContentManager content = Add<DragPanelContentManager>(mainObject);
        content.m_ContentBasedOn = GameObject.Find("ShopMain").GetComponent<DragPanelContentManager>();
        HubShop.Items(content, panel, "Closet");
        UIAtlas atlas = GameObject.Find("ShopAtlas").GetComponent<UIAtlas>();
        content.ItemPrefab = Prefab("ClosetItem", go =>
        {
            Add<BoxCollider>(go);
            Add<ClosetItem>(go);
            Add<DragDropItem>(go);
            Add<UILabel>(Obj("LockedLabel", go));
            Add<UISprite>(Obj("LockedLabelBackground", go));
            Add<UISprite>(Obj("LockedLabelIcon", go)).spriteName = "Coin";
            Add<UISprite>(Obj("Thumbnail", go)).atlas = atlas;
            Add<UISprite>(Obj("Outline", go));
            Add<UISprite>(Obj("EquipedOutline", go));
        });

        GameObject confirm = hub.Group("PurchaseConfirmation");
        Replace(Obj("PurchaseCostLabel", confirm), closet, ShopItemInfoReplace.ShopItemInfoType.Cost);
        Replace(Obj("PurchaseDescriptionLabel", confirm), closet, ShopItemInfoReplace.ShopItemInfoType.PurchaseDescription);
        Replace(HubContext.Button("YesButton", confirm, mainObject, "MESSAGE_PurchaseConfirm"), closet, ShopItemInfoReplace.ShopItemInfoType.PurchaseYes);
        Replace(HubContext.Button("NoButton", confirm, mainObject, "MESSAGE_PurchaseCancel"), closet, ShopItemInfoReplace.ShopItemInfoType.PurchaseNo);
        GameObject noFunds = hub.Group("PurchaseNotEnoughCredits");
        Replace(Obj("NoFundsDescriptionLabel", noFunds), closet, ShopItemInfoReplace.ShopItemInfoType.NoFundsDescription);
        Replace(HubContext.Button("ContinueButton", noFunds, mainObject, "MESSAGE_PurchaseCancel"), closet, ShopItemInfoReplace.ShopItemInfoType.NoFundsContinue);

        hub.ChildController.AddState("Happy", 2f).When("Happy");
        hub.ChildController.AddState("Sad", 2f).When("Sad");
        foreach (CharacterChooser.CharacterChoice choice in hub.Managers.GetComponent<CharacterChooser>().m_Choices)
        {
            Wardrobe(choice.m_ChooserPrefab, choice.m_Name);
            Wardrobe(choice.m_CharacterPrefab.GetComponent<Pet>().m_ModelPrefab, choice.m_Name);
        }
        foreach (string uid in kWearables)
        {
            EngineHost.RegisterResource(uid, Prefab(uid, go =>
            {
                SkinnedMeshRenderer mesh = Add<SkinnedMeshRenderer>(Obj(uid + "_Mesh", go));
                mesh.sharedMesh = new Mesh { name = uid };
                mesh.sharedMaterial = new Material((Shader)null) { name = uid };
            }));
        }
    }

    static void Replace(GameObject go, ClosetMain closet, ShopItemInfoReplace.ShopItemInfoType type)
    {
        Add<UILabel>(go);
        ShopItemInfoReplace replace = Add<ShopItemInfoReplace>(go);
        replace.m_ClosetObject = closet;
        replace.m_InfoType = type;
    }

    /// <summary>A child's wearable slots under its model (a prefab asset): the hat and accessories meshes and the
    /// body, whose materials are named after the slots that change texture.</summary>
    static void Wardrobe(GameObject model, string name)
    {
        bool prefabMode = EngineHost.PrefabMode;
        EngineHost.PrefabMode = true;
        Add<SkinnedMeshRenderer>(Obj(name + "_Hat_Mesh", model));
        Add<SkinnedMeshRenderer>(Obj(name + "_Accessories_Mesh", model));
        Add<SkinnedMeshRenderer>(Obj(name + "_Body_Mesh", model)).sharedMaterials = System.Array.ConvertAll(
            new[] { "UpperClothes", "LowerClothes", "Shoes" }, slot => new Material((Shader)null) { name = name + "_" + slot });
        EngineHost.PrefabMode = prefabMode;
    }
}
