/*
 * Plays the bee-swatting chore through drag commands and checks its log. Dropping the swatter onto
 * SwatVolume starts the chore, each drag over the bees toward BeeExit swats one area, and the
 * third area ends it with the good pose, awards and a return to Roaming. kSwat opens the chore,
 * kDrop places the swatter and kSwatArea is one swatting drag. The second test shows that a drag
 * away from the bees does nothing and that a shorter drag over them bursts particles without
 * lowering the count.
 */
using UnityEngine;
using Xunit;

/// <summary>The bee-swatting chore: the swatter dropped in, the areas swatted, and a drag that misses.</summary>
public class SwatTests : TestGame
{
    const string kSwat = "wait 9\ntap MaxChooser(Clone)\nwait 8\ntap Chore_Swat\nwait 3\nclick UseButton\nwait 3\n";
    const string kDrop = "drag Swatter SwatVolume 1\nwait 3\n";
    const string kSwatArea = "drag AngryBees(Clone) BeeExit 1.5\nwait 1.5\n";

    [Fact]
    public void TheDroppedSwatterStartsItAndSwattingEveryAreaEndsWithTheGoodStandingPose()
    {
        string[] lines = Run(kSwat + kDrop + kSwatArea + kSwatArea + kSwatArea + "wait 3\nquit\n");

        // The count starts at 30 on the head and drops to 25 and then 20, and there are three Bees
        // on lines in all.
        int first = Line(lines, "Bees on BigBear_Head (30 bees)");
        Assert.True(Line(lines, "SwitchToGroup : 'PrepSwattingChore'") < Line(lines, "> drag Swatter") && Line(lines, "> drag Swatter") < first);
        Assert.True(Line(lines, "Honey face on") > first && Line(lines, "Bear pose StandHindIdle") > first);
        Assert.True(Line(lines, "(25 bees)") < Line(lines, "(20 bees)") && Line(lines, "(20 bees)") < Line(lines, "Bees all swatted"));
        Assert.Equal(3, System.Array.FindAll(lines, l => l.Contains("Bees on")).Length);
        int good = Line(lines, "Bear pose StandGoodChore");
        // The honey face goes off at or before the good pose, and the pose comes before the
        // awards.
        Assert.True(Line(lines, "Honey face off") <= good && good < Line(lines, "Awards: Large: +20 credit, +50 XP"));
        Assert.True(Line(lines, "Happiness bar 0.25") > good);
        Assert.Equal("Roaming", GUIController.ActiveGroup.m_Name);
        Assert.Equal(1, PlayerStats.Instance.GetTrackedData("SwattingDone").value);
        Assert.Null(GameObject.Find("AngryBees(Clone)"));
    }

    [Fact]
    public void ADragAwayFromTheBeesSwatsNothingAndOneOverThemBurstsThemOut()
    {
        // A drag from bottom to belly never crosses the bees, so the count stays and the burst
        // particles stay stopped.
        string[] lines = Run(kSwat + kDrop + "drag BigBear_Bottom BigBear_Belly 1\nwait 1\nquit\n");
        Assert.DoesNotContain(lines, l => l.Contains("(25 bees)"));
        Assert.True(GameObject.Find("SwattedBees(Clone)").GetComponent<ParticleSystem>().isStopped);

        // A 0.5-second drag over the bees plays the burst but does not lower the count, unlike the
        // 1.5-second drag in kSwatArea.
        lines = Run(kSwat + kDrop + "drag AngryBees(Clone) BeeExit 0.5\nquit\n");
        Assert.DoesNotContain(lines, l => l.Contains("(25 bees)"));
        Assert.False(GameObject.Find("SwattedBees(Clone)").GetComponent<ParticleSystem>().isStopped);

        // The swatter sits by the finger's tool widget, though the chore's object is away from the world's origin.
        Vector3 widget = GameObject.Find("SwatTool").transform.localPosition / Object.FindObjectOfType<UIRoot>().pixelSizeAdjustment;
        // Dividing by pixelSizeAdjustment turns the widget's UI position into screen pixels; the
        // swatter must sit within 10 pixels of it.
        Assert.True(((Vector2)widget - (Vector2)Camera.main.WorldToScreenPoint(GameObject.Find("FlySwatter(Clone)").transform.position)).magnitude < 10f);
    }
}
