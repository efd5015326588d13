/*
 * Opens the closet as Max and checks dressing: dropping items on the child, the purchase prompts
 * for unowned items, and what is saved and worn after a restart or a reset. Before each test the
 * constructor resets the shop and forces the Max category. Prefs writes the starting save, so each
 * test begins from known ownership, credit and equipped items. Later runs in a test read the save
 * left by earlier ones.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The closet: dressing the child, trying items on and buying them.</summary>
public class ClosetTests : TestGame
{
    /// <summary>
    /// From the start of the game to the closet opened as Max.
    /// </summary>
    const string kOpenCloset = "wait 9\ntap MaxChooser(Clone)\nwait 8\ntap Closet\nwait 3\nclick UseButton\nwait 6\n";
    /// <summary>
    /// Drags the scarf onto the child; the scarf is not owned, so this starts a purchase.
    /// </summary>
    const string kScarf = "drag (1)Item [000001 000030 Scarf] Max(Clone) 0.5\n";

    public ClosetTests()
    {
        ShopTests.ResetShop();
        ClosetMain.CategoryState = ShopMain.ECategories.Max;
    }

    void Prefs(string ints, string strings = "")
    {
        // Ints and strings are inserted as raw JSON members, so callers pass quoted keys and
        // values such as "\"InGameCredit\": 40".
        File.WriteAllText(Path.Combine(m_Folder, "playerprefs.json"), "{\"int\": {" + ints + "}, \"float\": {}, \"string\": {" + strings + "}}");
    }

    [Fact]
    public void AnOwnedHatDroppedOnTheChildIsWornSavedAndWornAfterARestart()
    {
        string[] lines = Run(kOpenCloset + "show ClosetCategoryLabel\ndrag (0)Item [000001 000000 Cap] Max(Clone) 0.5\nshow Max_Hat_Mesh\nclick QuitButton\nwait 3\nquit\n");

        // The camera moves inside the closet only after the pose wait and before the closet group
        // shows.
        Assert.True(Line(lines, "SwitchToGroup : 'ActivityWaitOnPose'") < Line(lines, "Camera at ClosetInsideTarget"));
        Assert.True(Line(lines, "Camera at ClosetInsideTarget") < Line(lines, "SwitchToGroup : 'ClosetBoy'"));
        Line(lines, "ClosetCategoryLabel: active \"Max's hats\"");
        Line(lines, "Max_Hat_Mesh: active mesh Hat_Cap");
        Assert.Equal("Hat_Cap", PlayerPrefs.GetString("Max_Equipped_Hats"));
        int quit = Line(lines, "> click QuitButton");
        // Quitting returns to Roaming on the very next printed line, and the camera reaches the
        // hub target later.
        Assert.Contains("SwitchToGroup : 'Roaming'", lines[quit + 1]);
        Assert.True(System.Array.FindIndex(lines, quit, l => l.Contains("Camera at HubTarget")) > quit);
        Assert.Equal(25f, PlayerStats.Instance.ActualHappiness);

        // The shop is reset again, so the restart finds the hat from the save alone.
        ShopTests.ResetShop();
        lines = Run("wait 9\nshow Max_Hat_Mesh\ntap MaxChooser(Clone)\nwait 8\nshow Max_Hat_Mesh\nquit\n");
        // The hat is on at the hub before any child is chosen and again after choosing Max.
        Assert.Equal(2, System.Array.FindAll(lines, l => l == "Max_Hat_Mesh: active mesh Hat_Cap").Length);
    }

    [Fact]
    public void AnItemTriedOnIsBoughtOnConfirmAndTakenOffOnCancelOrShortCredit()
    {
        // Starting credit is 40: the scarf's cost of 30 leaves 10, which is too little for the
        // crown.
        Prefs("\"InGameCredit\": 40");
        // The first scarf try is cancelled with No and the second confirmed with Yes; the crown
        // try reaches the short-credit prompt and is left with Continue.
        string[] lines = Run(kOpenCloset + "click AccessoriesTab\n" + kScarf + "show PurchaseCostLabel\nshow Max_Accessories_Mesh\nclick NoButton\nshow Max_Accessories_Mesh\n"
            + kScarf + "click YesButton\nclick HatsTab\ndrag (1)Item [000003 000500 Crown] Max(Clone) 0.5\nclick ContinueButton\nshow Max_Hat_Mesh\nquit\n");

        Assert.Contains("SwitchToGroup : 'PurchaseConfirmation'", lines[Line(lines, "> drag (1)Item [000001 000030 Scarf]") + 1]);
        Line(lines, "PurchaseCostLabel: active \"30\"");
        // Cancelling takes the tried scarf off again.
        Assert.True(Line(lines, "Max_Accessories_Mesh: active mesh Acc_Scarf") < Line(lines, "Max_Accessories_Mesh: active mesh none"));
        Assert.Equal(10, GameCredit.Instance.InGameCredit);
        Assert.True(ShopMain.GetItemInfo("Acc_Scarf").m_Purchased);
        Assert.Equal("Acc_Scarf", PlayerPrefs.GetString("Max_Equipped_Accessories"));
        Assert.Equal(150f, ShopTests.Item("(0)Item [000001 000030 Scarf]").transform.Find("Thumbnail").localScale.x);

        Assert.Contains("SwitchToGroup : 'PurchaseNotEnoughCredits'", lines[Line(lines, "> drag (1)Item [000003 000500 Crown]") + 1]);
        Line(lines, "Max_Hat_Mesh: active mesh none");
        Assert.False(ShopMain.GetItemInfo("Hat_Crown").m_Purchased);
        // A slot with nothing equipped is saved as the text "null".
        Assert.Equal("null", PlayerPrefs.GetString("Max_Equipped_Hats"));
    }

    [Fact]
    public void ACharacterWithAnEmptySlotWearsTheLaterOnesAndResetTakesAllOff()
    {
        // Hat, top and scarf are equipped in the save, but only the scarf is marked as bought.
        Prefs("\"Acc_ScarfPurchased\": 1", "\"Max_Equipped_Hats\": \"Hat_Cap\", \"Max_Equipped_UpperClothes\": \"Upper_Tee\", \"Max_Equipped_Accessories\": \"Acc_Scarf\"");
        // The closet script's own leading wait is cut off because this script already starts with
        // one.
        string[] lines = Run("wait 9\nshow Max_Accessories_Mesh\n" + kOpenCloset.Substring("wait 9\n".Length) + "click ResetButton\nshow Max_Hat_Mesh\nshow Max_Accessories_Mesh\nquit\n");

        Assert.Contains("Max_Accessories_Mesh: active mesh Acc_Scarf", lines[Line(lines, "> show Max_Accessories_Mesh") + 1]);
        int reset = Line(lines, "> click ResetButton");
        // Each show echoes its command line first, so the two results sit two and four lines after
        // the reset.
        Assert.Equal(new[] { "Max_Hat_Mesh: active mesh none", "Max_Accessories_Mesh: active mesh none" }, new[] { lines[reset + 2], lines[reset + 4] });
        Assert.Equal(new[] { "null", "null", "null" }, new[] { "Hats", "UpperClothes", "Accessories" }.Select(slot => PlayerPrefs.GetString("Max_Equipped_" + slot)));
    }
}
