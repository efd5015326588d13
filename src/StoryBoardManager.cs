/*
 * A lazily created singleton that holds one pending mini-game. Each frame, once the mini-game's
 * LetsPlay returns true, it calls OnPlayButtonClick a single time and then clears it.
 */
using UnityEngine;

public class StoryBoardManager : MonoBehaviour
{
	private static StoryBoardManager m_Instance = null;
	public static StoryBoardManager Instance
	{
		get
		{
			if (m_Instance == null)
			{
				m_Instance = FindObjectOfType(typeof(StoryBoardManager)) as StoryBoardManager;
				
				if(m_Instance == null)
				{
					// If none exists in the scene, one is added to the main camera's object.
					m_Instance = Camera.main.gameObject.AddComponent<StoryBoardManager>();
				}
			}
			
			return m_Instance;
		}
	}
	
	private IMiniGame m_CurrentMiniGame;

	private void Update()
	{
		if(m_CurrentMiniGame != null && m_CurrentMiniGame.LetsPlay())
		{
            m_CurrentMiniGame.OnPlayButtonClick();
			m_CurrentMiniGame = null;
		}
	}
	
	public void SetCurrentMiniGame(IMiniGame p_MiniGame)
	{
		m_CurrentMiniGame = p_MiniGame;
	}
}
