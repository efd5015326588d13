/*
 * Pairs a data record with the components that display it: each DragPanelItemInfo keeps a UID and
 * a list of DragPanelItem components, which register themselves through the Info setter.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;

public abstract class DragPanelItemInfo
{
	public string UID { get; set; }
	public abstract string GenerateName();
	public List<DragPanelItem> LinkedComponents = new List<DragPanelItem>();	//So that when we revert we can refresh linked component displays.
		
	public abstract void Revert();
	public abstract void Save();
	public abstract void Init(JSONNode data);
}

public abstract class DragPanelItem : MonoBehaviour 
{
	public DragPanelItemInfo Info
	{
		get { return m_Info; }
		set
		{
			m_Info = value;
			// The Contains check keeps a component listed only once if the same record is assigned
			// again; a null record only triggers a redraw.
			if (m_Info != null && !m_Info.LinkedComponents.Contains(this))
				m_Info.LinkedComponents.Add(this);
			UpdateDisplay();
		}
	}
	
	protected DragPanelItemInfo m_Info;

	public abstract void Initialise( DragPanelItemInfo _info );
	public abstract void OnDestroy();
	protected abstract bool StoreDisplayObjects();
	public abstract void Refresh();
	protected abstract void UpdateDisplay();
}
