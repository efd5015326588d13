/*
 * Each frame, sets the filled sprite's fill from the player stat chosen by m_InfoType. Only
 * Happiness is mapped, and other types leave the fill unchanged. A missing sprite logs an error
 * and stops all updates.
 */
using UnityEngine;

public class UIProgressBarSprite : MonoBehaviour 
{
  private UIFilledSprite m_Sprite;
	public InspectableObjectManager.eGameInfoDataType m_InfoType;

  void Start ()
	{
	  m_Sprite = GetComponent<UIFilledSprite>();

    if(m_Sprite == null)
    {
      Debug.LogError("UIProgressBarSprite '" + name + "' does not have UIFilledSprite component!");
      return;
    }
  }

	void Update()
	{
    if(m_Sprite == null)
      return;

		float fillAmount = m_Sprite.fillAmount;

		switch (m_InfoType)
		{
			case InspectableObjectManager.eGameInfoDataType.Happiness:
                fillAmount = PlayerStats.Instance.HappinessValue;
				break;
			default:
				break;
		}

		m_Sprite.fillAmount = fillAmount;
	}
}
