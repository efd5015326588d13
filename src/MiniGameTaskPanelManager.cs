using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The shopping list on screen: when the task manager gives a list, one MiniGameTaskPanel a task
/// comes in after another, side by side under this object, and onAllPanelsVisible is raised once
/// all are in; as tasks change, each panel shows its count, then its completed mark.
/// </summary>
public sealed class MiniGameTaskPanelManager : MonoBehaviour
{
	[SerializeField, Tooltip("The panel copied for each task")]
	private MiniGameTaskPanel m_PanelPrefab;

	private MiniGameCollectableTaskManager m_TaskManager;
	private BetterList<MiniGameTaskPanel> m_Panels = new BetterList<MiniGameTaskPanel>();
	private Coroutine m_ShowingPanels;

	public event Action onAllPanelsVisible;

	public void Initialize(MiniGameCollectableTaskManager p_TaskManager)
	{
		m_TaskManager = p_TaskManager;
		m_TaskManager.OnTasksReceived += OnTasksReceived;
		m_TaskManager.OnTaskDirtied += OnTaskDirtied;
	}

	/// <summary>
	/// Hiding this object (the game's pause) stops the panels coming in: they come in again.
	/// </summary>
	private void OnEnable()
	{
		if (m_ShowingPanels != null)
		{
			m_ShowingPanels = StartCoroutine(ShowPanels());
		}
	}

	private void OnTasksReceived()
	{
		for (int i = 0; i < m_Panels.size; ++i)
		{
			m_Panels[i].gameObject.SetActive(false);
		}

		if (m_ShowingPanels != null)
		{
			StopCoroutine(m_ShowingPanels);
		}
		m_ShowingPanels = StartCoroutine(ShowPanels());
	}

	/// <summary>
	/// Each panel comes in once the one before has finished its tweens.
	/// </summary>
	private IEnumerator ShowPanels()
	{
		// The list's giver sets its own state after handing the list over, so nothing is raised
		// before the next frame.
		yield return null;

		float x = 0.0f;
		for (int i = 0; i < m_TaskManager.m_Tasks.size; ++i)
		{
			if (i == m_Panels.size)
			{
				GameObject panelObject = Instantiate(m_PanelPrefab.gameObject) as GameObject;
				panelObject.transform.SetParent(transform, false);
				m_Panels.Add(panelObject.GetComponent(typeof(MiniGameTaskPanel)) as MiniGameTaskPanel);
			}

			MiniGameTaskPanel panel = m_Panels[i];
			panel.transform.localPosition = new Vector3(x, 0.0f, 0.0f);
			x += panel.desiredSize.x;
			panel.gameObject.SetActive(true);

			TrackingInfo info = m_TaskManager.m_Tasks[i].m_Collectable.info;
			panel.AssignTask(info, m_TaskManager.m_TasksLookUp[info].m_TargetCount);

			UITweener[] tweens = panel.GetComponentsInChildren<UITweener>();
			while (Array.Exists(tweens, t => t.enabled))
			{
				yield return null;
			}
		}

		m_ShowingPanels = null;
		if (onAllPanelsVisible != null)
		{
			onAllPanelsVisible();
		}
	}

	private void OnTaskDirtied()
	{
		for (int i = 0; i < m_TaskManager.m_Tasks.size && i < m_Panels.size; ++i)
		{
			MiniGameCollectableTaskManager.TaskData task = m_TaskManager.m_TasksLookUp[m_TaskManager.m_Tasks[i].m_Collectable.info];
			m_Panels[i].UpdateCount(task.m_CollectedCount, task.m_TargetCount);
		}
	}
}
