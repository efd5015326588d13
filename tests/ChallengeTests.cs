/*
 * Drives the game through scripted runs and checks challenges: progress as the mean of each
 * challenge's requirements, the toasts and screen rows that report it, the rewards and chase
 * unlock paid on completion, and the time format of progress strings. Player prefs written before
 * a run set the starting state. Later runs in the same test start from what the earlier ones
 * saved, so the first test's three runs must stay in order.
 */
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>Challenges: tracked progress, rewards, toasts, the challenges screen and the chase lock they lift.</summary>
public class ChallengeTests : TestGame
{
    /// <summary>
    /// Format string for reaching the hub with one child chosen: {0} takes the character name, so
    /// "Max" makes it tap MaxChooser(Clone).
    /// </summary>
    const string kChoose = "wait 9\ntap {0}Chooser(Clone)\nwait 8\n";

    static ChallengeObject Challenge(string key) { return GameChallenges.instance.FindByKey(key); }

    [Fact]
    public void MeetingBothFriendsCompletesTheChallengeAndPaysItsRewardsForGood()
    {
        // Only TutorialState is saved, so the run starts with no friends made and the chase still
        // locked.
        File.WriteAllText(Path.Combine(m_Folder, "playerprefs.json"), "{\"int\": {\"TutorialState\": 3}, \"float\": {}, \"string\": {}}");
        // Choosing Max makes one of the two friends, so the friends challenge stands at half and
        // tapping the chase shows the locked group.
        string[] lines = Run(string.Format(kChoose, "Max") + "tap Minigame_Chase\nwait 1\nquit\n");
        Line(lines, "Toast: Nearly there! Make friends with Max and Rosie");
        Assert.Equal(0.5f, Challenge("Chall_Friends").progress);
        Line(lines, "SwitchToGroup : 'ChallengeLocked'");

        // This run starts from the first run's save, so choosing Rosie makes the second friend and
        // completes the challenge.
        lines = Run(string.Format(kChoose, "Rosie") + "click ChallengesButton\nwait 1\nshow ChallengesTable\ntap Minigame_Chase\nwait 1\nquit\n");
        int chosen = Line(lines, "Chosen Character : RosieChooser(Clone)");
        Assert.True(chosen < Line(lines, "achievement unlocked DecisionsDecisions"));
        Assert.True(chosen < Line(lines, "Credit 50"));
        Assert.True(chosen < Line(lines, "Unlocked ChaseUnlocked"));
        // The completion toast waits for the Roaming group, and the next challenge's toast follows
        // it.
        Assert.True(Line(lines, "SwitchToGroup : 'Roaming'") <= Line(lines, "Toast: Challenge complete! Make friends with Max and Rosie"));
        Assert.True(Line(lines, "Toast: Challenge complete!") < Line(lines, "Toast: Nearly there! Play with a friend five times"));
        Line(lines, "ChallengeRow(Clone): \"Make friends with Max and Rosie\" \"Complete!\"");
        Line(lines, "ChallengeRow(Clone): \"Play with a friend five times\" \"2/5\" \"100\"");
        Assert.True(GameObject.Find("Celebration").GetComponent<ParticleSystem>().isPlaying);
        Line(lines, "SwitchToGroup : 'InspectMinigame_Chase'");

        // A plain restart checks that the reward was saved and not paid again: credit stays at 50
        // rather than 100.
        lines = Run("wait 9\nquit\n");
        Line(lines, "Credit 50");
        Assert.Equal(1f, Challenge("Chall_Friends").progress);
        Assert.Equal(1, PlayerStats.Instance.GetTrackedData("FriendsDone").value);
        Assert.Equal(50, GameCredit.Instance.InGameCredit);
        Assert.True(PlayerStats.Instance.ChaseUnlocked);
    }

    [Fact]
    public void ProgressIsTheMeanOfTheRequirementsAndHiddenChallengesStayOutOfTheTotal()
    {
        // The run only loads the game; the tracked values below are then set by hand.
        Run("wait 9\nquit\n");
        PlayerStats.Instance.GetTrackedData("BathingDone").value = 1;
        PlayerStats.Instance.GetTrackedData("SwattingDone").value = 4;
        PlayerStats.Instance.GetTrackedData("ChoseMax").value = 7;
        // Two of the three requirements are met, giving 2/3; the progress string counts met
        // requirements against all of them.
        Assert.Equal(2f / 3f, Challenge("Chall_Chores").progress);
        Assert.Equal("2/3", Challenge("Chall_Chores").GetProgressString());
        Assert.Equal("5/5", Challenge("Chall_Visits").GetProgressString());
        // The mean of the four counted challenges' progress; Chall_Rated is not among them, so
        // completing it below leaves the total unchanged.
        float total = (0.5f + 1f + 0f + 2f / 3f) / 4f;
        Assert.Equal(total, GameChallenges.instance.GetTotalCompletion(), 5);

        PlayerStats.Instance.GetTrackedData("RatedGame").value = 1;
        Assert.Equal(1f, Challenge("Chall_Rated").progress);
        Assert.Equal(total, GameChallenges.instance.GetTotalCompletion(), 5);
    }

    [Theory]
    [InlineData(30, 45, "30s/45s")]
    [InlineData(119, 600, "2mins/10mins")]
    [InlineData(5400, 10800, "2hrs/3hrs")]
    public void TimeChallengesShowSecondsMinutesOrHours(int seconds, int target, string text)
    {
        // The run loads PlayerStats first; the tracker and a one-requirement Time challenge are
        // then built in memory.
        Run("wait 9\nquit\n");
        var tracker = ScriptableObject.CreateInstance<TrackingInfo>();
        tracker.m_Key = "TimePlayed";
        var challenge = ScriptableObject.CreateInstance<ChallengeObject>();
        challenge.m_Requirements = new[] { new ChallengeObject.RewardRequirement { m_Items = new[] { tracker }, m_RequiredValue = target, m_Type = ChallengeObject.EType.Time } };
        // Values round to whole units of the unit shown: 119 s is 1.98 min and shows as 2mins, and
        // 5400 s is 1.5 h and shows as 2hrs.
        PlayerStats.Instance.GetTrackedData(tracker).value = seconds;
        Assert.Equal(text, challenge.GetProgressString());
    }
}
