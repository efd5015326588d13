using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Manager for tracking a collectables mini game tasks. Will track
/// how many collectables the player has picked up and inform when all
/// tasks are complete
/// </summary>
public sealed class MiniGameCollectableTaskManager
{
	/// <summary>
	/// Value type. Copies taken from the dictionary must be stored back after editing, as
	/// TargetCollected does.
	/// </summary>
	public struct TaskData
	{
		public int m_CollectedCount;
		public int m_TargetCount;

		public bool reachedTarget
		{
			// A target of zero or less counts as reached immediately.
			get{ return m_CollectedCount >= m_TargetCount; }
		}
	}
	
	/// <summary>
	/// Keyed by TrackingInfo. GiveNewTasks keeps one entry per key, and its counts restart at zero
	/// on each new set.
	/// </summary>
	public volatile Dictionary<TrackingInfo, TaskData> m_TasksLookUp;

	public BetterList<CollectablesTaskData.TaskRequirements> m_Tasks;

	public bool m_AcceptCollectables = true;
	
	private event System.Action m_TasksReceived;
	private event System.Action m_TaskDirtied;

	/// <summary>
	/// Caches whether all the tasks have been completed or not
	/// </summary>
	private bool m_TasksComplete;

	/// <summary>
	/// Does this manager have any tasks
	/// </summary>
	public bool hasTasks
	{
		// Reports false both for an empty task list and when every target has been reached.
		get{ return m_Tasks.size > 0 && !IsComplete(); }
	}
	
	/// <summary>
	/// Have all of the tasks been completed for the current tasks
	/// </summary>
	public bool allTasksComplete
	{
		get{ return m_TasksComplete; }
	}

	public MiniGameCollectableTaskManager()
	{
		m_TasksLookUp = new Dictionary<TrackingInfo, TaskData>();
		m_Tasks = new BetterList<CollectablesTaskData.TaskRequirements>();
	}

	/// <summary>
	/// Track a collectable, and hook it up with the task manager.
	/// Should be called once per collectable
	/// </summary>
	/// <param name="p_Collectable">The collectable script to track</param>
	public void TrackCollectable(MinigameCollectable p_Collectable)
	{
		// Removing before adding means a collectable passed in twice still raises TargetCollected
		// only once per pickup. Removing a handler that was never added does nothing.
		p_Collectable.OnCollectedEvent -= TargetCollected;
		p_Collectable.OnCollectedEvent += TargetCollected;
	}

	/// <summary>
	/// Event receiver for when one of the tracked collectables has been collected
	/// </summary>
	/// <param name="p_Collectable">The collectable that has been collected</param>
	private void TargetCollected(MinigameCollectable p_Collectable)
	{
		// Pickups are ignored and raise no event while not accepting, after all tasks are
		// complete, or for kinds not in the current tasks.
		if(m_AcceptCollectables == true && m_TasksComplete == false && m_TasksLookUp.ContainsKey(p_Collectable.info)) // If tasks aren't complete
		{
			// TaskData is a struct, so this is a copy. Without the write-back below the count
			// would never change.
			TaskData taskData = m_TasksLookUp[p_Collectable.info];
			taskData.m_CollectedCount++;
			m_TasksLookUp[p_Collectable.info] = taskData;
			// Recomputed on every counted pickup so allTasksComplete stays current without a
			// separate poll.
			m_TasksComplete = IsComplete(); // Update task status
			
			if(m_TaskDirtied != null)
				m_TaskDirtied();
		}
	}
	
