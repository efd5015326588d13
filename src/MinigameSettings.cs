/*
 * Holds inspector-tuned settings shared by one minigame: a no-death cheat, the voice line played
 * when starting from the instructions panel, a low score limit, and audio volume and pitch. Only
 * one is allowed per GameObject.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class MinigameSettings : MonoBehaviour
{
    protected const string kGroupHeaderAudio = "Audio";
    protected const string kGroupHeaderCheats = "Cheats";
    protected const string kGroupHeaderGame = "Gameplay";
    protected const string k_GroupHeaderTutorial = "Tutorial";
    protected const string k_GroupHeaderPrefabs = "Prefabs";

    [GroupHeader(kGroupHeaderCheats)]
    
    public bool m_CheatNoDeath = false;
    #region Audio
    [GroupHeader(kGroupHeaderAudio)]
    [Tooltip("The audio VO to play when starting the game through the instructions panel")]
    public CharacterAudioOptionAsset m_OnPlayVO = null;
    #endregion
    [GroupHeader(kGroupHeaderGame)]
    public int m_LowScoreLimit = 3;
    #region Audio
    [GroupHeader(kGroupHeaderAudio)]
    public float m_Volume = 1.0f;
    [GroupHeader(kGroupHeaderAudio)]
    public float m_Pitch = 1.0f;
    #endregion
}
