using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's progress: tracked counters by key, the bear's happiness and the unlocks that rest
/// on them, all kept in PlayerPrefs.
/// </summary>
public class PlayerStats : SingletonClass<PlayerStats>
{
    public enum EActivityType
    {
        Bathing,
        Brushing,
        Swatting,
        DressUp
    }

    private const string kHappinessKey = "Happiness";
    private const string kChaseUnlockedKey = "ChaseUnlocked";

    public float m_MaxHappiness = 100.0f;
    /// <summary>
    /// Happiness each activity adds, indexed by EActivityType.
    /// </summary>
    public float[] m_ActivityHappiness = { 25.0f, 25.0f, 25.0f, 25.0f };

    public Dictionary<string, TrackedData> m_TrackedData = new Dictionary<string, TrackedData>();

    private float m_Happiness;

    void Awake()
    {
        m_Happiness = PlayerPrefs.GetFloat(kHappinessKey, 0.0f);
    }

    /// <summary>
    /// Holds a counter for each tracker that the challenges list (their own completion counts) and
    /// starts the challenges' tracking, once the scene is up.
    /// </summary>
    void Start()
    {
        foreach (TrackingInfo info in GameChallenges.instance.m_TrackedInfo)
        {
            GetTrackedData(info);
        }
        GameChallenges.instance.Load();
    }

    void OnApplicationPause(bool p_Paused)
    {
        if (p_Paused)
        {
            Save();
        }
    }

    void OnApplicationQuit()
    {
        Save();
    }

    public float ActualHappiness
    {
        get { return m_Happiness; }
    }

    /// <summary>
    /// Happiness as a fill from 0 to 1.
    /// </summary>
    public float HappinessValue
    {
        get { return Mathf.Clamp01(m_Happiness / m_MaxHappiness); }
    }

    public bool ChaseUnlocked
    {
        get { return PlayerPrefs.GetInt(kChaseUnlockedKey, 0) != 0; }
    }

    public void AddHappiness(EActivityType p_Type)
    {
        m_Happiness = Mathf.Min(m_Happiness + m_ActivityHappiness[(int)p_Type], m_MaxHappiness);
        PlayerPrefs.SetFloat(kHappinessKey, m_Happiness);
        TutorialContext.Instance.CheckForCaveUnlock();
    }

    public void ResetHappiness()
    {
        m_Happiness = 0.0f;
        PlayerPrefs.SetFloat(kHappinessKey, m_Happiness);
    }

    public TrackedData GetTrackedData(TrackingInfo p_Info)
    {
        return p_Info != null ? GetTrackedData(p_Info.m_Key) : null;
    }

    /// <summary>
    /// The counter of the key, read from PlayerPrefs on first use.
    /// </summary>
    public TrackedData GetTrackedData(string p_Key)
    {
        TrackedData data;
        if (!m_TrackedData.TryGetValue(p_Key, out data))
        {
            data = new TrackedData(p_Key);
            m_TrackedData[p_Key] = data;
        }
        return data;
    }

    public void IncreaseTrackableValue(TrackingInfo p_Info, int p_Amount = 1)
    {
        IncreaseTrackableValue(p_Info.m_Key, p_Amount);
    }

    public void IncreaseTrackableValue(string p_Key, int p_Amount = 1)
    {
        GetTrackedData(p_Key).value += p_Amount;
    }

    public void Save()
    {
        foreach (TrackedData data in m_TrackedData.Values)
        {
            data.Save();
        }
        PlayerPrefs.Save();
    }
}
