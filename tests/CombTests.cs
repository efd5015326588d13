/*
 * Runs the comb chore as Max and checks it stroke by stroke: downward strokes from the bear's head
 * to its belly finish the three stages and the reward, an upward stroke does nothing, and a stroke
 * that is too fast sets off the tantrum. The last test steps frames by hand after the run to watch
 * the tantrum's camera movement and the tool's return.
 */
using UnityEngine;
using Xunit;

/// <summary>The combing chore: its stages, the stroke's direction and the tantrum.</summary>
public class CombTests : TestGame
{
    /// <summary>
    /// From the start of the game to the comb chore begun with Max.
    /// </summary>
    const string kComb = "wait 9\ntap MaxChooser(Clone)\nwait 8\ntap Chore_Comb\nwait 3\nclick UseButton\nwait 4\n";
    /// <summary>
    /// One downward stroke from head to belly over a second, followed by a second's wait.
    /// </summary>
    const string kStroke = "drag BigBear_Head BigBear_Belly 1\nwait 1\n";

    static void Step(int frames) { for (int i = 0; i < frames; ++i) EngineHost.Step(); }

    [Fact]
    public void DownwardStrokesCombEachStageAndTheBearEndsWithItsGoodPose()
    {
        string[] lines = Run(kComb + kStroke + kStroke + kStroke + "wait 4\nquit\n");

        int first = Line(lines, "Comb stage 1 done");
        // The bear stands and the camera moves between stages one and two, and the camera moves to
        // the back before stage three.
        Assert.True(first < Line(lines, "Bear pose StandHindIdle") && Line(lines, "Camera at CombStandTarget") < Line(lines, "Comb stage 2 done"));
        Assert.True(Line(lines, "Comb stage 2 done") < Line(lines, "Camera at CombBackTarget") && Line(lines, "Camera at CombBackTarget") < Line(lines, "Comb stage 3 done"));
        int good = Line(lines, "Bear pose GoodChore");
        Assert.True(Line(lines, "Bear pose BearShake") < Line(lines, "Awards: Small: +5 credit, +10 XP; Small: +5 credit, +10 XP"));
        Assert.True(good < Line(lines, "Happiness bar 0.25"));
        Assert.True(Line(lines, "Bear pose BearShake") < System.Array.FindIndex(lines, good, l => l.Contains("SwitchToGroup : 'Roaming'")));
        // PrepareTask is shown twice in one chore.
        Assert.Equal(2, System.Array.FindAll(lines, l => l.Contains("SwitchToGroup : 'PrepareTask'")).Length);
        Assert.Equal("Roaming", GUIController.ActiveGroup.m_Name);
        Assert.Equal(1, PlayerStats.Instance.GetTrackedData("BrushingDone").value);
    }

    [Fact]
    public void AnUpwardStrokeCombsNothing()
    {
        string[] lines = Run(kComb + "drag BigBear_Belly BigBear_Head 1\nwait 1\nquit\n");

        Assert.DoesNotContain(lines, l => l.Contains("Comb stage"));
        Assert.True(GameObject.Find("CombTool").activeInHierarchy);
    }

    [Fact]
    public void FastStrokesThrowATantrumThatTakesTheToolAwayForTheWait()
    {
        // Covering the full height in 0.1 s is too fast, so nothing is combed.
        string[] lines = Run(kComb + "drag 640,700 640,40 0.1\nquit\n");
        Line(lines, "Bear pose BadChore");
        Assert.DoesNotContain(lines, l => l.Contains("Comb stage"));
        Vector3 camera = Camera.main.transform.position;
        // Within two frames the camera has moved.
        Step(2);
        Assert.NotEqual(camera, Camera.main.transform.position);

        // After 75 more frames the tool and the comb are gone and the camera is on the mistake
        // target; 15 frames after that both are back.
        Step(75);
        Assert.Equal("CombSitMistakeTarget", Camera.main.GetComponent<CameraTargetController>().CurrentTarget.name);
        Assert.Null(GameObject.Find("CombTool"));
        Assert.Null(GameObject.Find("Comb(Clone)"));
        Step(15);
        Assert.NotNull(GameObject.Find("CombTool"));
        Assert.NotNull(GameObject.Find("Comb(Clone)"));
    }
}
