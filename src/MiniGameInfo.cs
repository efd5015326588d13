using UnityEngine;

/// <summary>
/// The inspectable record of a minigame in the hub: the score of the current run and the best
/// score, kept in PlayerPrefs under the object's name.
/// </summary>
public class MiniGameInfo : InspectableObjectInfo
{
    public int Score { get; set; }

    public int HighScore
    {
        get { return PlayerPrefs.GetInt(SaveKey + "HighScore", 0); }
        set { PlayerPrefs.SetInt(SaveKey + "HighScore", value); }
    }
}
