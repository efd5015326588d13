/*
 * Defines one challenge as a set of requirements, each summing tracked player values toward a
 * target, and turns their progress into completion rewards. Each requirement's progress is clamped
 * to 0..1, and the challenge's progress is their average. Load caches the current progress and
 * binds EvaluateProgress to the change event of every tracked value it finds. EvaluateProgress
 * then raises OnProgressChange whenever progress differs from the cached value, and when that
 * change lands on 1 it records completion and hands out rewards. GetProgressString builds the
 * short progress text shown for the challenge.
 */
using UnityEngine;

/// <summary>
/// Scriptable object that allows for configuring requirements
/// to unlock an asset entry (collectable sprite)
/// </summary>
[CreateAssetMenu(fileName = "New Challenge", menuName = "Asset Objects/Challenge Tracking/Challenge")]
public sealed class ChallengeObject : ScriptableObject
{
    /// <summary>
    /// These are localization keys, looked up through Localization.Localize when progress text is
    /// formatted.
    /// </summary>
    [Localize("Challenges")]
    private static readonly string k_ProgressIncompleteString = "ActionIncomplete";

    [Localize("Challenges")]
    private static readonly string k_Postfix_Seconds = "UI_Chall_Postfix_Secs";

    [Localize("Challenges")]
    private static readonly string k_Postfix_Minutes = "UI_Chall_Postfix_Mins";

    [Localize("Challenges")]
    private static readonly string k_Postfix_Hours = "UI_Chall_Postfix_Hours";

    /// <summary>
    /// Selects how GetProgressString renders a single requirement; Daily has no case there, so a
    /// lone Daily requirement yields null.
    /// </summary>
    public enum EType
    {
        Value,
        Trigger,
        Daily,
        Time,
    }

    [System.Serializable]
    public class RewardRequirement
    {
        [Tooltip("The items to track")]
        public TrackingInfo[] m_Items;

        [Tooltip("The target sum of all of the tracked assets in the Items variable")]
        public int m_RequiredValue;

        [Tooltip("Determines how the challenge is displayed in the collectables screen")]
        public EType m_Type;

        public bool IsComplete()
        {
            // The exact float comparison works because progress returns the literal 1.0 once the
            // sum reaches the target, rather than a computed quotient.
            return progress == 1.0f;
        }

        /// <summary>
        /// Get the current sum of values on this requirement, clamped such that values past the target don't count
        /// </summary>
        public float progress
        {
            get
            {
                float sum = 0;

                for (int i = 0; i < m_Items.Length; ++i)
                {
                    // Items with no tracked data add nothing rather than failing.
                    TrackedData data = PlayerStats.Instance.GetTrackedData(m_Items[i]);

                    if (data != null)
                    {
                        sum += data.value;
                    }
                }

                if (sum >= m_RequiredValue)
                {
                    return 1.0f;
                }

                // This is float division, so a sum of 3 against a target of 4 gives 0.75.
                return Mathf.Clamp01(sum / m_RequiredValue);
            }
        }

        public void OnValidate()
        {
            // Keeps the target at least 1, so a requirement can't count as complete with nothing
            // tracked.
            m_RequiredValue = Mathf.Max(1, m_RequiredValue);
        }
    }

    [Tooltip("The requirements needed to be completed to unlock this challenge")]
    public RewardRequirement[] m_Requirements;
    [Tooltip("The tracking info for this challenge. Has it been completed?")]
    public TrackingInfo m_ChallengeTrackingInfo;
    [Tooltip("When this challenge is completed, what keys should be set in PlayerPrefs?")]
    public string[] m_UnlockKeyRewards;
    [Tooltip("How much in-game currency should be rewarded for completing this challenge")]
    public int m_CurrencyReward;
    [Tooltip("Should this challenge reward an achievement?")]
    public bool m_AwardAchievement;
    [Tooltip("If this challenge rewards an achievement, which one is it?")]
    public GameServiceIds.EAchievement m_Achievement;
    /// <summary>
    /// -1 lies outside the 0..1 progress range, so an EvaluateProgress before Load always counts as
    /// a change; Load overwrites it with the real progress.
    /// </summary>
    private float m_LastEvaluatedProgress = -1.0f;

    [Tooltip("The localised key for the name of the challenge")]
    [Localize("Collectable")]
    public string m_Key;

