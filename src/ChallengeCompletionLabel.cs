/*
 * Shows overall challenge completion as a percentage that counts up smoothly. Start reads the
 * target from GameChallenges and subscribes to every action's progress event so the target stays
 * current, and OnDestroy removes those subscriptions; Update moves the shown value toward the
 * target and rewrites the label.
 */
using UnityEngine;

/// <summary>
/// Component that tracks the percentage completion of all challenges
/// </summary>
[RequireComponent(typeof(UILabel))]
public sealed class ChallengeCompletionLabel : MonoBehaviour 
{
    [SerializeField]
    private float m_Rate;

    private UILabel m_Label;

    private float m_CurrentValue;
    private float m_TargetValue;

    private void Awake()
    {
        m_Label = GetComponent(typeof(UILabel)) as UILabel;
        m_CurrentValue = 0.0f;

        UpdateProgress();
    }

    private void Start()
    {
        UpdateTargetProgress();

        for(int i = GameChallenges.instance.m_Actions.Length, j = 0; j < i; ++j)
        {
            GameChallenges.instance.m_Actions[j].OnProgressChange += UpdateTargetProgress;
        }
    }

    private void OnDestroy()
    {
        for(int i = GameChallenges.instance.m_Actions.Length, j = 0; j < i; ++j)
        {
            GameChallenges.instance.m_Actions[j].OnProgressChange -= UpdateTargetProgress;
        }
    }

    private void Update()
    {
        if(m_CurrentValue < m_TargetValue)
        {
            // Moves up by m_Rate per real second, ignoring time scale, and never past the target;
            // a lower target leaves the shown value where it is.
            m_CurrentValue = Mathf.Min(m_CurrentValue + (Time.unscaledDeltaTime * m_Rate), m_TargetValue);

            UpdateProgress();
        }
    }

    private void UpdateTargetProgress()
    {
        m_TargetValue = GameChallenges.instance.GetTotalCompletion();
    }

    private void UpdateProgress()
    {
        if(m_Label != null)
        {
            float val = m_CurrentValue * 100.0f;

            // A value of 0.456 becomes 45.6 and shows as 46%.
            m_Label.text = string.Format(val > 10.0f ? "{0:00}%" : "{0:0}%", val);
        }
    }
}
