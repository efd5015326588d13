/*
 * Walks the tutorial states from seeded prefs and scripted play: the welcome dialogue and its
 * hints, the cave refusing entry until the bear is happy, and the scarf dropped on the bear
 * finding it. Prefs pastes its int and float entries raw, so a test can start at 75 happiness or
 * at a saved tutorial state. kBath bathes the bear with three head-to-belly drags. From 75
 * happiness this fills the bar to 1, which moves the state to UnlockCave.
 */
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The tutorial: the welcome, the cave shut until the bear is happy, and finding the bear with the scarf.</summary>
public class TutorialTests : TestGame
{
    const string kBath = "tap Chore_Bath\nwait 3\nclick UseButton\nwait 4\ndrag BigBear_Head BigBear_Belly 2.5\nwait 1.5\ndrag BigBear_Head BigBear_Belly 2.5\nwait 1.5\ndrag BigBear_Head BigBear_Belly 2.5\nwait 4\n";

    void Prefs(string ints, string floats = "") { File.WriteAllText(Path.Combine(m_Folder, "playerprefs.json"), "{\"int\": {" + ints + "}, \"float\": {" + floats + "}, \"string\": {}}"); }

    [Fact]
    public void AHappyBearOpensTheCaveWhereTheScarfDroppedOnItFindsTheBear()
    {
        // Starting at 75 happiness, one bath is enough to fill the bar.
        Prefs("", "\"Happiness\": 75");
        string[] lines = Run("wait 9\ntap MaxChooser(Clone)\nwait 8\n" + kBath + "tap Chore_Cave\nwait 2\nshow Music\ndrag Scarf BigBear_Belly 1\nwait 1\nclick CaveDialogue\nwait 3\nquit\n");

        int unlock = Line(lines, "Tutorial state UnlockCave");
        // The state is Active before UnlockCave, and the bar reaches 1 no later than the unlock.
        Assert.True(Line(lines, "Tutorial state Active") < unlock && Line(lines, "Happiness bar 1") <= unlock);
        int cave = Line(lines, "Tutorial state CaveUnlocked");
        Assert.True(unlock < cave && cave < Line(lines, "SwitchToGroup : 'GiveBearScarf'"));
        Line(lines, "Music: active CaveMusic playing");
        // The achievement comes after the scarf drag and before the BearFound state and the scarf
        // being worn.
        int found = Line(lines, "GameServiceManager: achievement unlocked FindBear");
        Assert.True(Line(lines, "> drag Scarf") < found && found < Line(lines, "Tutorial state BearFound"));
        Assert.True(found < Line(lines, "Bear wears the scarf"));
        Assert.Contains(lines[Line(lines, "> click CaveDialogue")..], l => l.Contains("Camera at HubTarget"));
        Assert.Equal("Roaming", GUIController.ActiveGroup.m_Name);
        // BearFound is saved as 3, and happiness ends at 0.
        Assert.Equal(3, PlayerPrefs.GetInt("TutorialState"));
        Assert.Equal(0f, PlayerStats.Instance.ActualHappiness);

        // A restart reads BearFound back from prefs and puts the scarf on the bear again.
        lines = Run("wait 9\nquit\n");
        Line(lines, "ETutorialState : BearFound");
        Line(lines, "Bear wears the scarf");
    }

    [Fact]
    public void ThePressedWelcomePlaysItsHintsAndTheShutCaveIsRefusedWithItsLine()
    {
        string[] lines = Run("wait 9\ntap MaxChooser(Clone)\nwait 3\nclick TutorialDialogue\nwait 4\ntap Chore_Cave\nwait 1\nshow TutorialHintDialogueLabel\nquit\n");

        int press = Line(lines, "> click TutorialDialogue");
        Assert.True(press < Line(lines, "SwipeHint shown") && Line(lines, "SwipeHint shown") < Line(lines, "TapHint shown"));
        // Roaming is switched to on the line right after the tap hint.
        Assert.Contains("SwitchToGroup : 'Roaming'", lines[Line(lines, "TapHint shown") + 1]);
        Line(lines, "TutorialHintDialogueLabel: active \"The cave is dark and scary. Make the bear happy first!\"");
        // With the bear unhappy, tapping the cave shows the refusal line and never unlocks it or
        // moves the camera.
        Assert.DoesNotContain(lines, l => l.Contains("CaveUnlocked") || l.Contains("Camera at CaveTarget"));
    }

    [Fact]
    public void ACaveUnlockedSaveReloadsAsUnlockCaveAndAScarfDroppedAwayFromTheBearDoesNothing()
    {
        // A saved state of 2 is read back as UnlockCave, and entering the cave moves the camera
        // before the state advances.
        Prefs("\"TutorialState\": 2");
        // The scarf is dragged to the screen point 200,600, away from the bear.
        string[] lines = Run("wait 9\ntap MaxChooser(Clone)\nwait 8\ntap Chore_Cave\nwait 3\ndrag Scarf 200,600 1\nwait 1\nquit\n");

        Line(lines, "ETutorialState : UnlockCave");
        Assert.True(Line(lines, "Camera at CaveViewTarget") < Line(lines, "Tutorial state CaveUnlocked"));
        Assert.DoesNotContain(lines, l => l.Contains("FindBear") || l.Contains("BearFound"));
        // The scarf ends at this fixed position, and the bear is not found.
        Assert.Equal(new Vector3(0.7f, 0.4f, 12f), GameObject.Find("Scarf").transform.position);
    }
}