    [Tooltip("The icon to use for this action in the collectables screen")]
    public string m_Icon;

    /// <summary>
    /// Backing delegate for OnProgressChange, invoked only from EvaluateProgress.
    /// </summary>
    private System.Action m_OnProgressChange;

    public event System.Action OnProgressChange
    {
        add { m_OnProgressChange += value; }
        remove { m_OnProgressChange -= value; }
    }

    [Tooltip("Is this a system tracking challenge? If true, this challenge won't appear in the challenges screen")]
    public bool m_IsHidden;

    public bool hasRequirements { get { return m_Requirements != null && m_Requirements.Length > 0; } }
    public bool singleRequirement { get { return hasRequirements && m_Requirements.Length == 1; } }
    public bool givesCurrencyReward { get { return m_CurrencyReward > 0; } }
    public bool givesItemKeyReward { get { return m_UnlockKeyRewards != null && m_UnlockKeyRewards.Length > 0; } }

    public float progress
    {
        get
        {
            if (m_Requirements.Length > 0)
            {
                float total = 0.0f;

                for (int i = 0; i < m_Requirements.Length; ++i)
                {
                    total += m_Requirements[i].progress;
                }

                // Takes the mean of the requirements, so progress of 1.0 and 0.5 gives 0.75; the
                // challenge reaches 1 only when every requirement does.
                return Mathf.Clamp01(total / m_Requirements.Length);
            }

            // With no requirements, progress stays 0, so such a challenge never completes.
            return 0;
        }
    }

    public void EvaluateProgress()
    {
        // Unlock the collectable by setting prefs
        float p = progress;
        bool bSucceeded = false;

        // Only a change from the last cached value counts, so repeated evaluations at the same
        // progress neither re-raise OnProgressChange nor re-grant rewards.
        if (p != m_LastEvaluatedProgress)
        {
            m_LastEvaluatedProgress = p;

            if (m_OnProgressChange != null)
            {
                m_OnProgressChange();
            }

            // True!
            bSucceeded = true;
        }

        // Did we just complete this collectable?
        if (bSucceeded == true && progress == 1.0f)
        {
            // Completion is recorded only if the player's tracked data already holds this
            // challenge's key; the stat is incremented by 1 and saved immediately.
            if (m_ChallengeTrackingInfo != null && PlayerStats.Instance.m_TrackedData.ContainsKey(m_ChallengeTrackingInfo.m_Key))
            {
                // Track this challenge so it counts towards global completion
                PlayerStats.Instance.IncreaseTrackableValue(m_ChallengeTrackingInfo.m_Key, 1);
                PlayerStats.Instance.Save();
            }

            // The achievement is registered regardless of the secondary pet check below.
            if(m_AwardAchievement)
            {
                GameServiceManager.Instance().RegisterAchievementUnlocked(m_Achievement); 
            }

            // Prevent rewards for early players without the pet
            if (PetManager.HasSecondaryPet)
            {
                // Toast toast!
                if (!m_IsHidden)
                {
                    // Hidden challenges still grant rewards but show no toast.
                    ChallengeToaster.instance.PushChallengeComplete(this);
                }

                // Hand out any rewards
                if (givesCurrencyReward)
                {
                    GameCredit.Instance.ChangeInGameCredit(m_CurrencyReward);
                }

                // Tick off item rewards
                if (givesItemKeyReward)
                {
                    // Each non-empty key is set to 1; null or empty entries are skipped.
                    for (int i = m_UnlockKeyRewards.Length, j = 0; j < i; ++j)
                    {
                        if (string.IsNullOrEmpty(m_UnlockKeyRewards[j]) == false)
                        {
                            PlayerPrefs.SetInt(m_UnlockKeyRewards[j], 1);
                        }
                    }

                    // Prefs are flushed once, after all keys are written.
                    PlayerPrefs.Save();
                }
            }
        }
    }

    private void OnValidate()
    {
        // The currency reward can't be negative, so givesCurrencyReward holds only for positive
        // amounts.
        m_CurrencyReward = Mathf.Max(0, m_CurrencyReward);
    }

