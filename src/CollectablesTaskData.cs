using System;
using UnityEngine;

/// <summary>
/// The bug hunt's "shopping lists" (a data asset): task sets in three difficulties. Each
/// difficulty holds alternative task sets, how many of them must be completed before the game
/// moves on, and the collectable whose rewards are granted for each completed set; a task set is
/// a list of collectables, each with how many of it to collect.
/// </summary>
public sealed class CollectablesTaskData : ScriptableObject
{
	/// <summary>
	/// One line of a list: collect m_CollectionTarget of m_Collectable.
	/// </summary>
	[Serializable]
	public struct TaskRequirements
	{
		public MinigameCollectable m_Collectable;
		public int m_CollectionTarget;
	}

	/// <summary>
	/// One list: the lines to complete together.
	/// </summary>
	[Serializable]
	public struct CollectableTask
	{
		public TaskRequirements[] m_Requirements;

		public int count
		{
			get { return m_Requirements.Length; }
		}

		public TaskRequirements this[int i]
		{
			get { return m_Requirements[i]; }
		}
	}

	/// <summary>
	/// The lists of one difficulty, one of which is given at a time.
	/// </summary>
	[Serializable]
	public sealed class TaskData
	{
		public CollectableTask[] m_Tasks;
		[Tooltip("How many lists of this difficulty must be completed before the next difficulty")]
		public int m_CompletionAmount = 1;
		[Tooltip("The collectable whose rewards are granted when a list is completed")]
		public MinigameCollectable m_CompletionReward;

		public int count
		{
			get { return m_Tasks.Length; }
		}
	}

	public TaskData m_EasyTasks;
	public TaskData m_MediumTasks;
	public TaskData m_HardTasks;

	/// <summary>
	/// Destroys the pools of every collectable the lists name, with all their spawned copies, when
	/// the game closes.
	/// </summary>
	public void CleanupCollectables()
	{
		TaskData[] difficulties = { m_EasyTasks, m_MediumTasks, m_HardTasks };
		for (int d = 0; d < difficulties.Length; ++d)
		{
			for (int t = 0; t < difficulties[d].count; ++t)
			{
				for (int i = 0; i < difficulties[d].m_Tasks[t].count; ++i)
				{
					PoolComponent.DestroyAll(difficulties[d].m_Tasks[t][i].m_Collectable);
				}
			}
		}
	}
}