	/// <summary>
	/// Generate a new task based on a list of possible collectables
	/// </summary>
	/// <param name="p_TaskList">List of possible targets</param>
	/// <param name="p_AdditionalTargetsMultiplier">Multiplier for the additional amount of targets to collect</param>
	private void GiveNewTasks(ref CollectablesTaskData.CollectableTask p_TaskList, float p_AdditionalTargetsMultiplier)
	{
		// Drops all progress from the previous set.
		m_TasksLookUp.Clear();
		m_Tasks.Clear();

		for(int i=0;i<p_TaskList.count;i++)
		{
            // Duplicate collectables in a set are skipped. Only the first entry's target is used,
            // and m_Tasks stays one-to-one with the lookup.
            if(m_TasksLookUp.ContainsKey(p_TaskList[i].m_Collectable.info))
            {
                continue;
            }
			TaskData newTaskData = new TaskData();
			// Extra targets scale the base target. For example, a target of 10 with multiplier 0.3
			// gives 3 extra, for 13 in total. A multiplier of 0 leaves the target unchanged.
			int additionalTargetsCount = Mathf.RoundToInt(p_TaskList[i].m_CollectionTarget * p_AdditionalTargetsMultiplier);
			newTaskData.m_TargetCount = p_TaskList[i].m_CollectionTarget + additionalTargetsCount;
			m_TasksLookUp.Add(p_TaskList[i].m_Collectable.info, newTaskData);
			m_Tasks.Add(p_TaskList[i]);
		}

		// An empty set counts as complete at once.
		m_TasksComplete = IsComplete();

		if(m_TasksReceived != null)
			m_TasksReceived();
	}

	/// <summary>
	/// Pick a random set of tasks from the task data and give them to this manager
	/// </summary>
	/// <param name="p_TaskData">The task data set to pick a set of tasks from</param>
	/// <param name="p_AdditionalTargetsMultiplier">Multiplier for the additional amount of targets to collect</param>
	/// <returns>The index of the picked set of tasks</returns>
	public int GiveNewTasks(CollectablesTaskData.TaskData p_TaskData, float p_AdditionalTargetsMultiplier = 0f)
	{
		// The integer overload of Random.Range excludes the maximum, so the index is always from 0
		// to count - 1.
		int taskIndex = UnityEngine.Random.Range(0, p_TaskData.count);
		GiveNewTasks(ref p_TaskData.m_Tasks[taskIndex], p_AdditionalTargetsMultiplier);
		return taskIndex;
	}
	
	/// <summary>
	/// Event for when the manager has recieved a new set of tasks
	/// </summary>
	public event System.Action OnTasksReceived
	{
		add{ m_TasksReceived += value; }
		remove{ m_TasksReceived -= value; }
	}

	/// <summary>
	/// Event for when the progress of a task has changed
	/// </summary>
	public event System.Action OnTaskDirtied
	{
		add{ m_TaskDirtied += value; }
		remove{ m_TaskDirtied -= value; }
	}
	
	/// <summary>
	/// Returns true if the targets passed in has reached it's target count for te currents tasks
	/// </summary>
	/// <param name="p_Collectable">The target that you want to check has reached it's target count for the current tasks</param>
	/// <returns>True if the target collectable has reached it's target count</returns>
	public bool IsTaskComplete(MinigameCollectable p_Collectable)
	{
		return IsTaskComplete(p_Collectable.info.keyHash);
	}

	/// <summary>
	/// Returns true if the targets hash id has reached it's target count for te currents tasks
	/// </summary>
	/// <param name="p_KeyHash">The hash id for a collectable that you want to check has reached it's  target count for the current tasks</param>
	/// <returns>True if the target collectable has reached it's target count</returns>
	public bool IsTaskComplete(int p_KeyHash)
	{
		// Linear search by hash. The first entry with a matching hash decides the result.
		foreach(KeyValuePair<TrackingInfo, TaskData> taskPair in m_TasksLookUp)
		{
			if(taskPair.Key.keyHash == p_KeyHash)
			{
				return taskPair.Value.reachedTarget;
			}
		}

		// Collectables that are not part of the current tasks report false.
		return false;
	}

	/// <summary>
	/// Cycle through all the	 current targets and check if all of them have been reached
	/// </summary>
    /// <returns>True if all the targets have been reached</returns>
	private bool IsComplete()
	{
		// Returns true when the lookup is empty.
		foreach(KeyValuePair<TrackingInfo, TaskData> kvp in m_TasksLookUp)
		{
			if(kvp.Value.reachedTarget == false)
			{
				return false;
			}
		}

		return true;
	}
}
