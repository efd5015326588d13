using System;
using System.Collections.Generic;
using UnityEngine;

public class GUILabelLink : MonoBehaviour
{
	/// <summary>
	/// Pairs a placeholder tag in the label text with a Ref whose ToString supplies the value.
	/// </summary>
	public class C_Link
	{
		public string m_Tag;
		public Ref m_rObject;
		public C_Link( string tag, Ref obj )
		{
			m_Tag = tag;
			m_rObject = obj;
		}
	}
	
	private UILabel	m_Label;
	
	private List<C_Link> m_LinkData = new List<C_Link>();
	private List<C_Link> m_KeyLinkData = new List<C_Link>();
	private string	m_InitialString = string.Empty;
	private string	m_InitialKey = string.Empty;
	private bool	m_bStarted = false;
	private bool	m_Localised = true;

	bool HasKeyLinks
	{
		get
		{
			return m_KeyLinkData.Count > 0;
		}
	}
	
	/// <summary>
	/// Visibility counts are balanced with OnEnable and OnDisable: a link added while the component
	/// is enabled on an active object is counted now, because OnEnable has already run.
	/// </summary>
	void AddLink( C_Link link, bool isKeyLink = false )
	{
		if(!m_bStarted)
		{
			Awake();
		}

		if (isKeyLink)
		{
			m_KeyLinkData.Add( link );
		}
		else
		{
			m_LinkData.Add( link );
		}
		if( isActiveAndEnabled )
		{
			link.m_rObject.IncrementVisibleCount();
		}
	}
	
	public static bool SetLink( string tag, Ref refObject, UILabel label, bool isKeyLink = false )
	{
		if( tag != null && refObject != null && label != null)
		{
			GUILabelLink link = label.GetComponent(typeof(GUILabelLink)) as GUILabelLink;
			if( link	== null )
			{
				link = label.gameObject.AddComponent<GUILabelLink>();
			}
			
			// Only the value links are checked, so a key link can be added twice with the same
			// tag.
			if( !link.Contains( tag ) )
			{
				link.AddLink( new C_Link( tag,  refObject ), isKeyLink );
				return true;
			}
		}
		return false;
	}

	public bool Contains( string tag )
	{
		foreach( C_Link link in m_LinkData )
		{ 
			if( link.m_Tag == tag )
			{
				return true;
			}
		}

		return false;
	}
	
	/// <summary>
	/// Can be called early by AddLink; m_bStarted keeps it to a single run.
	/// </summary>
	void Awake()
	{
		if(!m_bStarted)
		{
			m_bStarted = true;
			m_Label	= GetComponent(typeof(UILabel)) as UILabel;
			
			if( m_Label == null )
			{
				enabled = false;
				return;
			}
			
			UILocalize localize = GetComponent(typeof(UILocalize)) as UILocalize;
			if( localize != null )
			{
				m_InitialKey		= localize.key; // we should definitely cache the key for relocalisation purposes
				// Destroy the UILocalize component immediately, as it will not perform the parsing that we now require
				DestroyImmediate( localize );
				m_Localised = false;
			} else
			{
				m_Localised = true;
			}
			
			m_InitialString	= m_Label.text;
		}
	}
	
	void		Update()
	{
		if( m_Label != null )
		{
			string key = m_InitialKey;
			// Key links change the localisation key itself, so the string is localised again every
			// frame while they exist.
			if(	HasKeyLinks && !string.IsNullOrEmpty(m_InitialKey)) // the tricky part about this is that we should still attemp to localize in case a link has no key
			{
				key = ConfigureString( m_InitialKey, m_KeyLinkData );
				m_Localised = false;
			}
			
			if(!m_Localised)
			{
				m_InitialString = Localization.Localize( key );
				m_Localised = true;
			}
			m_Label.text = ConfigureString( m_InitialString, m_LinkData );
		}
	}
	
	string		ConfigureString( string srcString, List<C_Link> linkData )
	{
		C_Link info = null;
		for( int i = 0; i < linkData.Count; ++i )
		{
			info = linkData[i];

			// An empty tag replaces the whole string with the value and stops, so links after it
			// are ignored.
			if (string.IsNullOrEmpty(info.m_Tag)) // we've been called with a valid GUILabelLink with no tag, this means the rest of the string is the value 
			{
				srcString = info.m_rObject.ToString();
				break;
			}
			else 
			{
				srcString = srcString.Replace(info.m_Tag, info.m_rObject.ToString());
			}
		}

		return srcString;
	}
	
	void OnEnable()
	{
		for( int i = 0; i < m_LinkData.Count; ++i )
		{
			m_LinkData[i].m_rObject.IncrementVisibleCount();
		}
		
		for( int i = 0; i < m_KeyLinkData.Count; ++i )
		{
			m_KeyLinkData[i].m_rObject.IncrementVisibleCount();
		}
	}
	
	void OnDisable()
	{
		for( int i = 0; i < m_LinkData.Count; ++i )
		{
			m_LinkData[i].m_rObject.DecrementVisibleCount();
		}
		
		for( int i = 0; i < m_KeyLinkData.Count; ++i )
		{
			m_KeyLinkData[i].m_rObject.DecrementVisibleCount();
		}
	}
}
