/*
 * Drives the game with scripted command strings and checks the settings panel and the
 * device-dependent services: language and label scaling, volume sliders and music fades, saved
 * toggles, reminders scheduled on pause, the rate prompt, and the detail level chosen from
 * reported hardware. Most tests append their own commands to kSettings and end with quit. When one
 * test runs the game twice, only the saved player prefs carry over, and that is how values
 * surviving a restart are checked. The detail test sets device values through environment
 * variables and restores them, and the resolution, in finally.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>Settings and device services: language, volume, toggles, reminders, the rate prompt, detail level.</summary>
public class SettingsTests : TestGame
{
    /// <summary>
    /// Shared prefix: after the start-up wait it picks a character and opens the settings panel, so
    /// later commands act on the panel.
    /// </summary>
    const string kSettings = "wait 9\ntap RosieChooser(Clone)\nwait 8\nclick SettingsButton\nwait 1\n";
    /// <summary>
    /// Saved prefs with TutorialState 3, the value the tutorial tests expect once the bear is
    /// found, so a run seeded with this starts past the tutorial.
    /// </summary>
    const string kBearFound = "{\"int\": {\"TutorialState\": 3}, \"float\": {}, \"string\": {}}";

    /// <summary>
    /// Both helpers find active objects by name. Text throws if the object or its UILabel is
    /// missing, while Shown turns absence into false.
    /// </summary>
    static string Text(string name) { return GameObject.Find(name).GetComponent<UILabel>().text; }
    static bool Shown(string name) { return GameObject.Find(name) != null; }

    [Fact]
    public void AnotherLanguagesTextsShowScaledForIt()
    {
        // The locale is set before the run so that the game picks French when it starts.
        Environment.SetEnvironmentVariable("LC_ALL", "fr_FR.UTF-8");
        File.WriteAllText(Path.Combine(m_Folder, "playerprefs.json"), kBearFound);
        Run(kSettings + "wait 55\nquit\n");

        Assert.Equal("Réglages", Text("SettingsTitle"));
        // The French title is drawn scaled down to 0.8, compared to five decimal places.
        Assert.Equal(0.8f, GameObject.Find("SettingsTitle").transform.localScale.x, 5);
        // The expected text is built with the same float-to-string concatenation, so the check
        // does not depend on how the number is formatted.
        Assert.Equal("Musique : " + 0.8f, Text("MusicLabel"));
        Assert.Equal("Rappels", Text("NotificationsLabel"));
        Assert.Equal("Note-nous sur Google Play", Text("RateStoreLabel"));
        Assert.Equal("Icon_GooglePlay", GameObject.Find("RateStoreIcon").GetComponent<UISprite>().spriteName);
    }

    [Fact]
    public void TheSlidersSetSaveAndShowTheVolumes()
    {
        Run(kSettings + "slide MusicSlider 0.3\nslide SoundsSlider 0.5\nwait 1\nquit\n");
        Assert.Equal(0.3f, GameObject.Find("Music").GetComponent<AudioSource>().volume);
        // The sounds slider sets both AudioListener and NGUI's sound volume, while the music
        // slider touches only the Music source.
        Assert.Equal(0.5f, AudioListener.volume);
        Assert.Equal(0.5f, NGUITools.soundVolume);
        Assert.Equal("Music: " + 0.3f, Text("MusicLabel"));

        // The second run only opens the panel, so the 0.3 and 0.5 seen here come back from the
        // saved prefs.
        Run(kSettings + "quit\n");
        Assert.Equal(0.3f, GameObject.Find("Music").GetComponent<AudioSource>().volume);
        Assert.Equal("Sounds: " + 0.5f, Text("SoundsLabel"));
    }

    [Fact]
    public void FadeToTurnsTheMusicDownSwapsTheClipAndTurnsItBackUp()
    {
        // Only the start-up wait is scripted; the fade is then driven frame by frame through Step
        // after the script has quit.
        Run("wait 9\nquit\n");
        AudioSource music = GameObject.Find("Music").GetComponent<AudioSource>();
        AudioClip shopMusic = SceneKit.Clip("ShopMusic", 60f);
        // For a 2-second fade from 0.8, the first second fades down. At 0.5 s the volume is
        // halfway down, 0.4, on the old clip; by 1.1 s the clip has been swapped, and by 2.1 s the
        // volume is back at 0.8.
        VolumeController.FadeTo(shopMusic, 2f);
        Step(0.5f);
        Assert.Equal("HubMusic", music.clip.name);
        Assert.Equal(0.4f, music.volume, 2);
        Step(0.6f);
        Assert.Same(shopMusic, music.clip);
        Step(1f);
        Assert.Equal(0.8f, music.volume, 2);

        // FadeToMain goes back to the hub clip, and 1.1 seconds covers its 1-second fade.
        VolumeController.FadeToMain(1f);
        Step(1.1f);
        Assert.Equal("HubMusic", music.clip.name);
    }

    /// <summary>
    /// Runs whole frames: seconds / EngineHost.FrameStep, rounded. For example, with a frame step
    /// of 0.02, a 0.5 step runs 25 frames. Math.Round sends halves to the even number.
    /// </summary>
    static void Step(float seconds)
    {
        for (int i = 0; i < Math.Round(seconds / EngineHost.FrameStep); ++i)
        {
            EngineHost.Step();
        }
    }

    [Fact]
    public void TheTogglesAreSavedAndShownOnTheNextStartAndRemindersOffStayOff()
    {
        // One click on each toggle leaves both saved as 0.
        Run(kSettings + "click SubtitlesToggle\nclick NotificationsToggle\nquit\n");
        Assert.Equal(0, PlayerPrefs.GetInt("SubtitlesActive"));
        Assert.Equal(0, PlayerPrefs.GetInt("NotificationsActive"));

        // The pause command is what schedules reminders. With reminders saved as off, the game
        // logs that it sets none and the scheduled list stays empty.
        string[] lines = Run(kSettings + "pause\nquit\n");
        Assert.True(Shown("SubtitlesOff") && !Shown("SubtitlesOn"));
        Assert.True(Shown("NotificationsOff") && !Shown("NotificationsOn"));
        Line(lines, "Notifications are not active so not setting any.");
        Assert.Empty(LocalNotifications.Scheduled);
    }

    [Fact]
    public void RemindersAreScheduledOnPauseAndCancelledOnResume()
    {
        // With reminders left on, a pause schedules two of them, and the first is logged with its
        // title and text.
        string[] lines = Run(kSettings + "pause\nquit\n");
        Line(lines, "LocalNotifications: scheduled \"Bear's Garden: The bear misses you! Come and play.\"");
        Assert.Equal(2, LocalNotifications.Scheduled.Count);
        Assert.Equal("The bear needs a bath!", LocalNotifications.Scheduled[1].Message);
        // The second reminder is due about 72 hours ahead, and the 0.1-hour window allows for the
        // time the run takes.
        Assert.InRange((LocalNotifications.Scheduled[1].Date - DateTime.Now).TotalHours, 71.9, 72);

        // The resume command cancels both reminders, and the log gives the cancelled count.
        lines = Run(kSettings + "pause\nresume\nquit\n");
        Line(lines, "LocalNotifications: cancelled 2");
        Assert.Empty(LocalNotifications.Scheduled);
    }

    [Fact]
    public void TheRatePromptComesAfterItsWaitAndNeverAgainOnceRated()
    {
        File.WriteAllText(Path.Combine(m_Folder, "playerprefs.json"), kBearFound);
        // After wait 58 the panel is still inactive, and it appears during the following wait 6.
        // RateLaterButton then closes it without rating.
        string[] lines = Run("wait 9\ntap RosieChooser(Clone)\nwait 58\nshow RatePanel\nwait 6\nclick RateLaterButton\nquit\n");
        Line(lines, "RatePanel: inactive");
        Assert.True(Line(lines, "> wait 6") < Line(lines, "RatePanel shown"));
        Assert.Null(GameObject.Find("RateGame"));

        // This run waits past the same point in one step. Rate asks for the store page and records
        // RatedGame as 1.
        lines = Run("wait 9\ntap RosieChooser(Clone)\nwait 63\nclick RateButton\nquit\n");
        Assert.True(Line(lines, "RatePanel shown") < Line(lines, "GameServiceManager: rate-the-app page asked for"));
        Assert.Equal(1, PlayerStats.Instance.GetTrackedData("RatedGame").value);

        // With RatedGame saved, this run never shows the panel.
        lines = Run("wait 9\ntap RosieChooser(Clone)\nwait 63\nquit\n");
        Assert.DoesNotContain(lines, l => l.Contains("RatePanel shown"));
    }

    [Fact]
    public void TheDetailSettingComesFromTheDevicesValues()
    {
        try
        {
            // A memory size of 512 gives quality level 0, a 640-wide screen, the _Low atlas
            // texture and one fur layer without negative fur, and it hides the achievements button
            // and the debug panel.
            Environment.SetEnvironmentVariable("SYSTEMINFO_systemMemorySize", "512");
            Run(kSettings + "quit\n");
            Assert.Equal(0, QualitySettings.GetQualityLevel());
            Assert.Equal(640, Screen.width);
            Assert.Equal("HubAtlas_Low", GameObject.Find("HubAtlas").GetComponent<UIAtlas>().spriteMaterial.mainTexture.name);
            FurLayerManager fur = Camera.main.GetComponent<FurLayerManager>();
            Assert.True(fur.m_MaxLayers == 1 && !fur.m_UseNegativeFurRendering);
            Assert.False(Shown("AchievementsButton") || Shown("DebugPanel"));

            // The resolution is raised again before the second run, since the low-detail run left
            // the screen 640 wide.
            Screen.SetResolution(1280, 720, true);
            Environment.SetEnvironmentVariable("SYSTEMINFO_systemMemorySize", "4096");
            Environment.SetEnvironmentVariable("SYSTEMINFO_graphicsDeviceName", "Adreno (TM) 540");
            Run("wait 9\nquit\n");
            Assert.Equal(4, QualitySettings.GetQualityLevel());
            Assert.Equal(1280, Screen.width);
            Assert.Equal("HubAtlas", GameObject.Find("HubAtlas").GetComponent<UIAtlas>().spriteMaterial.mainTexture.name);
            Assert.Equal(4, Camera.main.GetComponent<FurLayerManager>().m_MaxLayers);
        }
        finally
        {
            // Setting a variable to null removes it, so later tests see the default device values
            // again.
            Environment.SetEnvironmentVariable("SYSTEMINFO_systemMemorySize", null);
            Environment.SetEnvironmentVariable("SYSTEMINFO_graphicsDeviceName", null);
            Screen.SetResolution(1280, 720, true);
        }
    }
}
