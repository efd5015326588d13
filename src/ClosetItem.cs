using UnityEngine;
using System.Collections.Generic;

public class ClosetItem : DragPanelItem
{
	#region members
	private const string m_kLockedLabelName           = "LockedLabel";
	private const string m_kLockedLabelBackgroundName = "LockedLabelBackground";
	private const string m_kLockedLabelIconName       = "LockedLabelIcon";
	private const string m_kThumbnailName             = "Thumbnail";
	private const string m_kOutlineSpriteName         = "Outline";
	private const string m_kEquipedSpriteName         = "EquipedOutline";

	private const string m_kLockedLabelKey = "LockedItemNotice";
	private const string m_kLockedTag      = "<level>";

	//mark as dirty to sort names instead of transform position
	public const string m_kPurchasedPrefix    = "(0)";
	/// <summary>
	/// Prefixes are prepended to the object name so a name sort puts purchased items, "(0)", ahead
	/// of unpurchased ones, "(1)"; both prefixes are three characters long.
	/// </summary>
	public const string m_kNotPurchasedPrefix = "(1)";
	
	//Hold our child properties
	private UILabel  m_LockedLabel;
	private UISprite m_LockedLabelBackground;
	private UISprite m_LockedLabelIcon;
	private UISprite m_Thumbnail;
	private UISprite m_OutlineSprite;
	private UISprite m_EquipedSprite;

	//Our local information
	private bool   m_bEquiped;
	private Vector3 m_ThumbnailOrigin = new Vector3();
	#endregion


	#region properties
	//cache some C# reflection type info for quick casting
	public static readonly System.Type InfoType = typeof(ShopItem.ShopItemInfo);

	//convert our info back to a known type
	private ShopItem.ShopItemInfo m_ClosetInfo = null;
	/// <summary>
	/// Cached on the first read, so a non-null info stays the same even if m_Info is later
	/// replaced.
	/// </summary>
	public ShopItem.ShopItemInfo ClosetInfo
	{
		get
		{
			if (m_ClosetInfo == null)
			{
				m_ClosetInfo = m_Info as ShopItem.ShopItemInfo;
			}
			return m_ClosetInfo;
		}
	}

	/// <summary>
	/// Returns -1 when there is no info, which makes ItemUnlocked true at any player level; that
	/// path then reads m_Purchased from a null cast.
	/// </summary>
	public int LevelRequirement
	{
		get
		{
			return m_Info != null ? (m_Info as ShopItem.ShopItemInfo).m_LevelRequirement : -1;
		}
	}

	/// <summary>
	/// True if the player level reaches the requirement or the item is already purchased;
	/// UpdateDisplay also requires m_Purchased before it hides the price.
	/// </summary>
	public bool ItemUnlocked
	{
		get
		{
			//unlock this closet item if players reach the correct level or have it marked as purchased
			return ((LevelRequirement <= PlayerLevel.Instance.Level) || (m_Info as ShopItem.ShopItemInfo).m_Purchased);
		}
	}
	#endregion
	
	#region methods
	/// <summary>
	/// Rejects any info that is not a ShopItemInfo, because ClosetInfo and the other properties
	/// cast m_Info to that type.
	/// </summary>
	public override void Initialise(DragPanelItemInfo _info)
	{
		//Sanity Check
		if (!(_info is ShopItem.ShopItemInfo))
		{
			Debug.LogError("Attempted to initialise a ClosetItem with an incorrect info class type");
			Debug.DebugBreak();
			return;
		}

		//Setup the display
		Info = _info;
		UpdateDisplay();
	}

	public override void OnDestroy()
	{
	}

