/*
 * Toggles the map: from the "MapScreen" GUI group it unpauses and returns to the previous group,
 * otherwise it opens that group.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class MapMain : MonoBehaviour
{
	public UIPanel m_MapPanel;
	
	public void OnClick()
	{
		if( GUIController.ActiveGroup != null && GUIController.ActiveGroup.m_Name == "MapScreen" )
		{
            GameState.Paused = false;

            GUIController.SwitchToPreviousGroup();
        }
        else
        {
			GUIController.SwitchToGroup( "MapScreen" );
        }
    }
}
