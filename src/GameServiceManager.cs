using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's link to the platform's sign-in and achievements service. There is no such service
/// here: it is never signed in, and it keeps and logs what it was asked.
/// </summary>
public class GameServiceManager
{
    public enum EConnectStatus
    {
        NotConnected,
        Connecting,
        Connected
    }

    private static GameServiceManager s_Instance = null;

    public Action<EConnectStatus> OnConnectionStatusChanged;
    public readonly List<GameServiceIds.EAchievement> m_UnlockedAchievements = new List<GameServiceIds.EAchievement>();
    public int m_RateAppUIShown = 0;

    public static GameServiceManager Instance()
    {
        if (s_Instance == null)
        {
            s_Instance = new GameServiceManager();
        }
        return s_Instance;
    }

    public EConnectStatus ConnectionStatus
    {
        get { return EConnectStatus.NotConnected; }
    }

    public void RegisterAchievementUnlocked(GameServiceIds.EAchievement p_Achievement)
    {
        m_UnlockedAchievements.Add(p_Achievement);
        Debug.Log("GameServiceManager: achievement unlocked " + p_Achievement);
    }

    /// <summary>
    /// The platform's rate-the-app page: there is none here, so it is counted and logged.
    /// </summary>
    public void ShowRateAppUI()
    {
        m_RateAppUIShown++;
        Debug.Log("GameServiceManager: rate-the-app page asked for");
    }
}
