/*
 * Loads the hub from scripted runs and checks what it sets up: the spawned bear and chosen child,
 * the language picked from the LC_ALL locale, the music and sound volumes and their save, and the
 * level and outfit read from saved prefs. Runs within one test share the save file. The tests edit
 * that file between runs to change the starting state.
 */
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The hub coming up: the bear, the character choice, language, music and level.</summary>
public class HubTests : TestGame
{
    /// <summary>
    /// Enough waiting to reach the character chooser.
    /// </summary>
    const string kToHub = "wait 9\n";

    [Fact]
    public void ChoosingAChildSpawnsItAndEntersTheHub()
    {
        string[] lines = Run(kToHub + "tap RosieChooser(Clone)\nwait 5\nquit\n");

        Assert.Equal("Bear(Clone)", GameObject.FindWithTag("Bear").name);
        // The choice is printed before the Roaming group shows, and the pop-up takeover shows
        // after it.
        Assert.True(Line(lines, "Chosen Character : RosieChooser(Clone) (Rosie)") < Line(lines, "SwitchToGroup : 'Roaming'"));
        Assert.True(Line(lines, "SwitchToGroup : 'Roaming'") < Line(lines, "SwitchToGroup : 'PopUpTakeOver'"));
        Line(lines, "Camera at HubTarget");
        Assert.Equal("Rosie(Clone)", GameObject.FindWithTag("Child").name);
        // Both choosers are removed once a child is chosen.
        Assert.True(GameObject.Find("MaxChooser(Clone)") == null && GameObject.Find("RosieChooser(Clone)") == null);
        Assert.Equal(1, PlayerStats.Instance.GetTrackedData("ChoseRosie").value);
        // Rosie is index 1 for character audio.
        Assert.Equal(1, CharacterAudioOptionAsset.characterIdx);
        Assert.Equal("Welcome to the bear's garden! Swipe to look around and tap things to visit them.", GameObject.Find("TutorialDialogueLabel").GetComponent<UILabel>().text);
    }

    [Theory]
    [InlineData("fr_FR.UTF-8", "fr", "Qui va aider à s'occuper de l'ours ? Touche un ami !")]
    [InlineData("pt_BR.UTF-8", "pt-br", "Chooser_Pick")]
    [InlineData("de_DE.UTF-8", "en", "Who will help look after the bear? Tap a friend!")]
    public void TheLanguageComesFromTheDeviceLocale(string locale, string code, string chooserLine)
    {
        // The locale decides the language: French is translated, Brazilian Portuguese shows the
        // line's key untranslated, and German falls back to English.
        System.Environment.SetEnvironmentVariable("LC_ALL", locale);
        Run(kToHub + "quit\n");

        Assert.Equal(code, LanguageSelector.GetLanguageCode());
        Assert.Equal(code, Localization.instance.currentLanguage);
        // Only the first two letters of the locale are saved.
        Assert.Equal(locale.Substring(0, 2), PlayerPrefs.GetString("deviceLanguage"));
        Assert.Equal(chooserLine, GameObject.Find("ChooserDialogueLabel").GetComponent<UILabel>().text);
    }

    [Fact]
    public void VolumesDefaultAreSavedAndReadBackAndTheDevicesMusicSilencesTheGames()
    {
        Run(kToHub + "quit\n");
        AudioSource music = GameObject.Find("Music").GetComponent<AudioSource>();
        Assert.True(music.isPlaying);
        Assert.Equal(0.8f, music.volume);
        Assert.Equal(0.8f, AudioListener.volume);
        string saved = File.ReadAllText(Path.Combine(m_Folder, "playerprefs.json"));
        Assert.Contains("\"MusicVolume\": 0.8", saved);
        Assert.Contains("\"SFXVolume\": 0.8", saved);

        // The saved music volume is changed to 0.5 before the next run, which reads it back.
        File.WriteAllText(Path.Combine(m_Folder, "playerprefs.json"), saved.Replace("\"MusicVolume\": 0.8", "\"MusicVolume\": 0.5"));
        Run(kToHub + "quit\n");
        Assert.Equal(0.5f, GameObject.Find("Music").GetComponent<AudioSource>().volume);

        System.Environment.SetEnvironmentVariable("DEVICE_MUSIC", "1");
        // Marks the device music state as dirty so the next run reads DEVICE_MUSIC again; device
        // music then mutes the game's music while the listener volume stays at 0.8.
        LucidStaticUtils.SetIsDeviceMusicPlayingDirty();
        Run(kToHub + "quit\n");
        Assert.Equal(0f, GameObject.Find("Music").GetComponent<AudioSource>().volume);
        Assert.Equal(0.8f, AudioListener.volume);
    }

    [Fact]
    public void SavedProgressIsReadAtTheStart()
    {
        Run(kToHub + "quit\n");
        Assert.Equal(1, PlayerLevel.Instance.Level);
        // At level 1 the bear wears no scarf; the save below, with level 2 and 50 XP, brings
        // Scarf_01.
        Assert.Null(GameObject.Find("Bear_Scarf_Mesh").GetComponent<SkinnedMeshRenderer>().sharedMesh);

        File.WriteAllText(Path.Combine(m_Folder, "playerprefs.json"), "{\"int\": {\"TutorialState\": 3, \"Level\": 2, \"XP\": 50}, \"float\": {}, \"string\": {}}");
        Run(kToHub + "quit\n");
        Assert.Equal(2, PlayerLevel.Instance.Level);
        Assert.Equal(50, PlayerLevel.Instance.XP);
        Assert.Equal("Scarf_01", GameObject.Find("Bear_Scarf_Mesh").GetComponent<SkinnedMeshRenderer>().sharedMesh.name);
    }
}
