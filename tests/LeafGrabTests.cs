/*
 * Drives the leaf grab minigame through scripted runs and single engine steps, then checks the
 * log, the score, the time left and the pooled leaves. Each test first plays kPlaying through Run,
 * which leaves a live scene behind, so Game, TimeLeft and Tap then act on that scene's objects.
 * Tap feeds touches one frame at a time, and TimeLeft reads the private countdown, so tests
 * measure the effect of a tap as a difference between readings. The last test needs no scene and
 * only samples MinMaxCurve values.
 */
using System;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>Leaf grab: a game from the hub, then bad and bonus leaves, a leaf tapped twice, the bonus leaf by the time left, a second game, a leaf's pooling, MinMaxCurve's modes.</summary>
public class LeafGrabTests : TestGame
{
    /// <summary>From the start to a running game (it runs once the camera has reached the game, a second after play).</summary>
    const string kPlaying = "wait 9\ntap MaxChooser(Clone)\nwait 8\ntap Minigame_LeafGrab\nwait 2\nclick PlayButton\nwait 3\n";

    /// <summary>
    /// Found anew on every access, so it always belongs to the scene the latest Run left behind.
    /// </summary>
    static ClickCollectBasicWorld Game { get { return GameObject.Find("LeafGrab").GetComponent<ClickCollectBasicWorld>(); } }

    /// <summary>
    /// The private countdown is read by reflection; the tests compare readings taken before and
    /// after a tap rather than absolute values.
    /// </summary>
    static float TimeLeft { get { return (float)typeof(ClickCollectBasicWorld).GetField("m_TimeRemaining", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Game); } }

    /// <summary>
    /// Takes the text between the leading bracket and the first ']' as seconds, with the invariant
    /// culture so a dot separator parses in any locale: "[12.5] x" gives Substring(1, 4), which is
    /// "12.5".
    /// </summary>
    static float Seconds(string line) { return float.Parse(line.Substring(1, line.IndexOf(']') - 1), CultureInfo.InvariantCulture); }

    /// <summary>A touch down and up on the first falling leaf of that name, where it is now (as the tap command does).</summary>
    static void Tap(string leaf, int fingers = 1)
    {
        // The collider's world centre is projected to screen pixels at the moment of the tap, so
        // the touch lands on a leaf that is still falling.
        Vector2 p = Camera.main.WorldToScreenPoint(GameObject.Find(leaf + "(Clone)").GetComponent<Collider>().bounds.center);
        // One frame with every finger in Began, then one with every finger in Ended, each followed
        // by one engine step, so the game sees a press and then a release.
        foreach (TouchPhase phase in new[] { TouchPhase.Began, TouchPhase.Ended })
        {
            var touches = new Touch[fingers];
            for (int i = 0; i < fingers; ++i)
            {
                // All fingers share one position, which is how two touches land on the same leaf
                // in the same frame.
                touches[i] = new Touch { fingerId = i, position = p, phase = phase, tapCount = 1 };
            }
            Input.SetTouches(touches);
            EngineHost.Step();
        }
        // Clearing the touches means later steps see no finger down.
        Input.SetTouches();
    }

