using UnityEngine;

/// <summary>
/// A button of several states, one shown at a time (m_States, each an object shown while its
/// state is active). A click moves to the next state; each change is told to the object's
/// scripts as OnToggle(index).
/// </summary>
public class BS_Toggle : MonoBehaviour
{
	public GameObject[] m_States = new GameObject[0];

	private int m_ActiveIndex = -1;

	public int ActiveIndex
	{
		get { return m_ActiveIndex; }
	}

	/// <summary>
	/// Shows the state of the index and tells OnToggle(index) when it changes, or always when
	/// forced (as a screen does when it shows a saved state).
	/// </summary>
	public void SetActiveIndex(int p_Index, bool p_Force)
	{
		if (p_Index == m_ActiveIndex && !p_Force)
		{
			return;
		}
		m_ActiveIndex = p_Index;
		for (int i = 0; i < m_States.Length; ++i)
		{
			if (m_States[i] != null)
			{
				m_States[i].SetActive(i == p_Index);
			}
		}
		SendMessage("OnToggle", p_Index, SendMessageOptions.DontRequireReceiver);
	}

	void OnClick()
	{
		SetActiveIndex(m_States.Length > 0 ? (m_ActiveIndex + 1) % m_States.Length : 0, false);
	}
}
