/*
 * When an inspectable object is touched but cannot be activated, restarts every tween under the
 * fail icon from its beginning.
 */
using UnityEngine;

/// <summary>
/// Display an icon over an InspectableObject
/// </summary>
public class InspectableObjectIcon : MonoBehaviour
{
	public GameObject m_Icon = null;
	public GameObject m_FailIcon = null;

	public void OnInspectableObjectTouched(bool bActivatable)
	{
		if (!bActivatable && m_FailIcon != null)
		{
			UITweener[] tweens = m_FailIcon.GetComponentsInChildren<UITweener>();
            foreach (UITweener tween in tweens)
			{
				tween.Reset(false);
				tween.Play(true);
			}
		}
	}
}