    [Fact]
    public void TappedLeavesScoreUntilTheTimeRunsOutAndTheBestIsKept()
    {
        string[] lines = Run(kPlaying + "tap BasicLeaf(Clone)\ntap BasicLeaf(Clone)\nwait 25\nquit\n");

        int[] order =
        {
            Line(lines, "Camera at LeafGrabTarget"), Line(lines, "Collected BasicLeaf (1): score 1"), Line(lines, "Collected BasicLeaf (2): score 2"),
            Line(lines, "Low time warning shows"), Line(lines, "MaxModel(Clone) plays Happy"), Line(lines, "Time out: time-out sound playing"),
            Line(lines, "SwitchToGroup : 'Minigame_LeafGrabGameOver'"), Line(lines, "Leaves tracker 2"), Line(lines, "Score panel: 2"),
        };
        for (int i = 1; i < order.Length; ++i)
        {
            Assert.True(order[i - 1] < order[i], "out of order: " + lines[order[i]]);
        }
        Line(lines, "Low time sound playing");
        // order[5] is the time-out sound and order[6] the switch to the game-over group, so the
        // game-over screen must follow the time out by 2.5 seconds, to one decimal place.
        Assert.Equal(2.5f, Seconds(lines[order[6]]) - Seconds(lines[order[5]]), 1);
        Assert.DoesNotContain(lines, l => l.Contains("Exception") || l.Contains("score 3"));
        Assert.Equal(2, Game.GameInfo.HighScore);

        // A fresh run that stops at the game's menu, where the label must show the best score of 2
        // from the round above.
        lines = Run("wait 9\ntap MaxChooser(Clone)\nwait 8\ntap Minigame_LeafGrab\nwait 2\nshow Minigame_LeafGrabHighScoreLabel\nquit\n");
        Line(lines, "Minigame_LeafGrabHighScoreLabel: active \"High score: 2\"");
    }

    [Fact]
    public void ABadLeafCostsTimeAndATimeBonusLeafAddsIt()
    {
        Run(kPlaying + "wait 4\nquit\n");
        float before = TimeLeft;
        Tap("BadLeaf");
        // The 0.2 of slack covers the countdown used by the two frames the tap itself steps.
        Assert.InRange(before - TimeLeft, 3f, 3.2f);
        before = TimeLeft;
        Tap("TimeLeaf");
        // A time leaf adds 2 seconds, minus those same two frames, hence the range 1.8 to 2.
        Assert.InRange(TimeLeft - before, 1.8f, 2f);
        Assert.Equal(1, Game.GetScore());
    }

    [Fact]
    public void ALeafTappedTwiceAtOnceCountsOnce()
    {
        Run(kPlaying + "quit\n");
        ClickCollectCollectable leaf = GameObject.Find("BasicLeaf(Clone)").GetComponent<ClickCollectCollectable>();
        // Two fingers on one leaf in one frame, then a direct Collect on the same leaf: all three
        // together may add only one point.
        Tap("BasicLeaf", 2);
        leaf.Collect(Game);
        Assert.Equal(1, Game.GetScore());
    }

    [Fact]
    public void EveryFewPointsABonusLeafComesTheLifeSaverWhenTimeIsLow()
    {
        Run(kPlaying + "wait 3\nquit\n");
        // With the chance at 1, the bonus leaf after every three points is certain rather than
        // random, which both tap loops below rely on.
        Game.miniGameSettings.m_CollectableData.m_SpecialChance = 1f;
        for (int i = 0; i < 3; ++i)
        {
            Tap("BasicLeaf");
        }
        Tap("FreezeLeaf");
        Assert.True(Game.isFrozenSpecialActive);

        // Steps until 4 seconds or less remain; in that low-time state the bonus after three more
        // points must be the GoldAcorn rather than a FreezeLeaf.
        while (TimeLeft > 4f)
        {
            EngineHost.Step();
        }
        for (int i = 0; i < 3; ++i)
        {
            Tap("BasicLeaf");
        }
        Assert.NotNull(GameObject.Find("GoldAcorn(Clone)"));
        Assert.Null(GameObject.Find("FreezeLeaf(Clone)"));
    }

