/*
 * On each enable, keeps the object active only when the Android flag is set and, if sign-in is
 * required, the game service reports Connected.
 */
using UnityEngine;

public sealed class DisableByPlatform : MonoBehaviour
{
	[SerializeField]
	private bool m_RequiresSignedIn = false;
	
	[SerializeField]
	private bool m_EnableOnAndroid = true;
	
	[SerializeField]
	private bool m_EnableOnIOS = true;
	
	void OnEnable()
	{
		if (m_EnableOnAndroid)
		{
			gameObject.SetActive(m_RequiresSignedIn ? GameServiceManager.Instance().ConnectionStatus == GameServiceManager.EConnectStatus.Connected : true);
		}
		else
		{
			gameObject.SetActive(false);
		}
	}
}
