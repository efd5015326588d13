using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using SimpleJSON;

/// <summary>
/// Builds grid children from item info, either loaded from its own JSON file or borrowed from the
/// manager in m_ContentBasedOn.
/// </summary>
public class DragPanelContentManager : SerializableObject
{
	public UIGrid				m_Grid;
	public UIDraggablePanel		m_DragPannel;

	public UnityEngine.Object	ItemPrefab;		//ClosetItem and ShopItem are examples of what you can use here.

	public TextAsset			m_ContentJSONFile;
	public DragPanelContentManager	m_ContentBasedOn;		//Share info with another DragPannelContentManager. No need to load from file etc.

	public bool					m_RemoveCurrentItems = true;

	/// <summary>
	/// The item class is picked from the prefab name, so a prefab whose name contains neither
	/// "Closet" nor "Shop" makes Load do nothing.
	/// </summary>
	public Type GetItemClassType()
	{
		if (ItemPrefab != null)
		{
			if (ItemPrefab.name.Contains("Closet"))
				return typeof(ClosetItem);
			if (ItemPrefab.name.Contains("Shop"))
				return typeof(ShopItem);
		}
		return null;
	}
	
	Dictionary<string, DragPanelItemInfo> m_ItemsInfo;
	/// <summary>
	/// Reads and writes go to the linked manager when there is one, so all managers in a chain
	/// share one dictionary. Two managers pointing at each other are caught, but a longer loop of
	/// three or more is not.
	/// </summary>
	public Dictionary<string, DragPanelItemInfo> ItemsInfo
	{
		get
		{
			if ((m_ContentBasedOn != null) && (m_ContentBasedOn.m_ContentBasedOn == this))
			{
				Debug.LogError("LINK ERROR: DragPanelContentManagers linked to each other.");
				Debug.DebugBreak();
				return null;
			}
			else if(m_ContentBasedOn != null)
			{
				return m_ContentBasedOn.ItemsInfo;
			}
			return m_ItemsInfo;
		}
		set
		{
			if ((m_ContentBasedOn != null) && (m_ContentBasedOn.m_ContentBasedOn == this))
			{
				Debug.LogError("LINK ERROR: DragPanelContentManagers linked to each other.");
				Debug.DebugBreak();
				return;
			}
			else if(m_ContentBasedOn != null)
			{
				m_ContentBasedOn.ItemsInfo = value;
			}
			else 
			{
				m_ItemsInfo = value;
			}
		}
	}

	/// <summary>
	/// Guards against running twice, since GenerateItems can call Awake on the manager it copies
	/// before Unity does.
	/// </summary>
	bool m_bAwoken = false;
	void Awake()
	{
		if (!m_bAwoken)
		{
			Load();
			GenerateItems();
			m_bAwoken = true;
		}
	}

	public void RefreshContent()
	{
		foreach (KeyValuePair<string, DragPanelItemInfo> item in ItemsInfo)
		{
			foreach (DragPanelItem itemComponent in item.Value.LinkedComponents)
			{
				itemComponent.Refresh();
			}
		}
	}
	
	public void RefreshDragPannel()
	{
		if( m_DragPannel != null )
		{
			m_Grid.Reposition();
			m_DragPannel.ResetPosition();
		}
	}
	
	public override void RevertSave()
	{
		if( ItemsInfo != null )
		{
			foreach (KeyValuePair<string, DragPanelItemInfo> item in ItemsInfo)
			{
				if (item.Value != null)
				{
					item.Value.Revert();
				}
			}
		}
	}
	
	public override void Save()
	{
		if( ItemsInfo != null )
		{
			foreach (KeyValuePair<string, DragPanelItemInfo> item in ItemsInfo)
			{
				if (item.Value != null)
				{
					item.Value.Save();
				}
			}
		}
	}
	