	/// <summary>
	/// Finds the six child widgets by exact name, and only once; afterwards the early return skips
	/// the scan. Returns false while any of them is missing, and display updates then do nothing.
	/// </summary>
	protected override bool StoreDisplayObjects()
	{
		if (m_LockedLabel != null && 
			m_LockedLabelBackground != null && 
			m_LockedLabelIcon != null && 
			m_Thumbnail != null && 
			m_EquipedSprite != null && 
			m_OutlineSprite != null)
		{
			return true;
		}

		Transform childTransform = null;

		for (int childIndex = 0; childIndex < gameObject.transform.childCount; ++childIndex)
		{
			childTransform = gameObject.transform.GetChild(childIndex);
			
			if (childTransform != null)
			{
				switch(childTransform.name)
				{
				case m_kLockedLabelName:
					m_LockedLabel = childTransform.GetComponent<UILabel>();
					if (m_LockedLabel == null)
					{
						Debug.LogError("Found the locked label child for item '" + gameObject.name
							+ "' but it does not have the required UILabel component.");
					}
					else
					{
						//HACK: label is in the sprite atlas thus the need to offset the Z position to render on top
						m_LockedLabel.transform.localPosition = new Vector3(m_LockedLabel.transform.localPosition.x, m_LockedLabel.transform.localPosition.y, -2);
					}
					break;
					
				case m_kLockedLabelBackgroundName:
					m_LockedLabelBackground = childTransform.GetComponent<UISprite>();
					if (m_LockedLabelBackground == null)
					{
						Debug.LogError("Found the locked label background child for item '" + gameObject.name
							+ "' but it does not have the required UISprite component.");
					}
					break;
					
				case m_kLockedLabelIconName:
					m_LockedLabelIcon = childTransform.GetComponent<UISprite>();
					if (m_LockedLabelIcon == null)
					{
						Debug.LogError("Found the locked label background child for item '" + gameObject.name
							+ "' but it does not have the required UISprite component.");
					}
					break;

				case m_kThumbnailName:
					m_Thumbnail = childTransform.GetComponent<UISprite>();
					if (m_Thumbnail == null)
					{
						Debug.LogError("Found the thumbnail child for item '" + gameObject.name
							+ "' but it does not have the required UISprite component.");
					}
					else
					{
						//HACK: label is in the sprite atlas thus the need to offset the Z position to render on top
						m_Thumbnail.transform.localPosition = new Vector3(m_Thumbnail.transform.localPosition.x, m_Thumbnail.transform.localPosition.y, -3);
						// Captured after the Z change so every later thumbnail offset is added to
						// the adjusted base position.
						m_ThumbnailOrigin = m_Thumbnail.transform.localPosition;
					}
					break;
					
				case m_kOutlineSpriteName:
					m_OutlineSprite = childTransform.GetComponent<UISprite>();
					if (m_OutlineSprite == null)
					{
						Debug.LogError("Found the outline sprite child for item '" + gameObject.name
							+ "' but it does not have the required UISprite component.");
					}
					break;
					
				case m_kEquipedSpriteName:
					m_EquipedSprite = childTransform.GetComponent<UISprite>();
					if (m_EquipedSprite == null)
					{
						Debug.LogError("Found the equiped sprite child for item '" + gameObject.name
							+ "' but it does not have the required UISprite component.");
					}
					else
					{
						// Fixed depth keeps the equipped outline drawn above the other item
						// sprites.
						m_EquipedSprite.depth = 4;
					}
					break;
				}

				//Found all children, exit the traversal
				if (m_LockedLabel != null && 
					m_LockedLabelBackground != null && 
					m_LockedLabelIcon != null && 
					m_Thumbnail != null && 
					m_EquipedSprite != null && 
					m_OutlineSprite != null)
				{
					break;
				}
			}
		}

		return (m_LockedLabel != null && 
				m_LockedLabelBackground != null && 
				m_LockedLabelIcon != null && 
				m_Thumbnail != null && 
				m_EquipedSprite != null && 
				m_OutlineSprite != null);
	}

	/// <summary>
	/// Shows the item only in the current category, only if it is owned or always shown in the
	/// closet, and only if it has no owner or its owner is the secondary pet. Hidden items skip the
	/// display update.
	/// </summary>
	public override void Refresh()
	{
		//only display my self if i belong to the current category
		bool show = (ClosetMain.CategoryState == (Info as ShopItem.ShopItemInfo).m_Type) && (ClosetInfo.m_Purchased || ClosetInfo.m_bAlwaysShowInCloset);

		//and my owner needs to match or be equal to null (i.e. everyone can wear it)
		string owner = (Info as ShopItem.ShopItemInfo).m_Owner;
		if (show && !string.IsNullOrEmpty(owner) && (owner != PetManager.SecondaryPet.m_PetName))
		{
			show = false;
		}

		gameObject.SetActive(show);
		
		if (gameObject.activeSelf)
		{
			UpdateDisplay();
		}
	}

