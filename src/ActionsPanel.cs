/*
 * Fills a scrollable table with one item per visible action challenge each time the panel is
 * enabled, and destroys those items when it is disabled. OnEnable instantiates the item prefab,
 * initialises it from its challenge, parents it under the table and hooks it to the draggable
 * panel. OnDisable tears down the table's children, so the next enable rebuilds them from current
 * challenge data.
 */
using UnityEngine;

public sealed class ActionsPanel : MonoBehaviour
{
	[SerializeField]
	private ActionsPanelItem m_ItemPrefab;

	[SerializeField]
	private UIDraggablePanel m_DraggablePanel;

	[SerializeField]
	private UITable m_Table;

	void Awake()
	{
		LucidStaticUtils.ObjectIsNull( m_ItemPrefab );
	}

	void OnEnable()
	{
		int numChallenges = GameChallenges.instance.m_Actions.Length;

		for ( int i = 0; i < numChallenges; i++ )
		{
			ChallengeObject challenge = GameChallenges.instance.m_Actions[i];

			if ( challenge.m_IsHidden )
			{
				continue;
			}

			GameObject instantiatedObj = Instantiate( m_ItemPrefab.gameObject ) as GameObject;
			m_Table.children.Add( instantiatedObj.transform );

			ActionsPanelItem item = instantiatedObj.GetComponent( typeof( ActionsPanelItem ) ) as ActionsPanelItem;
			item.Init( challenge );

			// Local scale is reset after parenting to the table, so each item keeps the prefab's
			// unit size.
			instantiatedObj.transform.parent = m_Table.transform;
			instantiatedObj.transform.localScale = Vector3.one;

			UIDragPanelContents dragContents = instantiatedObj.GetComponent( typeof( UIDragPanelContents ) ) as UIDragPanelContents;

			// An item whose prefab lacks drag contents is still listed but does not scroll the
			// panel.
			if ( dragContents != null )
			{
				dragContents.draggablePanel = m_DraggablePanel;
			}
		}

		// Reposition the table so our drag panel can calculate the proper bounds.
		m_Table.Reposition();
	}

	void OnDisable()
	{
		// Could be better optimised by using a pool - but costs are pretty small (5 instantiations).

		Transform t = m_Table.transform;
		int childCount = t.childCount;

		for ( int i = childCount - 1; i >= 0; i-- )
		{
			Destroy( t.GetChild( i ).gameObject );
		}
	}

	void OnClick()
	{
		Collider col = UICamera.lastHit.collider;

		ActionsPanelItem item = col.GetComponent( typeof( ActionsPanelItem ) ) as ActionsPanelItem;

		if ( item != null )
		{
		}
	}
}
