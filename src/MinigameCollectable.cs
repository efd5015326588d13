using UnityEngine;
using System;

/// <summary>
/// A collectable for a minigame. Upon being collected grants its rewards and increments its tracking count
/// </summary>
[DisallowMultipleComponent]
public class MinigameCollectable : PoolComponent
{
	#region Sub-Classes
	/// <summary>
	/// Details about the score point and score multiplier the player can get for collecting
	/// </summary>
	[Serializable]
	public sealed class ScoreModifier : Modifier
	{
		/// <summary>
		/// The amount of points to give the player
		/// </summary>
		[SerializeField]
		private int m_Points;

		/// <summary>
		/// The amount of time in seconds to change the amount of points the player will receieve for future pickups
		/// </summary>
		[SerializeField]
		[Tooltip("The amount of time in seconds to change the amount of points the player will receieve for future pickups")]
		private float m_MultiplierDuration;
		
		/// <summary>
		/// The amount to multiply future score gains by
		/// </summary>
		[SerializeField]
		[Tooltip("The amount to multiply future score gains by")]
		private float m_ScoreMultiplier;
		
		/// <summary>
		/// The amount of points this collectable will give the player
		/// </summary>
		public int points
		{
			get{ return m_Points; }
		}
		
		/// <summary>
		/// The current multiplier for all score gains granted by this collectable
		/// </summary>
		public float multiplier
		{
			get{ return m_ScoreMultiplier; }
		}

		/// <summary>
		/// The duration this score multiplier will last for
		/// </summary>
		public float duration
		{
			get{ return m_MultiplierDuration; }
		}

		/// <summary>
		/// Apply this modifier to a minigame
		/// </summary>
		/// <param name="miniGame">The minigame the player is playing</param>
		public override void ApplyModifier(IMiniGameModifiers miniGame)
		{
			// A disabled modifier grants nothing, not even its points.
			if(enabled == false)
			{
				return;
			}

			miniGame.AddScore(m_Points);

			// The multiplier is granted only when the duration is nonzero. Points are added either
			// way.
			if(Mathf.Abs(m_MultiplierDuration) > Mathf.Epsilon)
			{
				miniGame.GrantScoreModifier(m_ScoreMultiplier, m_MultiplierDuration);
			}
		}
	}
	
	/// <summary>
	/// Details about the invincibility the player can get for collecting
	/// </summary>
	[Serializable]
	public sealed class InvincibilityModifier : Modifier
	{
		/// <summary>
		/// The duration of invincibility granted by this collectable
		/// </summary>
		[SerializeField]
		private float m_Duration;
		
		/// <summary>
		/// The amount of invincibility time this collectable will give the player
		/// </summary>
		public float duration
		{
			get{ return m_Duration; }
		}

		/// <summary>
		/// Apply this modifier to a minigame
		/// </summary>
		/// <param name="miniGame">The minigame the player is playing</param>
		public override void ApplyModifier(IMiniGameModifiers miniGame)
		{
			if(enabled)
			{
				miniGame.GrantInvincibility(m_Duration);
			}
		}
	}
	
	/// <summary>
	/// Settings to use to manipulate the time left on a minigame
	/// </summary>
	[Serializable]
	public sealed class TimeModifier : Modifier
	{
		/// <summary>
		/// THe amount of time to alter the timer by
		/// </summary>
		[SerializeField]
		private float m_TimeAlteration;

		/// <summary>
		/// The amount of time this collectable will give the player
		/// </summary>
		public float timeGiven
		{
			get{ return m_TimeAlteration; }
		}
		
		/// <summary>
		/// Apply this modifier to a minigame
		/// </summary>
		/// <param name="miniGame">The minigame the player is playing</param>
		public override void ApplyModifier(IMiniGameModifiers miniGame)
		{
			if(enabled)
			{
				miniGame.AddTimePlayed(m_TimeAlteration);
			}
		}
	}