	protected override void UpdateDisplay()
	{
		//Do not update display until all references are stored
		if (!StoreDisplayObjects() || ClosetInfo == null)
		{
			return;
		}

		if (ClosetInfo.m_Purchased)
		{
			//make sure that we dont have the missing prefix
			if (gameObject.name.StartsWith(m_kNotPurchasedPrefix))
			{
				// Strips the other prefix first so an item never carries both, e.g. "(1)Hat"
				// becomes "(0)Hat".
				gameObject.name = gameObject.name.Remove(0, m_kNotPurchasedPrefix.Length);
			}

			//mark us as unlocked
			if (!gameObject.name.StartsWith(m_kPurchasedPrefix))
			{
				gameObject.name = m_kPurchasedPrefix + gameObject.name;
			}
		}
		else
		{
			//remove the unlocked prefix
			if (gameObject.name.StartsWith(m_kPurchasedPrefix))
			{
				gameObject.name = gameObject.name.Remove(0, m_kPurchasedPrefix.Length);
			}

			//make sure that we have a missing prefix
			if (!gameObject.name.StartsWith(m_kNotPurchasedPrefix))
			{
				gameObject.name = m_kNotPurchasedPrefix + gameObject.name;
			}
		}

		// Locked means not purchased; the price label, its background and its icon appear only
		// then.
		bool unlocked               = ItemUnlocked && ClosetInfo.m_Purchased;
		gameObject.GetComponent<Collider>().enabled = true;
		m_EquipedSprite.gameObject.SetActive(m_bEquiped);
		m_LockedLabel.gameObject.SetActive(!unlocked);
		if (!unlocked){ m_LockedLabel.text = string.Format("{0}", ClosetInfo.m_Cost); }
		m_LockedLabelBackground.gameObject.SetActive(!unlocked);
		m_LockedLabelIcon.gameObject.SetActive(!unlocked);
		m_Thumbnail.gameObject.SetActive(true);//show everything

		//Update our thumbnail
		FormatThumbnail(m_Thumbnail, m_ThumbnailOrigin, ClosetInfo);
		m_Thumbnail.color = (m_Info as ShopItem.ShopItemInfo).m_ColourTint;
	}
	
	/// <summary>
	/// The offset is applied from the stored origin and the scale to the sprite's own size, so
	/// repeated calls do not drift.
	/// </summary>
	public static void FormatThumbnail(UISprite thmubnail, Vector3 originalPosition, ShopItem.ShopItemInfo info)
	{
		//Update our thumbnail
		thmubnail.spriteName = info.m_SpriteName;
		thmubnail.MakePixelPerfect();
		Vector3 xyOffset = new Vector3(info.m_SpriteOffset.x, info.m_SpriteOffset.y, 0.0f);
		thmubnail.transform.localPosition = originalPosition + xyOffset;
		thmubnail.transform.localScale *= info.m_SpriteScale;
	}

	public void SetEquip(bool value)
	{
		m_bEquiped = value;
	}

	/// <summary>
	/// An unpurchased item opens the credit or confirmation dialog and asks SetWearable to put it
	/// on with false. The equipped flag takes whatever SetWearable returns. With no secondary pet
	/// the flag is left unchanged.
	/// </summary>
	public void Equip()
	{
		bool equiped = true;

		//Check if the item not purchased
		if (!ClosetInfo.m_Purchased)
		{
			if (GameCredit.Instance.InGameCredit < ClosetInfo.m_Cost)
			{
				//Show the not enough credit notification
				GUIController.SwitchToGroup("PurchaseNotEnoughCredits");
			}
			else
			{
				//Show the confirmation menu
				GUIController.SwitchToGroup("PurchaseConfirmation");
			}

			//Dont equip the item yet
			equiped = false;
		}

		//Equip the selected item
		if (PetManager.HasSecondaryPet)
		{
			SetEquip(PetManager.SecondaryPet.SetWearable(ClosetInfo, equiped));
		}

		//Check if we failed to equip the item
		if (!m_bEquiped) { Debug.LogWarning("Failed to equip closet item: " + ClosetInfo.UID); }
		UpdateDisplay();
	}

	/// <summary>
	/// Changes only the local flag; the pet's wearable is not touched.
	/// </summary>
	public void Unequip()
	{
		//Unequiped the item without notifying the owner
		SetEquip(false);
		UpdateDisplay();
	}


	public void OnDragDropStart()
	{
		if (!StoreDisplayObjects())
		{
			return;
		}

		//hide these objects when dragging so we are not misled on what we are dragging
		m_EquipedSprite.gameObject.SetActive(false);
		m_OutlineSprite.gameObject.SetActive(false);
	}

	public void OnDragDropStop()
	{
		//when we stop dragging we dont want to show our objects just yet, not until we finish snapping back into place
	}
	#endregion
}
