using UnityEngine;

/// <summary>
/// Fills one challenge row with name, progress, icon, completion mark and currency reward.
/// </summary>
public sealed class ActionsPanelItem : MonoBehaviour
{
	[SerializeField]
	private UILabel m_ItemName;
	
	[SerializeField]
	private UILabel m_ItemProgressLabel;
	
	[SerializeField]
	private UISprite m_ItemSprite;
	
	[SerializeField]
	private UISprite m_ProgressBar;
	
	[SerializeField]
	private GameObject m_CompleteSpriteGo;

    [SerializeField]
    private UILabel m_CurrencyRewardLabel;
	
	[Localize("Challenges")]
	private static readonly string k_ProgressCompleteString = "ActionComplete";
	
	// Tells us how to populate the view with an item.
	public void Init(ChallengeObject p_Challenge)
	{
		float progressVal = p_Challenge.progress;
		// Exact equality, so completion counts only when progress is precisely 1.
		bool challengeIsCompleted = (progressVal == 1.00f);

		if(m_ItemName != null)
		{
			m_ItemName.text = Localization.Localize(p_Challenge.m_Key);
		}

		if(m_ProgressBar != null)
		{
			m_ProgressBar.fillAmount = progressVal;
		}

		if (m_ItemProgressLabel != null)
		{
			m_ItemProgressLabel.text = challengeIsCompleted ? Localization.Localize(k_ProgressCompleteString) : p_Challenge.GetProgressString();
		}

		if (m_ItemSprite != null)
		{
			m_ItemSprite.spriteName = p_Challenge.m_Icon;
		}

		if (m_CompleteSpriteGo != null)
		{
			// Update the complete sprite appearance.
			m_CompleteSpriteGo.SetActive(challengeIsCompleted);
		}

        // Populate currency reward information.
        if (p_Challenge.givesCurrencyReward && !challengeIsCompleted)
        {
            // The reward label must be assigned; unlike the other fields it is not null-checked.
            m_CurrencyRewardLabel.text = p_Challenge.m_CurrencyReward.ToString();
        }
        else
        {
            // Hide the currency reward information.
            m_CurrencyRewardLabel.transform.parent.gameObject.SetActive(false);
        }
	}

	// Self sizing panels need to be able to know our calculated size.
	// This works when self-contained within a cell.
	public Vector2 GetDesiredSize() 
	{
		Vector2 maxSize = Vector2.zero;
		// Sizes from the largest widget extents, ignoring widget positions.
		UIWidget[] widgets = GetComponentsInChildren(typeof(UIWidget)) as UIWidget[];

		// NOTE: For this to work it requires our sprite/atlases to have their pivot points in the upper left hand corner.

		for(int i = 0; i < widgets.Length; i++)
		{
			Vector2 widgetBounds = widgets[i].relativeSize;

			if(widgetBounds.x > maxSize.x)
			{
				maxSize.x = widgetBounds.x;
			}

			if(widgetBounds.y > maxSize.y)
			{
				maxSize.y = widgetBounds.y;
			}
		}

		return maxSize;
	}
}
