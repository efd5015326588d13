/*
 * Runs the chase minigame through scripted input and by stepping frames directly, then checks the
 * run's printed events, its saved results and private runner state. The constructor saves
 * ChaseUnlocked before every test, so kPlaying can go straight from choosing Max to pressing play.
 * Chase, Environment and Chaser look up the live runner after a run. The last two read private
 * fields by reflection, so renaming m_CurrentEnvironment or m_Runners breaks these tests at run
 * time rather than at build. Step advances the engine one frame at a time for checks between
 * frames.
 */
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The chase runner: a run home from the hub, the swipe queue, invincibility, the environment timer, the chaser.</summary>
public class ChaseTests : TestGame
{
    /// <summary>From the start (the chase unlocked) to a running chase.</summary>
    const string kPlaying = "wait 9\ntap MaxChooser(Clone)\nwait 8\ntap Minigame_Chase\nwait 2\nclick PlayButton\n";

    /// <summary>
    /// Looked up afresh on each use, so it always refers to the Chase object of the latest run.
    /// </summary>
    static RunnerJigsawMain Chase { get { return GameObject.Find("Chase").GetComponent<RunnerJigsawMain>(); } }

    static void Step(int frames) { for (int i = 0; i < frames; ++i) EngineHost.Step(); }

    /// <summary>The game time a printed line carries.</summary>
    static float Time(string line) { return float.Parse(line.Substring(1, line.IndexOf(']') - 1), System.Globalization.CultureInfo.InvariantCulture); }

    public ChaseTests()
    {
        File.WriteAllText(Path.Combine(m_Folder, "playerprefs.json"), "{\"int\": {\"ChaseUnlocked\": 1}, \"float\": {}, \"string\": {}}");
    }

    [Fact]
    public void ARunHomeTakesAcornsStumblesToTheLimitReachesHomeAndKeepsTheBestTime()
    {
        string[] lines = Run(kPlaying + "wait 0.3\nswipe left\nwait 1\nswipe right\nwait 30\nclick QuitButton\nwait 2\nquit\n");

        // Indexes of the lines in the order they must be printed; the loop below requires each one
        // to come strictly after the one before.
        int[] order =
        {
            Line(lines, "SwitchToGroup : 'Minigame_ChaseGame'"), Line(lines, "Chase switching to lane 2, Direction 1"), Line(lines, "Chase runs in lane 2"),
            Line(lines, "Chase took Acorn"), Line(lines, "Chase switching to lane 1, Direction -1"), Line(lines, "Chase mistakes 1"),
            Line(lines, "Chase dialogue: Watch out, Max!"), Line(lines, "Chase mistakes 2"), Line(lines, "MeadowPollen hidden"), Line(lines, "Chase mistakes 3"), Line(lines, "Chase state Ending"),
            Line(lines, "Chase state AtEnd"), Line(lines, "Home door shuts"), Line(lines, "SwitchToGroup : 'Minigame_ChaseGameOver'"),
            Line(lines, "Chase time 0:18, best 0:18"), Line(lines, "Score panel: 10"),
        };
        for (int i = 1; i < order.Length; ++i)
        {
            Assert.True(order[i - 1] < order[i], "out of order: " + lines[order[i]]);
        }
        // Searching from the last ordered line checks that the chooser comes back after the score
        // panel, not earlier.
        Assert.True(System.Array.FindIndex(lines, order[order.Length - 1], l => l.Contains("SwitchToGroup : 'CharacterChooser'")) > 0);
        // Counts lines ending in the shake message, so exactly four shakes happen over the whole
        // run.
        Assert.Equal(4, System.Array.FindAll(lines, l => l.EndsWith("Camera shakes")).Length);
        // The fade leaves full 0.2 s of game time after reaching it, compared to two decimal
        // places.
        Assert.Equal(0.2f, Time(lines[Line(lines, "Screen fade FadingOut")]) - Time(lines[Line(lines, "Screen fade Full")]), 2);
        Assert.False(Camera.main.GetComponent<CameraBoom>().enabled);
        Line(lines, "MaxModel stumbles");
        Line(lines, "ChaseBear wears Scarf_01");
        Line(lines, "GameServiceManager: achievement unlocked RushHome");
        Assert.Equal(0f, PlayerStats.Instance.ActualHappiness);
        Assert.False(PetManager.HasSecondaryPet);
        // Three mistakes end the run, so a fourth must never be printed.
        Assert.DoesNotContain(lines, l => l.Contains("Exception") || l.Contains("Chase mistakes 4"));

        // A restart reads back what the run saved.
        Run("wait 9\nquit\n");
        Assert.Equal(19, PlayerStats.Instance.GetTrackedData("ChaseTimePlayed").value);
        Assert.Equal(1, PlayerStats.Instance.GetTrackedData("RushHomeComplete").value);
        // Printed as 0:18 while the stored best lies between 18.5 and 19, so the printed clock
        // drops the fraction.
        Assert.InRange(GameObject.Find("Minigame_Chase").GetComponent<MiniGameInfo>().BestTimePlayed, 18.5f, 19f);
    }