	/// <summary>
	/// A modifier for a minigame collectable
	/// </summary>
	public abstract class Modifier
	{		
		/// <summary>
		/// Whether this moifier is enabled
		/// </summary>
		[SerializeField]
		private bool m_Enabled;
		
		/// <summary>
		/// Whether this modifier is enabled
		/// </summary>
		public bool enabled
		{
			get{ return m_Enabled; }
		}
		
		public abstract void ApplyModifier(IMiniGameModifiers miniGame);
	}
	#endregion
	
	#region Statics
    /// <summary>
    /// Stores the amount collected per tracking key until it is pushed to permanent storage on game over
    /// </summary>
	private static System.Collections.Generic.Dictionary<TrackingInfo, int> s_CollectedAmounts = new System.Collections.Generic.Dictionary<TrackingInfo, int>();

	#endregion

	#region Vars
	[SerializeField]
	[Tooltip("The key to use for tracking the collectable.\nShould be unique per collectable")]
	[GroupHeader("General")]
	protected TrackingInfo m_Action;
	
	/// <summary>
	/// Forces the collectables data to be saved when this is collected. Use sparingly
	/// </summary>
	[Tooltip("Forces the collectables data to be saved when this is collected. Use sparingly")]
	[SerializeField]
	protected bool m_ForceDataUpdate;

	[SerializeField]
	[GroupHeader("General")]
	private ECollectableType m_CollectableType;
	
	#region Game
	[GroupHeader("Game")]
	[SerializeField]
	private ScoreModifier m_ScoreModifier;

	[GroupHeader("Game")]
	[SerializeField]
	private InvincibilityModifier m_InvincibilityModifier;
	
	[GroupHeader("Game")]
	[SerializeField]
	private TimeModifier m_TimeModifier;
	#endregion
	
	#region Audio
	#region Clips
	[GroupHeader("Audio")]
	[SerializeField]
	protected AudioVariationAsset m_OnCollectClips;
	#endregion
	#endregion
	
	/// <summary>
	/// Whether this collectable has been collected
	/// </summary>
	private bool m_Collected;

	/// <summary>
	/// Action event for when the collectable has been collected by the player
	/// </summary>
	private Action<MinigameCollectable> m_OnCollected;
	#endregion
	
	#region Properties & Events
	/// <summary>
	/// Called when this has collected by the player
	/// </summary>
	public event Action<MinigameCollectable> OnCollectedEvent
	{
		add{ m_OnCollected += value; }
		remove{ m_OnCollected -= value; }
	}
	
	/// <summary>
	/// Returns the type of collectable this is
	/// </summary>
	public ECollectableType type
	{
		get{ return m_CollectableType; }
	}

	/// <summary>
	/// Whether this collectable has been collected
	/// </summary>
	public bool collected
	{
		get{ return m_Collected; }
	}

	/// <summary>
	/// Return the tracking information for this collectable
	/// </summary>
	public TrackingInfo info
	{
		get{ return m_Action; }
	}

	/// <summary>
	/// Returns true if this collectable has a score modifier of being enabled
	/// </summary>
	public bool hasScoreModifier
	{
		// Unlike ApplyModifier, this property requires a strictly positive duration.
		get{ return m_ScoreModifier.enabled && m_ScoreModifier.duration > 0f; }
	}

	/// <summary>
	/// Returns true if this collectable has an enabled score reward
	/// </summary>
	public bool hasScoreReward
	{
		get{ return m_ScoreModifier.enabled && m_ScoreModifier.points != 0; }
	}
	
	/// <summary>
	/// Returns true if this collectable has an enabled time reward
	/// </summary>
	public bool hasTimeReward
	{
		get{ return m_TimeModifier.enabled && m_TimeModifier.timeGiven != 0f; }
	}

	/// <summary>
	/// Returns the score points of this collectable, or zero if it has no score points
	/// </summary>
	public int scorePoints
	{
		// Disabled score modifiers contribute zero here, whatever points are set.
		get{ return m_ScoreModifier.enabled ? m_ScoreModifier.points : 0; }
	}
	#endregion
	