	/// <summary>
	/// Merges by UID instead of rebuilding, so existing info objects and their LinkedComponents
	/// survive a reload. Items missing from the new JSON are dropped.
	/// </summary>
	public override void Load()
	{
		if (m_ContentBasedOn != null)
		{
			//we're reusing content from some other DragPanelContentManager
			return;
		}

		if( m_ContentJSONFile == null )
		{
			Debug.LogWarning( "Shop Content Manager has no JSON file to load" );
			return;
		}

		if( m_ItemsInfo == null )
		{
			m_ItemsInfo = new Dictionary<string, DragPanelItemInfo>();
		}
		
		JSONNode root = JSON.Parse( m_ContentJSONFile.text );

		JSONArray items = null;

		Type classType = GetItemClassType();

		if (classType == null)
		{
			//No valid component to put on the item object
			return;
		}

		// The item class must declare a static field named InfoType holding a Type; without it
		// GetField returns null and this line throws.
		Type infoType = (Type) classType.GetField("InfoType").GetValue(null);

		if( root == null )
		{
			return;
		}

		if( ( items = root[ "Items" ].AsArray ) != null )
		{
			//Get a list of all the existing item ids so that we can remove any that aren't in the load json
			Dictionary<string, DragPanelItemInfo> remainingCurrentItems = new Dictionary<string, DragPanelItemInfo>(ItemsInfo);

			DragPanelItemInfo newItem = null;
			foreach( JSONNode item in items )
			{	
				// A duplicate UID in the file updates the same entry twice, and the last
				// occurrence wins.
				if (ItemsInfo.ContainsKey(item["UID"].Value))
				{
					// Item already exists - just update its info
					newItem = ItemsInfo[item["UID"].Value];
					newItem.Init(item);
				}
				else
				{
					// Item doesn't exist - create a new one
					newItem = (DragPanelItemInfo) LucidStaticUtils.GetNewObject(infoType);	//Some types must be created using their own constructors for internal allocations
					newItem.Init( item );
					// Keyed by the UID that Init set, not the raw JSON value, so Init must fill
					// UID before this Add.
					m_ItemsInfo.Add( newItem.UID, newItem );
				}
				remainingCurrentItems.Remove(newItem.UID);
			}

			//Delete Current Items
			foreach(KeyValuePair<string, DragPanelItemInfo> item in remainingCurrentItems)
			{
				ItemsInfo.Remove(item.Key);
			}
		}
	}

	/// <summary>
	/// Creates one prefab instance per info entry under the grid and links each one to the shared
	/// drag panel.
	/// </summary>
	void GenerateItems()
	{
		// A linked manager must have loaded first, or ItemsInfo would still be null here.
		if (m_ContentBasedOn != null && !m_ContentBasedOn.m_bAwoken)
		{
			//Make sure that the contents this copies were generated first
			m_ContentBasedOn.Awake();
		}

		if( m_Grid == null || m_DragPannel == null )
		{
			return;
		}

		if (ItemsInfo == null)
		{
			Debug.LogError("ItemsInfo is null in " + gameObject.name + " - failed to generate items in DragPanelContentManager");
			return;
		}

		if (m_RemoveCurrentItems)
		{
			LucidStaticUtils.RemoveChildren( m_Grid.gameObject, false );
		}
		
		Vector3 pos			= Vector3.zero;
		Quaternion rotation	= Quaternion.identity;
		Vector3 scale		= Vector3.one;
		GameObject itemObject = null;
		DragPanelItem item = null;
		UIDragPanelContents dragPanel = null;

		foreach(KeyValuePair<string, DragPanelItemInfo> itemPair in ItemsInfo)
		{
			itemObject = UnityEngine.Object.Instantiate( ItemPrefab ) as GameObject;

			if( itemObject != null )
			{
				//need to do this to prevent scene size bloat in the editor
				itemObject.hideFlags = HideFlags.DontSave;

				itemObject.name = itemPair.Value.GenerateName();

				// Keep the prefab's local transform, so reparenting under the grid does not change
				// its placement or scale.
				pos			= itemObject.transform.localPosition;
				rotation	= itemObject.transform.localRotation;
				scale		= itemObject.transform.localScale;

				itemObject.transform.parent			= m_Grid.gameObject.transform;
				itemObject.transform.localPosition		= pos;
				itemObject.transform.localRotation		= rotation;
				itemObject.transform.localScale		= scale;
				
				item = itemObject.GetComponent<DragPanelItem>();	//Settings script
				if( item != null )
				{
					item.Initialise( itemPair.Value );
				}
				
				dragPanel = itemObject.GetComponent< UIDragPanelContents >();	//Drag Panel scripts must be unique per object
				if( dragPanel != null )
				{
					dragPanel.draggablePanel = m_DragPannel;
				}
			}
		}
		
		//Re-set up the grid
		m_Grid.Reposition();
	}
}
