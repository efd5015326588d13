/*
 * Plays the bug hunt minigame through scripts passed to Run and by stepping frames directly,
 * reading GrassyFieldMain's private fields by reflection to follow its state, clock, task manager
 * and ground grid. Helpers let a test wait for a state, finish a whole shopping list without input
 * by spawning, tracking and collecting each post, or rub a post with simulated touches. After and
 * Time check the order and timestamps of log lines. One test plays only by script and log; the
 * others step the game and inspect it between lists.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The bug hunt: a game from the hub, the clock's hold between lists, the lists' difficulty order, rubbing a post.</summary>
public class BugHuntTests : TestGame
{
    /// <summary>From the start to the bug hunt's first list (in progress two seconds after play).</summary>
    const string kPlaying = "wait 9\ntap MaxChooser(Clone)\nwait 8\ntap Minigame_BugHunt\nwait 2\nclick PlayButton\nwait 2\n";
    /// <summary>
    /// Each bug kind is dragged to screen point 640,100 over one second; the first test repeats
    /// this six times to rub posts for several lists.
    /// </summary>
    const string kRubs = "drag Ladybird(Clone) 640,100 1\ndrag Beetle(Clone) 640,100 1\ndrag Snail(Clone) 640,100 1\n";

    /// <summary>
    /// The game object is looked up by name again on every access, so these properties always read
    /// the current instance's fields.
    /// </summary>
    static GrassyFieldMain Game { get { return GameObject.Find("BugHunt").GetComponent<GrassyFieldMain>(); } }
    static MiniGameCollectableTaskManager Tasks { get { return (MiniGameCollectableTaskManager)Field("m_CollectableTaskManager"); } }
    static string State { get { return Field("m_State").ToString(); } }
    static float Clock { get { return (float)Field("m_TimeRemaining"); } }

    /// <summary>
    /// Reads a non-public instance field of GrassyFieldMain by name; a misspelt name makes GetField
    /// return null and the call throw.
    /// </summary>
    static object Field(string name) { return typeof(GrassyFieldMain).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Game); }

    static void Step(int frames) { for (int i = 0; i < frames; ++i) EngineHost.Step(); }

    /// <summary>
    /// Stops after 600 frames even if the state never appears, leaving the caller's next assertion
    /// to fail.
    /// </summary>
    static void StepUntil(string state) { for (int i = 0; i < 600 && State != state; ++i) EngineHost.Step(); }

    /// <summary>
    /// Finds the first line after from that contains the text, and on failure prints the whole log
    /// so the missing step is visible.
    /// </summary>
    static int After(string[] lines, int from, string text)
    {
        int i = Array.FindIndex(lines, from + 1, l => l.Contains(text));
        Assert.True(i > from, "missing after line " + from + ": " + text + "\n" + string.Join("\n", lines));
        return i;
    }

    /// <summary>
    /// Reads the timestamp between the first character and ']', for example "[12.5] Bug hunt" gives
    /// 12.5, parsed with the invariant culture so a comma is never the decimal sign.
    /// </summary>
    static float Time(string line) { return float.Parse(line.Substring(1, line.IndexOf(']') - 1), CultureInfo.InvariantCulture); }

    static List<ScratchCollectScratchPost> Posts()
    {
        // Only posts that have info count, so posts without info are left out of the counts.
        return new List<ScratchCollectScratchPost>(Array.FindAll(UnityEngine.Object.FindObjectsOfType<ScratchCollectScratchPost>(), p => p.info != null));
    }

    /// <summary>Each task's posts spawned, tracked and collected, as the game spawns them and the scratch collects them.</summary>
    static void CompleteList()
    {
        MiniGameCollectableTaskManager tasks = Tasks;
        for (int i = 0; i < tasks.m_Tasks.size; ++i)
        {
            CollectablesTaskData.TaskRequirements task = tasks.m_Tasks[i];
            // Each task's target count comes from the lookup keyed by its collectable's info, so
            // exactly enough posts are collected to complete the task.
            for (int n = tasks.m_TasksLookUp[task.m_Collectable.info].m_TargetCount; n > 0; --n)
            {
                MinigameCollectable post = PoolComponent.Spawn(task.m_Collectable);
                tasks.TrackCollectable(post);
                post.Collect(Game);
            }
        }
    }

    [Fact]
    public void ListsOfRubbedPostsEarnTheirRewardsUntilTheClockRunsOut()
    {
        // Six rounds of rubbing and then 60 seconds, more than the 40-second clock even with time
        // added, so the hunt ends before the quit.
        string[] lines = Run(kPlaying + kRubs + kRubs + kRubs + kRubs + kRubs + kRubs + "wait 60\nquit\n");

        int given = Line(lines, "Shopping list: Icon_");
        Assert.EndsWith(" 0/2", lines[given]);
        int running = After(lines, given, "Bug hunt InProgress, clock 0:40, score 0");
        After(lines, running, "Bug post collected: ");
        int counted = After(lines, running, " 1/2");
        int done = After(lines, counted, " done");
        int reward = After(lines, counted, "Bug hunt WaitingForTask");
        // Completing a list adds 10 seconds, shown on the time-added panel as the game waits for
        // the next task.
        Assert.Contains("time-added panel 10", lines[reward]);
        int next = After(lines, reward, "Bug hunt WaitingForUI");
        // About three seconds pass between finishing a list and the next list's panel; precision 1
        // compares after rounding to one decimal place.
        Assert.Equal(3f, Time(lines[next]) - Time(lines[reward]), 1);
        Assert.EndsWith(" 0/2", lines[After(lines, next, "Shopping list: Icon_")]);

        // The score is the last word of the end line, and the score panel must show the same
        // number.
        int end = After(lines, next, "Bug hunt ends, clock 0:00, score ");
        string score = lines[end].Substring(lines[end].LastIndexOf(' ') + 1);
        Assert.True(int.Parse(score) >= 12);
        After(lines, end, "MaxModel(Clone) stands");
        After(lines, end, "Score panel: " + score);
        Assert.DoesNotContain(lines, l => l.Contains("Exception"));

        // The grid scrolled with the pet, and at the end its playable row's flowers went back to their pool.
        var ground = (GrassyFieldGround[,])Field("m_Ground");
        // The grid's corner cell must have moved right of -190 while scrolling with the pet.
        Assert.True(ground[0, 0].transform.position.x > -190f);
        Assert.Equal(0, ground[2, 0].m_PooledObjects.size);
        List<GameObject> flowers = new List<GameObject>(EngineHost.SceneObjects).FindAll(go => go.name == "Flower(Clone)");
        // At least eight flowers were pooled and all are now inactive.
        Assert.True(flowers.Count >= 8 && flowers.TrueForAll(f => !f.activeSelf));
    }

    [Fact]
    public void TheClockAndTheSpawningHoldWhileNoListIsInProgress()
    {
        // Replace removes both "wait 2" steps, so play is pressed at once and the first list has
        // not yet started.
        Run(kPlaying.Replace("wait 2\n", "") + "quit\n");
        Assert.Equal("WaitingForUI", State);
        Step(20);
        Assert.Equal("WaitingForUI", State);
        // While the hunt waits for the UI, the 40-second clock has not moved and no post exists.
        Assert.Equal(40f, Clock);
        Assert.Empty(Posts());

        StepUntil("InProgress");
        // Thirty frames are expected to take the clock down by about one second.
        Step(30);
        Assert.Equal(39f, Clock, 1);
        CompleteList();
        Assert.Equal("WaitingForTask", State);
        // The clock and the number of posts are saved at the end of a list; both must stay the
        // same for 80 frames while the game waits for the next task.
        float held = Clock;
        int posts = Posts().Count;
        Step(80);
        Assert.Equal(held, Clock);
        Assert.Equal(posts, Posts().Count);

        StepUntil("InProgress");
        Step(30);
        // The clock starts again from where it was held, not from 40.
        Assert.Equal(held - 1f, Clock, 1);
    }

    [Fact]
    public void ListsGoEasyThenMediumAndHardInTurnWithTargetsGrowingFromTheThirdStep()
    {
        Run(kPlaying + "quit\n");
        CollectablesTaskData data = Game.miniGameSettings.taskData;
        var given = new List<string>();
        for (int i = 0; i < 6; ++i)
        {
            StepUntil("InProgress");
            object set = Field("m_CurrentTaskSet");
            var targets = new List<int>();
            foreach (MiniGameCollectableTaskManager.TaskData task in Tasks.m_TasksLookUp.Values)
            {
                targets.Add(task.m_TargetCount);
            }
            // The list's difficulty is found by comparing the current task set by reference with
            // the three sets in the task data.
            given.Add((set == data.m_EasyTasks ? "Easy " : set == data.m_MediumTasks ? "Medium " : "Hard ") + string.Join(" ", targets));
            CompleteList();
        }
        // Two easy lists with a target of 2, then medium and hard lists in turn, with targets
        // growing from 4 to 5 and 6 from the third list on.
        Assert.Equal(new[] { "Easy 2", "Easy 2", "Medium 4 4", "Hard 4 4 4", "Medium 5 5", "Hard 6 6 6" }, given);

        // A restart in the middle of a list starts again from an easy list, its panel counting to the new target.
        StepUntil("InProgress");
        // Restarting during the seventh list must go back to an easy list with a target of 2.
        Game.OnRestartButton();
        StepUntil("InProgress");
        Assert.Same(data.m_EasyTasks, Field("m_CurrentTaskSet"));
        Assert.Equal("0/2", GameObject.Find("TaskCount").GetComponent<UILabel>().text);
    }

    [Fact]
    public void APostRubbedTooLittleIsNotCollectedUntilRubbedEnough()
    {
        Run(kPlaying + "quit\n");
        ScratchCollectScratchPost post = Posts()[0];
        // A 15-pixel rub is too short to collect the post or score; a further 30-pixel rub
        // collects it and scores 1.
        Rub(post, 15f);
        Assert.False(post.collected);
        Assert.Equal(0, Game.GetScore());
        Rub(post, 30f);
        Assert.True(post.collected);
        Assert.Equal(1, Game.GetScore());
    }

    /// <summary>A touch put on the post and moved up by the pixels over six frames, then lifted.</summary>
    static void Rub(Component post, float pixels)
    {
        // The touch starts at the screen point of the collider's centre, so it lands on the post
        // from any camera position.
        Vector2 p = Camera.main.WorldToScreenPoint(post.GetComponent<Collider>().bounds.center);
        // The rub is split into six equal moves, for example 15 pixels gives 2.5 pixels a frame,
        // each also given as the touch's delta.
        Vector2 step = new Vector2(0f, pixels / 6f);
        Input.SetTouches(new Touch { position = p, phase = TouchPhase.Began });
        Step(1);
        for (int i = 1; i <= 6; ++i)
        {
            Input.SetTouches(new Touch { position = p + step * i, deltaPosition = step, phase = TouchPhase.Moved });
            Step(1);
        }
        // With no touches set, the next frame sees the finger lifted.
        Input.SetTouches();
        Step(1);
    }
}