    [Fact]
    public void ASwipeDuringALaneChangeIsReplayedWhenItEndsAndTheRunnerKeepsToTheGround()
    {
        // The run stops just after play starts, leaving the runner live for direct swipe calls.
        Run(kPlaying + "wait 0.3\nquit\n");
        RunnerJigsawMain chase = Chase;
        // The leftward swipe starts a change to lane 2; the rightward one arrives mid-change and
        // is held rather than dropped, so the lane is still 2.
        chase.MESSAGE_OnSwipe(new Vector2(-100f, 0f));
        chase.MESSAGE_OnSwipe(new Vector2(100f, 0f));
        Assert.Equal(2, chase.runnerLane);

        Step(30);
        // Once the first change ends, the held swipe runs and takes the runner to lane 1.
        Assert.Equal(1, chase.runnerLane);
        Step(30);
        Assert.Equal(0f, chase.GetComponentInChildren<Animator>().GetFloat("Direction"));
        // After both changes the turn blend is back to zero and the runner stands at height 0.2.
        Assert.Equal(0.2f, chase.GetComponentInChildren<RunnerCharacter>().transform.position.y, 3);
    }

    [Fact]
    public void WhileInvincibleAHazardCostsNothingAndTheEnvironmentChangesOnItsTimer()
    {
        Run(kPlaying + "quit\n");
        RunnerJigsawMain chase = Chase;
        // Invincibility is granted at the start, so hazards met in the steps below cost no
        // mistake.
        chase.GrantInvincibility(30f);
        // After 270 frames the first environment is still Forest and not mid-transition; by 600
        // frames the timer has switched it to Meadow.
        Step(270);
        Assert.Equal(EEnvironment.Forest, Environment().type);
        Assert.False(Environment().isTransition);
        Step(330);
        Assert.Equal(0, chase.mistakeCount);
        Assert.Contains(Object.FindObjectsOfType<RunnerJigsawCollectable>(), c => c.type == ECollectableType.Special_1 && c.collected);
        Assert.Equal(EEnvironment.Meadow, Environment().type);
        // The switch changes the particle objects, the fog colour and the footstep surface
        // together.
        Assert.True(chase.transform.Find("MeadowPollen").gameObject.activeSelf);
        Assert.False(chase.transform.Find("ForestLeaves").gameObject.activeSelf);
        Assert.Equal(new Color(1f, 0.95f, 0.7f), FogController.Instance.Current.m_Colour);
        var footsteps = chase.GetComponentInChildren<CharacterFootstepController>();
        // The footstep surface is private, so it is read by reflection.
        FieldInfo surface = typeof(CharacterFootstepController).GetField("m_CurrentSurface", BindingFlags.Instance | BindingFlags.NonPublic);
        Assert.Equal(EEnvironment.Meadow, ((FootstepEffect)surface.GetValue(footsteps)).Environment);
    }

    [Fact]
    public void AMistakeBringsTheChaserCloserAndTheEndLetsItFallBack()
    {
        // Three and a half seconds into play, the first hazard has been hit.
        Run(kPlaying + "wait 3.5\nquit\n");
        Assert.Equal(1, Chase.mistakeCount);
        // One mistake sets the chaser's target distance to 0.95 of its -6 base, which is -5.7; at
        // the end, with three mistakes, it is 1.5 times the base, -9, so the chaser falls back.
        Assert.Equal(-6f * 0.95f, Chaser().m_TargetDistanceFromTarget, 3);

        // Capped at 1200 frames, so a run that never ends fails the assertions instead of hanging.
        for (int i = 0; i < 1200 && !Chase.gameEnding; ++i)
        {
            Step(1);
        }
        Assert.Equal(3, Chase.mistakeCount);
        Assert.Equal(-6f * 1.5f, Chaser().m_TargetDistanceFromTarget, 3);
    }

    [Fact]
    public void ABoomKeepsItsFixedPositionAndLetsGoOfItsTargetAndAFogBlendOfNoTimeSwitchesAtOnce()
    {
        Run("wait 9\nquit\n");
        Transform target = new GameObject("BoomTarget").transform;
        // A prefab whose CameraBoom follows the new transform and snaps to it at once.
        GameObject prefab = SceneKit.Prefab("Boom", go => SceneKit.Set(SceneKit.Set(SceneKit.Add<CameraBoom>(go), "m_TargetTransform", target), "m_bSnapToTarget", true));
        CameraBoom boom = Object.Instantiate(prefab).GetComponent<CameraBoom>();
        // A fixed position set on the boom wins over its target transform: one frame later the
        // boom sits exactly there.
        boom.SetTarget(new Vector3(0f, 3f, -4f));
        Step(1);
        Assert.Equal(new Vector3(0f, 3f, -4f), boom.transform.position);
        // Clearing the target with both flags set disables the boom.
        boom.SetTarget(null, true, true);
        Assert.False(boom.enabled);

        // A zero-length blend applies at once: one frame later the intensity and the camera's
        // background colour match the new settings.
        FogController.Instance.Blend(new FogController.FogSettings { m_Colour = Color.red, m_Intensity = 0.5f }, 0f);
        Step(1);
        Assert.Equal(0.5f, FogController.Instance.Current.m_Intensity);
        Assert.Equal(Color.red, Camera.main.backgroundColor);
    }

    static RunnerJigsawSettings.EnvironmentInfo Environment()
    {
        FieldInfo environment = typeof(RunnerJigsawMain).GetField("m_CurrentEnvironment", BindingFlags.Instance | BindingFlags.NonPublic);
        return (RunnerJigsawSettings.EnvironmentInfo)environment.GetValue(Chase);
    }

    static RunnerJigsawMain.RunnerData Chaser()
    {
        FieldInfo runners = typeof(RunnerJigsawMain).GetField("m_Runners", BindingFlags.Instance | BindingFlags.NonPublic);
        // m_Runners is indexed by runner type, so the Chaser value picks the chaser's entry.
        return ((RunnerJigsawMain.RunnerData[])runners.GetValue(Chase))[(int)RunnerJigsawMain.ERunnerType.Chaser];
    }
}
