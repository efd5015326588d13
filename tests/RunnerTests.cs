/*
 * Plays the orbit runner through the minigame shell and checks the order of a run's events, pause,
 * restart, score multiplier and invincibility timing, a lane swipe during a jump, the order of
 * pattern rows, the white fade, and loading a pattern file. Tests start with kRunning through Run
 * and then step the live RunnerMain frame by frame. Alive gathers the collectables currently alive
 * under the runtime pool, so spawns can be counted or followed from frame to frame.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The minigame shell through the orbit runner: a run from the hub, pause, restart, modifiers, swipes, patterns and the white fade.</summary>
public class RunnerTests : TestGame
{
    /// <summary>From the start to a running game (the run starts about four seconds after play).</summary>
    const string kRunning = "wait 9\ntap MaxChooser(Clone)\nwait 8\ntap Minigame_Runner\nwait 2\nclick PlayButton\nwait 5\n";

    static RunnerMain Runner { get { return GameObject.Find("Runner").GetComponent<RunnerMain>(); } }

    static void Step(int frames) { for (int i = 0; i < frames; ++i) EngineHost.Step(); }

    [Fact]
    public void ARunScoresRewardsEndsInACrashAndKeepsTheHighScore()
    {
        // One swipe left, then 12 seconds for the crash that ends the run.
        string[] lines = Run(kRunning + "show Music\nswipe left\nwait 12\nquit\n");

        int[] order =
        {
            Line(lines, "> click PlayButton"), Line(lines, "RunnerBear plays Bear_Intro"), Line(lines, "Camera at RunnerTarget"),
            Line(lines, "White fade Full"), Line(lines, "SwitchToGroup : 'Minigame_RunnerInstructions'"), Line(lines, "White fade FadingOut"),
            Line(lines, "SwitchToGroup : 'Minigame_RunnerGame'"), Line(lines, "Minigame_Runner score 1"), Line(lines, "Minigame_Runner score 2"),
            Line(lines, "RunnerBear plays Bear_Crash"), Line(lines, "SwitchToGroup : 'Minigame_RunnerGameOver'"), Line(lines, "Score panel: 2"),
        };
        for (int i = 1; i < order.Length; ++i)
        {
            Assert.True(order[i - 1] < order[i], "out of order: " + lines[order[i]]);
        }
        // Only checks that the music line appears; the index is not used.
        Line(lines, "Music: active RunnerMusic playing");
        Assert.DoesNotContain(lines, l => l.Contains("score 3") || l.Contains("Exception"));

        // A new run that stops at the menu must show the high score of 2 kept from the run above.
        lines = Run("wait 9\ntap MaxChooser(Clone)\nwait 8\ntap Minigame_Runner\nwait 2\nshow Minigame_RunnerHighScoreLabel\nquit\n");
        Line(lines, "Minigame_RunnerHighScoreLabel: active \"High score: 2\"");
    }

    [Fact]
    public void APauseStopsTheWorldTheTimeAndTheSpawningUntilLeft()
    {
        // Two seconds into the run, then paused; the drum rotation, play time and alive count are
        // captured and must not change over 60 frames.
        Run(kRunning + "wait 2\nclick PauseButton\nquit\n");
        Transform drum = GameObject.Find("RunnerDrum").transform;
        Quaternion turned = drum.rotation;
        float time = Runner.GameInfo.TimePlayed;
        int alive = Alive().Count;
        Step(60);
        Assert.Equal(turned, drum.rotation);
        Assert.Equal(time, Runner.GameInfo.TimePlayed);
        Assert.Equal(alive, Alive().Count);

        // Leaving the pause lets the drum turn again and adds 2 seconds of play over the 60
        // frames, to one decimal place.
        UICamera.Click(GameObject.Find("PauseBackButton"));
        Step(60);
        Assert.NotEqual(turned, drum.rotation);
        Assert.Equal(time + 2f, Runner.GameInfo.TimePlayed, 1);
        Assert.Equal("Minigame_RunnerGame", GUIController.ActiveGroup.m_Name);
    }

    [Fact]
    public void RestartRunsAgainFromAClearedScoreAndKeepsTheHighScore()
    {
        Run(kRunning + "swipe left\nwait 12\nclick RestartButton\nwait 0.5\nquit\n");

        Assert.Equal(0, Runner.GameInfo.Score);
        Assert.Equal(2, Runner.GameInfo.HighScore);
        // The crash falls within the 12-second wait, so the restarted run has half a second of
        // play, a score of 0, the kept high score of 2 and lane 1.
        Assert.True(Runner.GameInfo.TimePlayed > 0.4f && Runner.GameInfo.TimePlayed < 0.6f);
        Assert.Equal(1, Runner.TargetLane);
        Assert.Equal("Minigame_RunnerGame", GUIController.ActiveGroup.m_Name);
    }

    [Fact]
    public void TheMultiplierAndInvincibilityLastTheirTimeInPlayOnly()
    {
        Run(kRunning + "quit\n");
        RunnerMain runner = Runner;
        // The modifier triples points, so the 2 points below count as 6.
        runner.GrantScoreModifier(3f, 1f);
        runner.GrantInvincibility(2f);
        runner.AddScore(2);
        Assert.Equal(6, runner.GetScore());

        // Neither timer runs during 60 paused frames: the multiplier is still on and invincibility
        // still has its full 2.
        runner.SetPause(true);
        Step(60);
        Assert.True(runner.HasScoreMultiplier);
        Assert.Equal(2f, runner.invincibilityDuration);
        runner.SetPause(false);
        // 45 unpaused frames end the multiplier but leave invincibility below 0.6, so the next 2
        // points count plainly (6 + 2 = 8), and 20 more frames end invincibility.
        Step(45);
        Assert.False(runner.HasScoreMultiplier);
        Assert.True(runner.isInvincible && runner.invincibilityDuration < 0.6f);
        runner.AddScore(2);
        Assert.Equal(8, runner.GetScore());
        Step(20);
        Assert.False(runner.isInvincible);
    }

    [Fact]
    public void ASwipeWhileJumpingIsKeptUntilTheLanding()
    {
        // The left swipe during the jump leaves the target lane at 1 until the landing 30 frames
        // later, when it becomes 0.
        Run(kRunning + "swipe up\nswipe left\nquit\n");
        RunnerPet pet = GameObject.Find("RunnerPet").GetComponent<RunnerPet>();
        Assert.True(pet.IsJumping());
        Assert.Equal(1, Runner.TargetLane);

        Step(30);
        Assert.False(pet.IsJumping());
        Assert.Equal(0, Runner.TargetLane);
        Step(15);
        // 15 frames after the landing the pet has reached lane 0's x of -40/3, to two decimals.
        Assert.Equal(-40f / 3f, pet.transform.localPosition.x, 2);
    }

    [Fact]
    public void ThePatternRowsComeInOrderThenTheNextGroup()
    {
        Run(kRunning + "quit\n");
        var spawned = new List<string>();
        var seen = new HashSet<RunnerCollectable>();
        // Stops at five collectables or 300 frames; seen.Add is true only the first time, so each
        // frame's row holds only new spawns, sorted by lane.
        for (int i = 0; i < 300 && spawned.Count < 5; ++i)
        {
            Step(1);
            List<RunnerCollectable> row = Alive().FindAll(c => seen.Add(c));
            row.Sort((a, b) => a.m_LaneIndex - b.m_LaneIndex);
            spawned.AddRange(row.ConvertAll(c => c.m_CollectableType + "@" + c.m_LaneIndex));
        }
        // The start group's rows 100, 100, 200, then the middle group's 102.
        Assert.Equal(new[] { "Reward@0", "Reward@0", "DodgeObstacle@0", "Reward@0", "DodgeObstacle@2" }, spawned);
    }

    [Fact]
    public void ASlowWhiteFadeDrawsItsRisingAlpha()
    {
        Run(kRunning + "quit\n");
        RunnerMain runner = Runner;
        // A 5-second fade sampled after 30 frames must draw an alpha between 0.18 and 0.21 in its
        // fade texture.
        runner.m_FadeInDuration = 5f;
        runner.SendMessage("StartFadeToWhite");
        Step(30);
        var texture = (Texture2D)typeof(RunnerMain).GetField("m_FadeRectTexture", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(runner);
        Assert.InRange(texture.GetPixel(0, 0).a, 0.18f, 0.21f);
    }

    [Fact]
    public void APatternFileWithAnXmlDeclarationLoadsAndEveryRowOfAPatternComesInTurn()
    {
        string file = Path.Combine(AppContext.BaseDirectory, "Resources", "DeclaredPatterns.xml");
        const string kGroup = "<p pattern=\"steps\" laneCount=\"3\"><rows><r>1</r><r>2</r><r>3</r></rows></p>";
        // The same three-row group goes into start, middle and impossible, in a file that opens
        // with an XML declaration.
        File.WriteAllText(file, "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<patterns><start>" + kGroup + "</start><middle>" + kGroup + "</middle><impossible>" + kGroup + "</impossible></patterns>");
        try
        {
            var data = new PatternData();
            data.Load("DeclaredPatterns");
            data.SetDifficulty(0, true);
            var rows = new List<int>();
            // Seven reads cycle through the three rows and wrap round: 1, 2, 3, 1, 2, 3, 1.
            for (int i = 0; i < 7; ++i)
            {
                rows.Add(data[data.IncrementDataRow(), 0]);
            }
            Assert.Equal(new[] { 1, 2, 3, 1, 2, 3, 1 }, rows);

            Run("wait 9\nquit\n");
            const BindingFlags kMethod = BindingFlags.Instance | BindingFlags.NonPublic;
            foreach (string load in new[] { "CreateCollectableData", "LoadNextCollectablesPattern" })
            {
                // Both private loaders, found on the generic base type, must return true for the
                // same file within a running scene.
                MethodInfo method = typeof(DodgeAndCollectMain<RunnerSettings>).GetMethod(load, kMethod);
                // LoadNextCollectablesPattern takes no arguments and gets null;
                // CreateCollectableData gets the file name.
                Assert.True((bool)method.Invoke(Runner, load == "LoadNextCollectablesPattern" ? null : new object[] { "DeclaredPatterns" }), load);
            }
        }
        finally
        {
            // Runs even when an assertion fails, so the written file never outlives the test.
            File.Delete(file);
        }
    }

    static List<RunnerCollectable> Alive()
    {
        var alive = new List<RunnerCollectable>();
        // GetComponentsInChildren without includeInactive skips inactive objects, and m_IsAlive
        // then filters what is left.
        foreach (RunnerCollectable c in GameObject.Find("Runtime Pool").GetComponentsInChildren<RunnerCollectable>())
        {
            if (c.m_IsAlive)
            {
                alive.Add(c);
            }
        }
        return alive;
    }
}
