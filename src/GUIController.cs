/*
 * Keeps named groups of GUI GameObjects and switches which group is shown, through a singleton
 * that Awake sets or a scene search finds. A switch deactivates the current group except for
 * objects also in the new group, activates the new group, and then records the old group as
 * previous. Groups also show or hide ActiveOnActiveInfoCondition components found below their
 * objects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GUIController : MonoBehaviour
{
	private const string	kDEFAULT_GROUP_NAME		= "Roaming";

	[Serializable]
	public class				C_GUIGroup
	{
		public string			m_Name;
		public bool				m_LockOutInspection			= false;
		public bool				m_AllowVisualTouch			= false; //HACK FOR PP, to have the cutscene wardrobe's background button work in the restricted GUI config

		public List<GameObject>	m_GUIObjects				= new List<GameObject>();
		private bool			m_bMonitoredComponentsStored	= false;
		private List<MonoBehaviour>	m_ComponentsMonitor		= new List<MonoBehaviour>();
		
		private bool			m_bActive					= false;
		public bool				IsActive					{	get{	return m_bActive;	}	}
		
		private DialoguePlayer	m_DialoguePlayer			= null;
		private bool			m_bSearchedForDialoguePlayer= false;
		
		public void		OnValidate()
		{
			m_DialoguePlayer = null;
			m_bActive = false;
		}
		
		/// <summary>
		/// Runs once unless bForce is set; a forced call appends to the list without clearing it.
		/// </summary>
		public void	StoreMonitoredComponents( bool bForce = false )
		{
			if( m_bMonitoredComponentsStored && !bForce )
			{
				return;
			}
			
			for( int i = 0; i < m_GUIObjects.Count ; ++i )
			{
				if(m_GUIObjects[i] == null)
				{
					continue;
				}

				int monitorIndex;
				ActiveOnActiveInfoCondition[] monitor = m_GUIObjects[i].gameObject.GetComponentsInChildren<ActiveOnActiveInfoCondition>();

				for( monitorIndex = 0; monitorIndex < monitor.Length; ++monitorIndex)
				{
					m_ComponentsMonitor.Add(monitor[monitorIndex]);
				}
			}
		
			m_bMonitoredComponentsStored = true;
		}
		
		/// <summary>
		/// Objects in excludeGroup are left as they are, and an already active group returns early
		/// unless forced.
		/// </summary>
		public void		Activate( C_GUIGroup excludeGroup = null, bool bForce = false )
		{
			if( IsActive && !bForce )
			{
				return;
			}
			
			for( int i = 0; i < m_GUIObjects.Count ; ++i )
			{
				if(m_GUIObjects[i] == null)
				{
					continue;
				}
				
				if(excludeGroup == null || !excludeGroup.Contains(m_GUIObjects[i]))
				{
					m_GUIObjects[i].gameObject.SetActive(true);
				}
			}
			
			StoreMonitoredComponents( false );
			
			// Runs after the objects are enabled, so each monitored object ends up shown or hidden
			// by its ShouldBeActive result.
			for( int i = 0; i < m_ComponentsMonitor.Count ; ++i )
			{
				if( m_ComponentsMonitor[i] is ActiveOnActiveInfoCondition )
				{
					m_ComponentsMonitor[i].gameObject.SetActive( (m_ComponentsMonitor[i] as ActiveOnActiveInfoCondition).ShouldBeActive() );
				}
			}

			m_bActive = true;
		}
		
		/// <summary>
		/// Objects in excludeGroup are skipped before the null check, so the target of a switch
		/// keeps the objects it shares; a null entry only logs a warning.
		/// </summary>
		public void		Deactivate( C_GUIGroup excludeGroup = null, bool bForce = false )
		{
			if( !IsActive && !bForce )
			{
				return;
			}
			
			for( int i = 0; i < m_GUIObjects.Count ; ++i )
			{
				var go = m_GUIObjects[i];
				if (excludeGroup != null && excludeGroup.Contains(go))
					continue;

				if (go == null)
				{
					Debug.LogWarning("An empty GUIObj detected in GUIGroup '" + m_Name + "'");
					continue;
				}
				go.SetActive(false);
			}
			
			// Monitored objects are set back to active; this covers only the components stored by
			// an earlier Activate.
			for( int i = 0; i < m_ComponentsMonitor.Count ; ++i )
			{
				m_ComponentsMonitor[i].gameObject.SetActive( true );
			}
			
			m_bActive = false;
		}
		
		public DialoguePlayer GetDialoguePlayer()
		{
			// Searched only once, so a DialoguePlayer added later is never found. Null entries in
			// m_GUIObjects are skipped.
			if( m_DialoguePlayer == null && !m_bSearchedForDialoguePlayer )
			{
				for( int i = 0; i < m_GUIObjects.Count ; ++i )
				{
					if(m_GUIObjects[i] == null)
					{
						continue;
					}
					
					m_DialoguePlayer = m_GUIObjects[i].GetComponentInChildren<DialoguePlayer>();
					if( m_DialoguePlayer != null )
					{
						break;
					}
				}
				m_bSearchedForDialoguePlayer = true;
			}
			
			return m_DialoguePlayer;
		}

		public bool Contains(GameObject p_GuiObj)
		{
			return p_GuiObj != null ? m_GUIObjects.Contains(p_GuiObj) : false;
		}
    public GameObject FindObject(string address)
    {
      GameObject result = null;
      for (int i = 0; i < m_GUIObjects.Count; i++)
      {
        if (null != (result = LucidStaticUtils.FindByAddress(m_GUIObjects[i], address)))
          return result;                
      }
      return null;
    }
  }
	
	public string 		m_StartGroupName			= null;
	private C_GUIGroup	m_StartGroup				= null;
		
	public List<C_GUIGroup>	 	m_GUIGroups				= new List<C_GUIGroup>();
	public List<DeleteAtRuntime>	m_DeleteAtRuntime		= new List<DeleteAtRuntime>();
	
	/// <summary>
	/// The static switch methods go through this field after reading instance.
	/// </summary>
	private static GUIController	m_Instance			= null;
	public static GUIController instance
	{
		get
		{
			if ( m_Instance == null )
			{
				m_Instance = FindObjectOfType( typeof( GUIController ) ) as GUIController;
			}
			return m_Instance;	
		}
	}
	
	public static C_GUIGroup	ActiveGroup
	{
		get
		{
			return instance.m_ActiveGroup;
		}
		set
		{
			SwitchToGroup( value );
		}
	}

    /// <summary>
    /// Matches any group whose name contains the default name, not only an exact match.
    /// </summary>
    public bool activeIsRoaming
    {
        get
        {
            return null != m_ActiveGroup && m_ActiveGroup.m_Name.Contains(kDEFAULT_GROUP_NAME) ;
        }
    }
	
	private C_GUIGroup	m_PreviousGroup	= null;
	private C_GUIGroup	m_ActiveGroup	= null;
	
	void		Awake()
	{
		m_Instance = this; //slight hack due to the different sequence Start()s run at

		for (int i = 0; i < m_DeleteAtRuntime.Count; ++i)
		{
			if (m_DeleteAtRuntime[i] != null)
				m_DeleteAtRuntime[i].KillMe();
		}
		
		// A missing or unmatched start name leaves m_StartGroup null, so the loop below
		// force-deactivates every group.
		m_StartGroup = FindGroupInternal(m_StartGroupName);
		
		for( int i = 0; i < m_GUIGroups.Count; ++i )
		{
			if( m_StartGroup == null || m_StartGroup != m_GUIGroups[i] )
			{
				m_GUIGroups[i].Deactivate( null, true );
			}
		}

		// The setter calls SwitchToGroup while m_ActiveGroup is still null, so the start group is
		// activated and previous stays null; the next call returns at once because that group is
		// already active.
		ActiveGroup = m_StartGroup;
		if(ActiveGroup != null)
		{
			SwitchToGroup(ActiveGroup);
		}
	}
	
	void		Start()
	{
		if(ActiveGroup != null)
		{
			SwitchToGroup(ActiveGroup);
		}
	}
	
	private C_GUIGroup		FindGroupInternal( string name )
	{
		for( int i = 0; i < m_GUIGroups.Count; ++i )
		{
			if( m_GUIGroups[i].m_Name == name )
			{
				return m_GUIGroups[i];
			}
		}
		
		return null;
	}
	
	public static	void		SwitchToNone()
	{
		ActiveGroup = null;
	}

    public void SwitchToGroupMessage(string groupName)
    {
        SwitchToGroup(groupName);
    }
	
	/// <summary>
	/// The tutorial override may replace the name first, and an empty result falls back to the
	/// default group. The check against the active name ignores case, but FindGroup matches
	/// exactly: "roaming" counts as already active when "Roaming" is, yet is not found otherwise.
	/// </summary>
	public static	bool		SwitchToGroup( string groupName )
	{
		groupName = TutorialContext.Instance.GetGUIGroupOverride(groupName);

		if (string.IsNullOrEmpty(groupName))
			groupName = kDEFAULT_GROUP_NAME;

		if(ActiveGroup == null || !ActiveGroup.m_Name.Equals(groupName, StringComparison.CurrentCultureIgnoreCase))
		{
			C_GUIGroup group = FindGroup( groupName );
			if(group != null)
			{
				ActiveGroup = group;
				return true;
			}
			else
			{
				Debug.LogWarning("Failed to find the GUI group name '" + groupName + "'");
				return false;
			}
		}
		return true;
	}
	
	/// <summary>
	/// The current group becomes the new previous one, so two calls in a row toggle between the
	/// same two groups; a null previous group leaves no group active.
	/// </summary>
	public static	void		SwitchToPreviousGroup()
	{
		SwitchToGroup( instance.m_PreviousGroup );
	}

	/// <summary>
	/// Passing dstGroup to Deactivate keeps the objects shared by both groups active. Switching to
	/// the group that is already active returns before previous is changed.
	/// </summary>
	public static   void        SwitchToGroup(C_GUIGroup dstGroup)
	{
		if(instance == null)
		{
			return;
		}
		
		if(m_Instance.m_ActiveGroup == dstGroup)
		{
			return;
		}
		
		if(m_Instance.m_ActiveGroup != null)
		{
			m_Instance.m_ActiveGroup.Deactivate(dstGroup);
		}
		
		if(dstGroup != null)
		{
			dstGroup.Activate();
		}
		
		if(dstGroup != null)
		{
			Debug.Log("SwitchToGroup : '" + dstGroup.m_Name + "'");
		}
		else
		{
			Debug.Log("SwitchToGroup : 'null'");
		}
		
		m_Instance.m_PreviousGroup = m_Instance.m_ActiveGroup; 
		m_Instance.m_ActiveGroup = dstGroup;
	}
	
	public static	C_GUIGroup	FindGroup( string name )
	{
		if( instance == null)
		{
			Debug.LogWarning( "GUIController singleton intance was null" );
			return null;
		}
		
		return m_Instance.FindGroupInternal( name );
	}
}