	#region Base Events
	protected override void OnSpawn()
	{
		base.OnSpawn();
		
		// Pooled instances are reused, so the flag must be cleared or Collect would do nothing
		// after a respawn.
		m_Collected = false; // Reset collected bool
	}
	#endregion

	/// <summary>
	/// Generic collect event start
	/// </summary>
	/// Handles all common functionality for a collectable, and defers off to OnCollected
	public void Collect(IMiniGameModifiers miniGame)
	{
		// Prevents repeated triggers during one pickup from granting rewards or counts more than
		// once.
		if(m_Collected)
		{
			return;
		}
		
		// Set before rewards and events so any re-entrant call returns at the guard.
		m_Collected = true;

		GrantRewards(miniGame);

		// Counts are kept only when tracking info with a non-empty key is assigned. Rewards above
		// are granted regardless.
		if(m_Action && !string.IsNullOrEmpty(m_Action.m_Key))
		{
			// Normal pickups are buffered in memory until OnGameOver. Forced ones are written to
			// player stats straight away.
			if(m_ForceDataUpdate == false)
			{
				if(s_CollectedAmounts.ContainsKey(m_Action) == false)
				{
					s_CollectedAmounts.Add(m_Action, 0);
				}
	
				s_CollectedAmounts[m_Action]++;

			}
			else
			{
				PlayerStats.Instance.IncreaseTrackableValue(m_Action, 1);
			}
		}

		// The subclass hook runs before outside listeners, such as the task manager, are told.
		OnCollected();
		
		if(m_OnCollected != null)
			m_OnCollected(this);
		
		if(m_OnCollectClips != null)
			m_OnCollectClips.Play();
	}

	/// <summary>
	/// Grant all the rewards inside of the collectable to the minigame pair passed in
	/// </summary>
	/// <param name="miniGame">The minigame to grant the rewards from the collectable to</param>
	public void GrantRewards(IMiniGameModifiers miniGame)
	{
		m_ScoreModifier.ApplyModifier(miniGame);
		m_InvincibilityModifier.ApplyModifier(miniGame);
		m_TimeModifier.ApplyModifier(miniGame);
	}
	
	/// <summary>
	/// What to do when the collectable has been been picked up
	/// </summary>
	protected virtual void OnCollected(){}

	/// <summary>
	/// What to do when the collectable has been killed by the player hitting a wall or someone dying
	/// </summary>
	protected virtual void OnKill(){}

	/// <summary>
	/// Destroys the collectable in a way that is based on the game type
	/// </summary>
	public void Kill()
	{
		if(m_Collected)
		{
			// Don't kill the collectable if it has been collectable since the physics can be unpredicatable
			// and the player might die execl because they were hit by a collectable after they had already collected it
			return;
		}

		// Marks the collectable as used so a later Collect grants no rewards.
		m_Collected = true;

		OnKill();
	}

	/// <summary>
	/// Reset this instance.
	/// </summary>
	private void Reset()
	{
		// Runs when the component is reset in the editor.
		m_CollectableType = ECollectableType.None; // Reset this back to improe usability and avoid confusion when debuggin it's use
	}

	/// <summary>
	/// Pushes all tracking for targets collected to permanent storage on game over and clears the tracking storage
	/// </summary>
	public static void OnGameOver()
	{
		// Skips the stats save entirely when nothing was buffered.
		if(s_CollectedAmounts.Count == 0)
		{
			return;
		}

		var enumerator = s_CollectedAmounts.GetEnumerator();
		PlayerStats playerStats = PlayerStats.Instance;

		while(enumerator.MoveNext())
		{
			// Stats are increased by the key string, so entries with equal keys add to the same
			// stat.
			playerStats.IncreaseTrackableValue(enumerator.Current.Key.m_Key, enumerator.Current.Value);
		}

		playerStats.Save();
		// Cleared only after saving, so the next game starts counting from zero.
		s_CollectedAmounts.Clear();
	}
}
