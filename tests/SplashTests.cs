/*
 * Runs the start-up sequence with its own CommandRunner instead of the shared base class: splash
 * screens, fetching and loading the expansion file, then the hub scene, and the error screen when
 * a load fails. Each instance makes a new temp folder and points PLAYERPREFS and OBB_DIR into it,
 * and Dispose deletes that folder. Tests that need the file call PlaceExpansionFile before Run.
 * The beforeRun callback changes scene objects after the runner is built but before any command
 * runs. Parallel runs are turned off because these environment variables are shared by the whole
 * process.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The start-up job through the example's scenes and commands.</summary>
public class SplashTests : IDisposable
{
    /// <summary>
    /// The Guid gives every test instance its own folder.
    /// </summary>
    readonly string m_Folder = Path.Combine(Path.GetTempPath(), "splash-" + Guid.NewGuid().ToString("N"));

    public SplashTests()
    {
        Directory.CreateDirectory(m_Folder);
        Environment.SetEnvironmentVariable("PLAYERPREFS", Path.Combine(m_Folder, "playerprefs.json"));
        Environment.SetEnvironmentVariable("OBB_DIR", Path.Combine(m_Folder, "obb"));
    }

    public void Dispose() { Directory.Delete(m_Folder, true); }

    void PlaceExpansionFile()
    {
        Directory.CreateDirectory(Path.Combine(m_Folder, "obb"));
        File.WriteAllText(Path.Combine(m_Folder, "obb", "main.1.com.example.game.obb"), "");
    }

    static string[] Run(string commands, Action beforeRun = null)
    {
        var output = new StringWriter();
        var runner = new CommandRunner(output);
        // This runs after the runner is built, since the Splash object that callbacks look up
        // already exists by then.
        beforeRun?.Invoke();
        runner.Run(new StringReader(commands));
        // Splitting on '\n' leaves a final empty entry when the output ends with a newline.
        return output.ToString().Split('\n');
    }

    static int Line(string[] lines, string text)
    {
        // Returns the first line containing the text. On failure, the message includes the whole
        // output.
        int i = Array.FindIndex(lines, l => l.Contains(text));
        Assert.True(i >= 0, "missing: " + text + "\n" + string.Join("\n", lines));
        return i;
    }

    [Fact]
    public void SplashObjectsShowInTurnThenTheHubLoads()
    {
        PlaceExpansionFile();
        string[] lines = Run("wait 15\nquit\n");

        // The bracketed numbers are timestamps in the output: Splash2 comes 3 after Splash1, and
        // the hub loads at 8.07.
        Assert.True(Line(lines, "[0.03] Splash1 shown") < Line(lines, "[3.03] Splash2 shown"));
        Assert.True(Line(lines, "Splash2 shown") < Line(lines, "Finished displaying splash screens"));
        Assert.True(Line(lines, "Finished displaying splash screens") < Line(lines, "[8.07] Loaded scene " + HubScene.kName));
        Assert.DoesNotContain(lines, l => l.Contains("Error") || l.Contains("Exception"));
    }

    [Fact]
    public void AbsentExpansionFileIsFetchedOnTheButtonThenLoaded()
    {
        string[] lines = Run("wait 1\nshow OBBDownloaderGUI\nclick DownloadButton\nwait 15\nquit\n");

        Line(lines, "OBBDownloaderGUI: active");
        Assert.True(Line(lines, "> click DownloadButton") < Line(lines, "-->3. Starting to load the OBB: file://" + Path.Combine(m_Folder, "obb")));
        Assert.True(Line(lines, "-->4.Starting to load the main level!") < Line(lines, "Loaded scene " + HubScene.kName));
        Assert.DoesNotContain(lines, l => l.Contains("www error"));
    }

    [Fact]
    public void SplashesLongerThanTheLoadTimeFinishBeforeTheHubAndAnEntryWithNoObjectIsSkipped()
    {
        PlaceExpansionFile();
        // Each splash is set to 5, so the splashes finish at 10.03, after the load time, and the
        // hub scene still loads only afterwards.
        string[] lines = Run("wait 12\nquit\n", () =>
        {
            foreach (SplashScreen.C_SplashObject splash in GameObject.Find("Splash").GetComponent<SplashScreen>().m_Objects)
            {
                splash.m_DisplayTime = 5f;
            }
        });
        Assert.True(Line(lines, "[10.03] Finished displaying splash screens") < Line(lines, "Loaded scene " + HubScene.kName));

        // A second SplashScreen is built inactive so its fields are set before it wakes. Its only
        // entry has no object, and its error screen must stay off.
        GameObject go = new GameObject("EmptySplash");
        go.SetActive(false);
        SplashScreen screen = go.AddComponent<SplashScreen>();
        screen.m_Objects = new[] { new SplashScreen.C_SplashObject() };
        screen.m_ErrorGUI = new GameObject("EmptySplashError");
        go.SetActive(true);
        Assert.False(screen.m_ErrorGUI.activeSelf);
    }

    [Fact]
    public void AnExpansionFileThatFailsToLoadShowsTheErrorScreen()
    {
        // The stand-in's load fails only for a file that is missing when it starts, so the load is
        // started here on a path with no file, as the splash would start it on a file it cannot read.
        string[] lines = Run("wait 0.5\nshow ErrorLabel\nshow OBBLoadingGUI\nquit\n", () =>
        {
            // Turning off m_ActivateOnStart keeps the usual start from running; the private path
            // and the LoadOBB coroutine are then reached through reflection.
            DownloadObb obb = GameObject.Find("Splash").GetComponent<DownloadObb>();
            obb.m_ActivateOnStart = false;
            typeof(DownloadObb).GetField("m_MainPath", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(obb, Path.Combine(m_Folder, "unreadable.obb"));
            obb.StartCoroutine((IEnumerator)typeof(DownloadObb).GetMethod("LoadOBB", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(obb, null));
        });

        // The www error comes before the ERROR label, and the loading screen ends hidden.
        Assert.True(Line(lines, "---www error") < Line(lines, "ErrorLabel: active \"ERROR\""));
        Line(lines, "OBBLoadingGUI: inactive");
    }

    [Fact]
    public void ALoadThatCannotStartShowsTheErrorScreen()
    {
        PlaceExpansionFile();
        // Registering the hub scene with null makes the async load unable to start. The label
        // first shows that message and later shows ERROR.
        string[] lines = Run("wait 0.1\nshow ErrorLabel\nwait 1\nshow ErrorLabel\nshow OBBLoadingGUI\nquit\n",
            () => EngineHost.RegisterScene(HubScene.kName, null));

        Line(lines, "ErrorGUI shown");
        Line(lines, "ErrorLabel: active \"Failed to start scene load async\"");
        Assert.True(Line(lines, "Couldn't start loading level") < Line(lines, "ErrorLabel: active \"ERROR\""));
        Line(lines, "OBBLoadingGUI: inactive");
    }
}
