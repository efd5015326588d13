/*
 * Drives the game through text scripts passed to Run, then checks the log lines Run returns and
 * the state left in singletons such as PlayerStats, PlayerLevel, GameCredit and GUIController.
 * Line finds a logged line's position, so comparing two results checks which line came first. The
 * first two tests share kBath to reach the bath chore, then either scrub or quit, and Step then
 * advances EngineHost one frame at a time to watch the animations finish. The level test seeds
 * playerprefs.json in m_Folder before its run and then calls AwardFeed directly.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The bath chore, its end, happiness and awards, and the level table they rest on.</summary>
public class BathTests : TestGame
{
    /// <summary>
    /// Waits between actions are in seconds: the script picks MaxChooser(Clone), taps the bath
    /// chore and presses UseButton, leaving the chore ready to scrub.
    /// </summary>
    const string kBath = "wait 9\ntap MaxChooser(Clone)\nwait 8\ntap Chore_Bath\nwait 3\nclick UseButton\nwait 4\n";
    /// <summary>
    /// One scrub is a 2.5-second drag from the bear's head to its belly plus a pause; the first
    /// test uses three and expects the Shower, Lather and Rinse steps to finish in that order.
    /// </summary>
    const string kScrub = "drag BigBear_Head BigBear_Belly 2.5\nwait 1.5\n";

    /// <summary>
    /// Each frame is one EngineHost.Step, so the tests can watch state change after the script's
    /// final quit.
    /// </summary>
    static void Step(int frames) { for (int i = 0; i < frames; ++i) EngineHost.Step(); }

    [Fact]
    public void ScrubbingWithEachToolWashesTheBearAndPaysHappinessAwardsAndTheTracker()
    {
        // Three scrubs, then four more seconds for the end of the chore before quitting.
        string[] lines = Run(kBath + kScrub + kScrub + kScrub + "wait 4\nquit\n");

        int rinse = Line(lines, "Bath step Rinse done");
        Assert.True(Line(lines, "Bath step Shower done") < Line(lines, "Bath step Lather done") && Line(lines, "Bath step Lather done") < rinse);
        int good = Line(lines, "Bear pose GoodChore");
        Assert.True(Line(lines, "Bear pose BearShake") > good);
        int awards = Line(lines, "Awards: Medium: +10 credit, +25 XP");
        // The Medium award comes only after the good-chore pose, and the happiness bar moves only
        // after the award.
        Assert.True(rinse <= good && good < awards && Line(lines, "Happiness bar 0.25") > awards);
        // Starting from nothing, the Medium award's +25 XP and +10 credit give exactly XP 25 and
        // credit 10.
        Assert.True(Line(lines, "Level 1, XP 25, credit 10") > good);
        Assert.Contains(lines[good..], l => l.Contains("Camera at HubTarget"));
        Assert.Equal("Roaming", GUIController.ActiveGroup.m_Name);
        // The happiness saved in player prefs is 25, while the bar's logged value for the same
        // state is 0.25.
        Assert.Equal(25f, PlayerPrefs.GetFloat("Happiness"));
        Assert.Equal(1, PlayerStats.Instance.GetTrackedData("BathingDone").value);
        // Each step's vanish effect takes the place of the one before.
        Assert.True(GameObject.Find("ShowerVanish(Clone)") == null && GameObject.Find("LatherVanish(Clone)") == null);
        Assert.NotNull(GameObject.Find("RinseVanish(Clone)"));

        // A second run that only reaches the hub must log the same level line and happiness bar,
        // so the first run's results were kept between runs.
        lines = Run("wait 9\ntap MaxChooser(Clone)\nwait 8\nquit\n");
        Line(lines, "Level 1, XP 25, credit 10");
        Line(lines, "Happiness bar 0.25");
    }

    [Fact]
    public void AToolSpraysAndSoundsWhileScrubbingAndQuittingEarlyGivesBadChoreAndTheMinimumPay()
    {
        // A one-second drag leaves the chore partway through the shower step when the script
        // quits, so the tool is still in use.
        Run(kBath + "drag BigBear_Head BigBear_Belly 1\nquit\n");
        GameObject tool = GameObject.Find("ShowerHead(Clone)");
        Assert.True(tool.GetComponentInChildren<ParticleSystem>().isPlaying);
        Assert.True(tool.GetComponent<AudioSource>().isPlaying);
        // The tool sits by the finger's tool widget, though the chore's object is away from the world's origin.
        Vector3 widget = GameObject.Find("ShowerTool").transform.localPosition / Object.FindObjectOfType<UIRoot>().pixelSizeAdjustment;
        Assert.True(((Vector2)widget - (Vector2)Camera.main.WorldToScreenPoint(tool.transform.position)).magnitude < 10f);

        // Leaving through the back button before the steps are done is what gives the BadChore
        // pose.
        UICamera.Click(GameObject.Find("ChoreBackButton"));
        Step(10);
        Assert.True(PetManager.MainPet.GetAnimator.GetCurrentAnimatorStateInfo(0).IsName("BadChore"));
        Assert.Null(GameObject.Find("ShowerHead(Clone)"));
        // Waits at most 80 frames for the bear to reach its shake animation before checking the
        // shake-water particles.
        for (int i = 0; i < 80 && !PetManager.MainPet.GetAnimator.GetCurrentAnimatorStateInfo(0).IsName("BearShake"); ++i)
        {
            Step(1);
        }
        Assert.True(GameObject.Find("ShakeWater").GetComponent<ParticleSystem>().isPlaying);
        Step(20);
        Assert.Equal("Roaming", GUIController.ActiveGroup.m_Name);
        // The chore cut short adds no happiness and no tracked bath, yet credit 10 and XP 25 were
        // still paid.
        Assert.Equal(0f, PlayerStats.Instance.ActualHappiness);
        Assert.Equal(0, PlayerStats.Instance.GetTrackedData("BathingDone").value);
        Assert.Equal(10, GameCredit.Instance.InGameCredit);
        Assert.Equal(25, PlayerLevel.Instance.XP);
    }

    /// <summary>
    /// Collects each level passed to MSG_OnLevelChange; the test puts it in PlayerLevel.m_Listeners
    /// so the level change can be seen.
    /// </summary>
    public class LevelListener : MonoBehaviour
    {
        public List<int> m_Levels = new List<int>();
        void MSG_OnLevelChange(int p_Level) { m_Levels.Add(p_Level); }
    }

    [Fact]
    public void XPPastTheLevelRollsIntoTheNextWhoseAwardsAndInheritedCapsThenApply()
    {
        // Seeds the save with level 1 and 90 XP before the game starts; no credit is stored.
        File.WriteAllText(Path.Combine(m_Folder, "playerprefs.json"), "{\"int\": {\"Level\": 1, \"XP\": 90}, \"float\": {}, \"string\": {}}");
        Run("wait 9\nquit\n");
        LevelListener listener = new GameObject("LevelListener").AddComponent<LevelListener>();
        PlayerLevel.Instance.m_Listeners = new[] { listener.gameObject };
        var large = new List<C_AwardInfo.C_AwardDef> { new C_AwardInfo.C_AwardDef { m_Type = C_AwardInfo.EAwardType.Large } };

        // The second Large award takes XP from 40 to 140, so one Large award is 100 XP; 90 + 100 =
        // 190 becomes level 2 with 40, so level 1 holds 150.
        AwardFeed.instance.AddAwards(large, 0f, null);
        Assert.Equal(2, PlayerLevel.Instance.Level);
        Assert.Equal(40, PlayerLevel.Instance.XP);
        Assert.Equal(new[] { 2 }, listener.m_Levels);
        // After the second award the XP stays at level 2 and the credit reaches 60 from the two
        // Large awards.
        AwardFeed.instance.AddAwards(large, 0f, null);
        Assert.Equal(140, PlayerLevel.Instance.XP);
        Assert.Equal(60, GameCredit.Instance.InGameCredit);
        // Level 2's Swatting use cap is expected to be 0.5, the cap this test's name says is
        // inherited.
        Assert.Equal(0.5f, PlayerLevel.GetCurrentLevelData().GetUseCap(ChoreObjectInfo.EChoreType.Swatting));
    }
}