    /// <summary>
    /// Evaluates all tracked entries found in the rewards requirement lists and binds to their value change events to update progress
    /// </summary>
    public void Load()
    {
        // Fresh save
        m_LastEvaluatedProgress = progress;

        // Caching progress first means values already met at load don't trigger rewards; only
        // later changes do. Items lacking tracked data are not bound, so changes to them won't
        // cause an evaluation.
        for (int i = 0; i < m_Requirements.Length; ++i)
        {
            for (int j = 0; j < m_Requirements[i].m_Items.Length; ++j)
            {
                TrackedData data = PlayerStats.Instance.GetTrackedData(m_Requirements[i].m_Items[j]);

                if (data != null)
                {
                    data.OnValueChanged += EvaluateProgress;
                }
            }
        }
    }

    /// <summary>
    /// Gets a formatted string of player progress for this challenge
    /// </summary>
    public string GetProgressString()
    {
        // Stays null for requirement types without a case below.
        string str = null;

        if (singleRequirement)
        {
            switch (m_Requirements[0].m_Type)
            {
                case EType.Value:
                    {
                        RewardRequirement req = m_Requirements[0];

                        int target = req.m_RequiredValue;
                        int actual = 0;

                        for (int i = 0; i < req.m_Items.Length; ++i)
                        {
                            TrackedData data = PlayerStats.Instance.GetTrackedData(req.m_Items[i]);

                            if (data != null)
                            {
                                actual += data.value;
                            }
                        }

                        // Clamped so the text never shows more than the target, so 7 against 5
                        // gives 5/5; a target of 1 shows the localized incomplete text instead of
                        // a fraction.
                        actual = Mathf.Min(actual, target);

                        // Format it
                        str = target == 1 ? Localization.Localize(k_ProgressIncompleteString) : string.Format("{0}/{1}", actual, target);
                    }
                    break;
                // Trigger requirements show no progress text.
                case EType.Trigger:
                    str = string.Empty;
                    break;
                case EType.Time:
                    {
                        // Convert sec to hours or minutes
                        RewardRequirement req = m_Requirements[0];

                        // Tracked values are treated as seconds; unlike the Value case, the actual
                        // amount is not clamped to the target.
                        int target = req.m_RequiredValue;
                        int actual = 0;

                        for (int i = 0; i < req.m_Items.Length; ++i)
                        {
                            TrackedData data = PlayerStats.Instance.GetTrackedData(req.m_Items[i]);

                            if (data != null)
                            {
                                actual += data.value;
                            }
                        }

                        // If the target is seconds, then format it as so
                        if (target < 60)
                        {
                            // Targets under 60 show raw seconds, so 12 of 30 shows as 12/30, each
                            // number followed by the localized seconds postfix.
                            string secPostfix = Localization.Localize(k_Postfix_Seconds);

                            str = string.Format("{0}{1}/{2}{3}", actual, secPostfix, target, secPostfix);
                        }
                        else if (target > 3600) // Don't format as minutes if the value is large as it's a trek to do the conversion
                        {
                            string hoursPostfix = Localization.Localize(k_Postfix_Hours);

                            // Rounded to whole hours, so a target of 7200 gives 2 and an actual of
                            // 3000 (0.83 hours) gives 1.
                            int actualHours = Mathf.RoundToInt(actual / 3600f);
                            int targetHours = Mathf.RoundToInt(target / 3600f);

                            str = string.Format("{0}{1}/{2}{3}", actualHours, hoursPostfix, targetHours, hoursPostfix);
                        }
                        else
                        {
                            string minPostfix = Localization.Localize(k_Postfix_Minutes);

                            // Targets from 60 to 3600 land in this branch.
                            int actualMins = Mathf.RoundToInt(actual / 60f);
                            // Rounded to whole minutes, so a target of 600 gives 10 and an actual
                            // of 170 gives 3.
                            int targetMins = Mathf.RoundToInt(target / 60f);

                            str = string.Format("{0}{1}/{2}{3}", actualMins, minPostfix, targetMins, minPostfix);
                        }
                    }
                    break;
            }
        }
        else
        {
            // With several requirements, counts those that are complete, so 2 of 3 done gives 2/3;
            // an empty array gives 0/0.
            int numRequirements = m_Requirements.Length;
            int numCompleted = 0;

            for (int i = 0; i < numRequirements; ++i)
            {
                if (m_Requirements[i].IsComplete()) ++numCompleted;
            }

            str = numRequirements == 1 ? Localization.Localize(k_ProgressIncompleteString) : string.Format("{0}/{1}", numCompleted, numRequirements);
        }

        return str;
    }
}