    [Fact]
    public void AGameStartsAgainWithoutTheStartCameraTargetAndWithoutAChild()
    {
        Run(kPlaying + "quit\n");
        // The first game is quit and given 90 frames before the setup for the second game is
        // changed.
        Game.OnQuitButton();
        for (int i = 0; i < 90; ++i) EngineHost.Step();
        const BindingFlags kField = BindingFlags.Instance | BindingFlags.NonPublic;
        typeof(ClickCollectBasicWorld).GetField("m_StartCameraTarget", kField).SetValue(Game, null);
        typeof(ClickCollectBasicSettings).GetField("m_PlayerCharacterPrefab", kField).SetValue(Game.miniGameSettings, PetManager.SecondaryPet.m_ModelPrefab);
        PetManager.Instance.DespawnChild();
        for (int n = 0; n < 120; ++n)
        {
            // n % 60 == 0 holds at n = 0 and at n = 60, so play is pressed twice within the 120
            // frames.
            if (n % 60 == 0) Game.OnPlayButtonClick();
            EngineHost.Step();
        }
        float before = TimeLeft;
        EngineHost.Step();
        Assert.True(TimeLeft < before, "the second game does not run");
    }

    [Fact]
    public void ALeafUnspawnedFromItsOwnHookPoolsOnceAndADelayedUnspawnWorksAfterADisable()
    {
        Run(kPlaying + "quit\n");
        int id = GameObject.Find("BasicLeaf(Clone)").GetComponent<PoolComponent>().prefabId;
        var leaf = (ClickCollectCollectable)PoolComponent.Spawn(id);
        Action again = null;
        // The handler removes itself before unspawning again, so it runs once; the nested unspawn
        // happens from inside the leaf's own unspawn event.
        again = () => { leaf.OnUnspawnEvent -= again; leaf.Unspawn(); };
        leaf.OnUnspawnEvent += again;
        leaf.Unspawn();
        // If the leaf had been pooled twice, two spawns in a row could return the same object.
        Assert.NotSame(PoolComponent.Spawn(id), PoolComponent.Spawn(id));

        leaf = (ClickCollectCollectable)PoolComponent.Spawn(id);
        // A one-second delayed unspawn, then a disable and a re-enable with one frame between,
        // then a 0.2-second unspawn that must still leave the leaf inactive after ten frames.
        leaf.Unspawn(1f);
        leaf.gameObject.SetActive(false);
        EngineHost.Step();
        leaf.gameObject.SetActive(true);
        leaf.Unspawn(0.2f);
        for (int i = 0; i < 10; ++i) EngineHost.Step();
        Assert.False(leaf.gameObject.activeSelf);
    }

    [Fact]
    public void MinMaxCurveSamplesEachMode()
    {
        MinMaxCurve constant = 2.5f;
        Assert.Equal(2.5f, constant.value);

        var between = new MinMaxCurve { m_Mode = MinMaxCurve.EMode.RandomBetweenTwoConstants, m_ConstantMin = 1f, m_ConstantMax = 3f };
        // The line rises from 0 at time 2 to 8 at time 4, and the 0.5 multiplier halves it, giving
        // the expected range of 0 to 4.
        var curve = new MinMaxCurve { m_Mode = MinMaxCurve.EMode.Curve, m_CurveMax = AnimationCurve.Linear(2f, 0f, 4f, 8f), m_CurveMultiplier = 0.5f };
        // The lower curve is a flat 10 and the upper rises from 20 to 30, so values between the
        // two span 10 to 30.
        var curves = new MinMaxCurve { m_Mode = MinMaxCurve.EMode.RandomBetweenTwoCurves, m_CurveMin = AnimationCurve.Linear(0f, 10f, 1f, 10f), m_CurveMax = AnimationCurve.Linear(0f, 20f, 1f, 30f), m_CurveMultiplier = 1f };
        foreach ((MinMaxCurve value, float min, float max) in new[] { (between, 1f, 3f), (curve, 0f, 4f), (curves, 10f, 30f) })
        {
            float[] samples = Array.ConvertAll(new float[50], _ => value.value);
            Assert.All(samples, s => Assert.InRange(s, min, max));
            // At least one sample must fall in the bottom quarter of the range and one in the top
            // quarter; for 1 to 3 that means below 1.5 and above 2.5.
            Assert.True(Array.Exists(samples, s => s < min + (max - min) * 0.25f) && Array.Exists(samples, s => s > max - (max - min) * 0.25f), value.m_Mode + " does not spread");
        }
    }
}
