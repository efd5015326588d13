/*
 * Holds shared value cells for credit and volume and hands them out by enum type, so different
 * components read and write the same cell. On first access the single instance is found in the
 * scene or added to the main camera. Awake registers it and seeds in-game credit from GameCredit.
 * GetDefaultReplacementTagForType maps each type to a text placeholder tag.
 */
using UnityEngine;

public sealed class UserDataDistributor : MonoBehaviour
{
	public enum eUserDataType
	{
		InGameCredit,
		IRLCredit,
		MusicVolume,
		SFXVolume
	}

	private static UserDataDistributor m_Instance;
	private IFRef<float, int> m_rInGameCredit = new IFRef<float,int>(0.0f);
	private IFRef<float, int> m_rIRLCredit = new IFRef<float,int>(0.0f);
	private IFRef<float> m_rMusic01 = new IFRef<float>(0.0f);
	private IFRef<float> m_rSFX01 = new IFRef<float>(0.0f);

	public static UserDataDistributor instance
	{
		get
		{
			if (m_Instance == null)
			{
				m_Instance = (UserDataDistributor)GameObject.FindObjectOfType(typeof(UserDataDistributor));
				if (m_Instance == null)
				{
					m_Instance = Camera.main.gameObject.AddComponent<UserDataDistributor>();
				}
			}
			return m_Instance;
		}
	}

	public void Awake()
	{
		if (m_Instance == null)
		{
			m_Instance = this;
		}
		m_rInGameCredit.Value = GameCredit.Instance.InGameCredit;
	}

	public static Ref GetRefOfType(eUserDataType type)
	{
		switch (type)
		{
		// Every case goes through instance, so the first call may create the component on the main
		// camera.
		case eUserDataType.InGameCredit:	return instance.m_rInGameCredit;
		case eUserDataType.IRLCredit:		return instance.m_rIRLCredit;
		case eUserDataType.MusicVolume:		return instance.m_rMusic01;
		case eUserDataType.SFXVolume:		return instance.m_rSFX01;
		}

		// Values outside the enum return null; callers that cast with as receive null.
		return null;
	}

	public static string GetDefaultReplacementTagForType(eUserDataType type)
	{
		switch (type)
		{
		case eUserDataType.InGameCredit:
		case eUserDataType.IRLCredit:
			// Both credit types share one tag, and both volume types share another.
			return "<credit>";

		case eUserDataType.MusicVolume:
		case eUserDataType.SFXVolume:
			return "<volume>";
		}

		return null;
	}
}
