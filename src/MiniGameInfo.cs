using UnityEngine;

/// <summary>
/// The inspectable record of a minigame in the hub: the current run's score and time, and the
/// high score and best time, saved and loaded with the object's level under its name.
/// </summary>
public class MiniGameInfo : InspectableObjectInfo
{
    private const string kHighScoreKey = "HighScore";
    private const string kBestTimePlayedKey = "BestTimePlayed";

    public int Score { get; set; }
    public float TimePlayed { get; set; }

    public int HighScore { get; set; }
    public float BestTimePlayed { get; set; }

    public override void Save()
    {
        base.Save();
        PlayerPrefs.SetInt(SaveKey + kHighScoreKey, HighScore);
        PlayerPrefs.SetFloat(SaveKey + kBestTimePlayedKey, BestTimePlayed);
    }

    /// <summary>
    /// The scores are read first, as loading the level may save.
    /// </summary>
    public override void Load()
    {
        HighScore = PlayerPrefs.GetInt(SaveKey + kHighScoreKey, 0);
        BestTimePlayed = PlayerPrefs.GetFloat(SaveKey + kBestTimePlayedKey, 0.0f);
        base.Load();
    }

    public override void RevertSave()
    {
        base.RevertSave();
        PlayerPrefs.DeleteKey(SaveKey + kHighScoreKey);
        PlayerPrefs.DeleteKey(SaveKey + kBestTimePlayedKey);
        HighScore = 0;
        BestTimePlayed = 0.0f;
    }
}
