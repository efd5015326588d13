/*
 * Adds to inspection info by forwarding clicks to a linked UsableObjectMain, using that object's
 * name as the inspection key, and registering itself with it on Start so the main object can reach
 * back.
 */
using UnityEngine;

public class UsableObjectInfo : InspectableObjectInfo 
{
	public UsableObjectMain m_UsableObjectMain;
	
	public override void OnClick ()	
	{
		base.OnClick ();
		
		if (m_UsableObjectMain == null)
		{
			return;
		}
			
		m_UsableObjectMain.OnClick();
	}
	
		
	// GameKey - indentifies the inspection dialogue to activate
	public override string GameKey
	{
		get
		{
			return m_UsableObjectMain != null? m_UsableObjectMain.name : gameObject.name;
		}
	}

	protected override void Start()
	{
		base.Start();

		if (m_UsableObjectMain != null)
			m_UsableObjectMain.GameInfo = this;
	}

}
