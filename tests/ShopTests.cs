/*
 * Exercises the shop from the hub: entering it, buying with in-game credit, refusing a purchase
 * for low credit or a locked item, reading the items file into item info and categories, and
 * showing new-item badges after a level change. Each test seeds prefs with Prefs, runs a script
 * that opens the shop through kOpenShop, and then checks the logged lines and the static ShopMain
 * state. ShopMain keeps statics that outlive a run, so the constructor and every second run within
 * one test call ResetShop first. Item reaches objects that are inactive, which GameObject.Find
 * cannot return.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The shop: browsing its items and buying one with in-game credit.</summary>
public class ShopTests : TestGame
{
    /// <summary>
    /// Picks the other character, taps the shop, confirms with UseButton and waits for the move
    /// inside.
    /// </summary>
    const string kOpenShop = "wait 9\ntap MaxChooser(Clone)\nwait 8\ntap Shop\nwait 3\nclick UseButton\nwait 5\n";
    /// <summary>
    /// Grid entries are clicked and matched by their full object name, written exactly as here.
    /// </summary>
    const string kBeret = "Item [000002 000050 Beret]";

    /// <summary>
    /// xUnit builds a new instance for every test, so every test starts from reset shop statics.
    /// </summary>
    public ShopTests() { ResetShop(); }

    /// <summary>The shop's statics as a new process has them: the engine's reset drops a run's objects without their OnDestroy.</summary>
    internal static void ResetShop()
    {
        ((List<IShopStateChangeListener>)typeof(ShopMain).GetField("m_StateChangeListeners", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        // Function and category go back to no function and the accessories tab.
        ShopMain.FunctionState = ShopMain.EFunctions.None;
        ShopMain.CategoryState = ShopMain.ECategories.Accessories;
    }

    /// <summary>
    /// Writes a prefs file with only the given int entries. The ints argument is pasted raw between
    /// the braces, so it must already be valid JSON members.
    /// </summary>
    void Prefs(string ints) { File.WriteAllText(Path.Combine(m_Folder, "playerprefs.json"), "{\"int\": {" + ints + "}, \"float\": {}, \"string\": {}}"); }

    /// <summary>A scene object by name, inactive ones too.</summary>
    internal static GameObject Item(string name) { return System.Linq.Enumerable.First(EngineHost.SceneObjects, go => go.name == name); }

    [Fact]
    public void BuyingAnItemTakesItsCostAndItStaysBought()
    {
        Prefs("\"InGameCredit\": 100");
        string[] lines = Run(kOpenShop + "show Music\nclick " + kBeret + "\nclick ConfirmButton\nshow CreditLabel\nshow ShopGrid\nquit\n");

        // The GUI switches to the Shop group before the camera reaches the shop's inside target.
        Assert.True(Line(lines, "SwitchToGroup : 'Shop'") < Line(lines, "Camera at ShopInsideTarget"));
        Line(lines, "Music: active ShopMusic playing");
        // The child stands within half a unit of the shop's marker.
        Assert.True(Vector3.Distance(GameObject.Find("ShopChildMarker").transform.position, GameObject.FindWithTag("Child").transform.position) < 0.5f);
        Assert.True(Line(lines, "PopupEnsurePurchase shown") < Line(lines, "PopupEnsurePurchase hidden"));
        // Buying the beret leaves 50 of the 100 credits, and its grid label reads Bought.
        Line(lines, "CreditLabel: active \"Credits: 50\"");
        Line(lines, kBeret + ": \"Bought\"");
        Assert.Equal(50, GameCredit.Instance.InGameCredit);
        // The purchase is stored under the item's id followed by Purchased, here Hat_RedPurchased.
        Assert.Equal(1, PlayerStats.Instance.GetTrackedData("Hat_RedPurchased").value);

        ResetShop();
        lines = Run(kOpenShop + "show ShopGrid\nshow CreditLabel\nclick QuitButton\nwait 3\nshow Music\nquit\n");
        Line(lines, kBeret + ": \"Bought\"");
        Line(lines, "CreditLabel: active \"Credits: 50\"");
        // Quitting switches to Roaming on the very next line, and the camera reaches HubTarget
        // only after the click.
        int quit = Line(lines, "> click QuitButton");
        Assert.Contains("SwitchToGroup : 'Roaming'", lines[quit + 1]);
        Assert.True(System.Array.FindIndex(lines, quit, l => l.Contains("Camera at HubTarget")) > quit);
        Line(lines, "Music: active HubMusic playing");
    }

    [Fact]
    public void TooLittleCreditOrALockedItemBuysNothingAndGiftingAsksToSignUp()
    {
        Prefs("\"InGameCredit\": 100");
        // The script tries, in order: the Crown with too little credit, then cancel; the locked
        // Top Hat; the Scarf from the accessories tab; and the Scarf again on the gifting tab.
        string[] lines = Run(kOpenShop + "click Item [000003 000500 Crown]\nclick ConfirmButton\nclick CancelButton\nclick Item [000004 000080 Top Hat]\n"
            + "click AccessoriesTab\nclick Item [000001 000030 Scarf]\nclick ConfirmButton\nclick GiftingTab\nclick Item [000001 000030 Scarf]\nquit\n");

        // The no-funds popup opens just after the confirm popup hides, and it hides two lines
        // later at the cancel.
        int noFunds = Line(lines, "PopupNoFunds shown");
        Assert.Contains("PopupEnsurePurchase hidden", lines[noFunds - 1]);
        Assert.Contains("PopupNoFunds hidden", lines[noFunds + 2]);
        Assert.False(ShopMain.GetItemInfo("Hat_Crown").m_Purchased);
        // Clicking the locked Top Hat logs nothing, so the next line is already the following
        // command.
        Assert.StartsWith("> click AccessoriesTab", lines[Line(lines, "> click Item [000004") + 1]);
        Assert.False(ShopMain.GetItemInfo("Hat_Top").m_Purchased);
        Assert.True(ShopMain.GetItemInfo("Acc_Scarf").m_Purchased);
        // Only the Scarf was bought: 100 minus its cost leaves 70.
        Assert.Equal(70, GameCredit.Instance.InGameCredit);
        Assert.Contains("PopupSignUp shown", lines[Line(lines, "> click GiftingTab") + 2]);
    }

    [Fact]
    public void TheItemsFileIsReadIntoStatesAndCategoriesAndALinkedManagerSaves()
    {
        // Only the Shorts are saved as bought.
        Prefs("\"Lower_ShortsPurchased\": 1");
        string[] lines = Run(kOpenShop + "show ShopGrid\nclick LowerClothesTab\nshow ShopGrid\nquit\n");

        // The Cap reads Bought with no saved pref.
        Line(lines, "Item [000001 000000 Cap]: \"Bought\"");
        // The Top Hat needs level 2, and its collider is disabled so that taps do not reach it.
        Line(lines, "Item [000004 000080 Top Hat]: \"Reach level 2\"");
        // The Scarf's line must equal this exactly, with nothing after the colon.
        Assert.Contains("  Item [000001 000030 Scarf]:", lines);
        Assert.False(Item("Item [000004 000080 Top Hat]").GetComponent<Collider>().enabled);
        Line(lines, "Item [000001 000040 Shorts]: \"Bought\"");
        ShopItem.ShopItemInfo bow = ShopMain.GetItemInfo("Acc_Bow");
        // The fields are compared as one array, so a single assert covers the bow's type, cost,
        // level, owner, inspected flag and sprite offset.
        Assert.Equal(new object[] { ShopMain.ECategories.Accessories, 20, 1, "Rosie", true, new Vector2(0f, 4f) },
            new object[] { bow.m_Type, bow.m_Cost, bow.m_LevelRequirement, bow.m_Owner, bow.m_InspectedPrePurchase, bow.m_SpriteOffset });
        ShopItem.ShopItemInfo shorts = ShopMain.GetItemInfo("Lower_Shorts");
        Assert.Equal(new object[] { "Shorts_Tex", 128 / 255f, 1f }, new object[] { shorts.m_TextureReplace, shorts.m_ColourTint.r, shorts.m_ColourTint.g });
        Assert.Equal(1.5f, ShopMain.GetItemInfo("Acc_Scarf").m_SpriteScale);

        // A manager linked through m_ContentBasedOn saves the shop's item info. Marking the bow
        // purchased in memory and then calling Save writes Acc_BowPurchased as 1.
        DragPanelContentManager linked = new GameObject("Linked").AddComponent<DragPanelContentManager>();
        linked.m_ContentBasedOn = GameObject.Find("ShopMain").GetComponent<DragPanelContentManager>();
        bow.m_Purchased = true;
        linked.Save();
        Assert.Equal(1, PlayerPrefs.GetInt("Acc_BowPurchased"));
    }

    [Fact]
    public void UsingAShopWithNoCameraTargetOpensItWhereTheCameraIs()
    {
        // The script stops before UseButton, so the camera target can be cleared first.
        Run("wait 9\ntap MaxChooser(Clone)\nwait 8\ntap Shop\nwait 3\nquit\n");
        GameObject.Find("ShopMain").GetComponent<ShopMain>().m_UsableCameraTarget = null;
        // The click is sent directly, and the shop state becomes Shopping at once even with no
        // target to move to.
        UICamera.Click(GameObject.Find("UseButton"));
        Assert.Equal(ShopMain.EFunctions.Shopping, ShopMain.FunctionState);
    }

    [Fact]
    public void ALevelChangeShowsTheNewItemsBadges()
    {
        // Both level-1 items are saved as inspected, so at start the plain icon shows and the
        // new-items icon does not.
        Prefs("\"Hat_RedInspectedPrePurchase\": 1, \"Lower_ShortsInspectedPrePurchase\": 1");
        Run("wait 9\nquit\n");
        Assert.True(Item("ShopIcon").activeSelf && !Item("ShopNewIcon").activeSelf);

        // Reaching level 2 unlocks the Top Hat, which has not been inspected, so the icons swap
        // straight away.
        PlayerLevel.Instance.Level = 2;
        Assert.True(!Item("ShopIcon").activeSelf && Item("ShopNewIcon").activeSelf);
        // Setting the state to Shopping directly is enough for the Top Hat entry to show its
        // new-item marker.
        ShopMain.FunctionState = ShopMain.EFunctions.Shopping;
        Assert.True(Item("Item [000004 000080 Top Hat]").transform.Find("NewItemNotification").gameObject.activeSelf);
    }
}
