/*
 * Builds interface objects by hand, without a scripted run, and checks the helpers directly:
 * scroll callbacks, a dialogue player found past a null group entry, a label link whose visibility
 * follows the label's active state, and the frame-rate average.
 */
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The interface helpers: button callbacks, label links, GUI groups and the frame-rate labels.</summary>
public class GUITests : TestGame
{
    /// <summary>
    /// The command runner writes to TextWriter.Null, so nothing it prints is kept.
    /// </summary>
    public GUITests() { new CommandRunner(TextWriter.Null); }

    [Fact]
    public void AScrollReachesTheScrollCallbacksAndAGroupSkipsAnEmptyEntryForItsDialoguePlayer()
    {
        float scrolled = 0f;
        GUIButtonCallbacks callbacks = new GameObject("ScrollButton").AddComponent<GUIButtonCallbacks>();
        callbacks.OnScrollCallbacks.Add(delta => scrolled = delta);
        callbacks.SendMessage("OnScroll", 0.5f);
        Assert.Equal(0.5f, scrolled);

        var group = new GUIController.C_GUIGroup();
        DialoguePlayer player = new GameObject("DialogueHolder").AddComponent<DialoguePlayer>();
        // The null entry goes first, so GetDialoguePlayer must pass over it.
        group.m_GUIObjects.Add(null);
        group.m_GUIObjects.Add(player.gameObject);
        Assert.Same(player, group.GetDialoguePlayer());
    }

    [Fact]
    public void ALinkSetOnAHiddenLabelIsCountedVisibleOnlyWhileTheLabelShows()
    {
        GameObject go = new GameObject("LinkedLabel");
        go.SetActive(false);
        var value = new SRef("7");
        GUILabelLink.SetLink(string.Empty, value, go.AddComponent<UILabel>());
        go.SetActive(true);
        Assert.True(value.Visible);
        go.SetActive(false);
        Assert.False(value.Visible);
    }

    [Fact]
    public void TheFrameRateLabelShowsTheAverageOfEachFullWindow()
    {
        GameObject go = new GameObject("FPS");
        UILabel average = new GameObject("FPS_Average").AddComponent<UILabel>();
        average.transform.parent = go.transform;
        new GameObject("FPS_MinMax").AddComponent<UILabel>().transform.parent = go.transform;
        FPS fps = go.AddComponent<FPS>();
        fps.m_OnlyInDebugBuild = false;
        fps.m_IgnoreMaxFPS = false;

        // Three steps at normal time give 30.00; at half time scale the same steps give 60.00, so
        // the average is taken per second of game time.
        for (int i = 0; i < 3; ++i) EngineHost.Step();
        Assert.Equal("30.00", average.text);
        Time.timeScale = 0.5f;
        for (int i = 0; i < 3; ++i) EngineHost.Step();
        Time.timeScale = 1f;
        Assert.Equal("60.00", average.text);
    }
}
