using UnityEngine;
using System;

public class ClosetMain : UsableObjectMain, IAnimBehaviourStandIdleState
{
	#region members
	public ParticleSystem m_OnDropParticle;
	public Collider m_ActivationVolume;
	public CharacterAudioOptionAsset	m_OnStartVO;

	private static DragPanelContentManager m_ContentManager;
	private GameObject    m_DragItem   = null;//Indicates if user started drag and dropping
	private ClosetItem    m_ActiveItem = null;//selected closet item

	//Private class variables
	public UILabel m_CategoryLabel;
	private static UILabel s_CategoryLabel;
	private bool m_bEquippedSomething = false; //For achieving HAPPINESS;
	#endregion


	#region properties
	public ClosetItem ActiveItem
	{
		get{ return m_ActiveItem; }
	}

	/// <summary>
	/// Starts at Max so the first real category assignment counts as a change and triggers a
	/// refresh.
	/// </summary>
	private static ShopMain.ECategories m_CategoryState = ShopMain.ECategories.Max;
	public static ShopMain.ECategories CategoryState
	{
		get{ return m_CategoryState; }
		// The setter refreshes all items and the label only when the value actually changes.
		set
		{
			//mark that we are dirty and need to refresh
			if (m_CategoryState != value)
			{
				m_CategoryState = value;
				RefreshContents();

				if (s_CategoryLabel != null)
				{
					s_CategoryLabel.text = GetCategoryText(m_CategoryState);
				}
			}
		}
	}

	/// <summary>
	/// Builds keys such as "Category_&lt;pet&gt;_Hats". Any category not listed leaves the key
	/// ending in an underscore.
	/// </summary>
	public static string GetCategoryText(ShopMain.ECategories p_Category)
	{
		// Generate a string to use in localisation
		string lLocalisationString = "Category_" + PetManager.SecondaryPet.m_PetName + "_";
		switch (p_Category)
		{
			case ShopMain.ECategories.Accessories:      lLocalisationString += "Accessories";   break;
			case ShopMain.ECategories.Hats:             lLocalisationString += "Hats";          break;
			case ShopMain.ECategories.LowerClothes:     lLocalisationString += "Lower";         break;
			case ShopMain.ECategories.Shoes:            lLocalisationString += "Shoes";         break;
			case ShopMain.ECategories.UpperClothes:     lLocalisationString += "Upper";         break;
		}

		// Localise the string
		return Localization.Localize(lLocalisationString);
	}

	public bool bDraggingItem
	{
		get {return m_DragItem != null;}
	}
	#endregion


	#region methods
	// Use this for initialization
	public override void Start () 
	{
		//Use base functionality
		base.Start();

		//Grab the drag panel manager
		m_ContentManager = gameObject.GetComponent<DragPanelContentManager>();

		s_CategoryLabel = m_CategoryLabel;

		if (m_ActivationVolume != null)
		{
			m_ActivationVolume.enabled = false;
		}
	}

	/// <summary>
	/// The "Boy" and "Girl" group suffixes depend on these exact pet names; any other pet uses the
	/// base group.
	/// </summary>
	private string ClosetGUIName
	{
		get
		{
			string guiGroup = m_UsableGUI;
			if (PetManager.SecondaryPet.m_PetName == "Max")
			{
				guiGroup += "Boy";
			}
			else if (PetManager.SecondaryPet.m_PetName == "Rosie")
			{
				guiGroup += "Girl";
			}
			return guiGroup;
		}

	}

	protected override bool UsableStart() 
	{
		bool res = base.UsableStart ();

		if (res)
		{
			// The closet opens on its first tab.
			CategoryState = ShopMain.ECategories.Hats;
			GUIController.SwitchToGroup ("ActivityWaitOnPose");
		}

		m_bEquippedSomething = false;

		// If the user left a dragged item at the side of the screen and returned to the closet
		// Unity calls OnDrag continually, so the item would start dragging around again
		// Setting this here prevents that
		DragDropItem.s_ActiveItem = null;

		return res;
	}

	public void StandIdleOnStateEnter()
	{
		//Mark the contents as needing to be refreshed
		RefreshContents();

		if (m_ActivationVolume != null)
		{
			m_ActivationVolume.enabled = true;
		}
		else
		{
			Debug.LogError("Failed to find the Activation Volume for the closet; User will be unable to equip items.");
		}

		if(m_OnStartVO != null)
			m_OnStartVO.Play();

		GUIController.SwitchToGroup(ClosetGUIName);
	}

	protected override bool UsableQuit() 
	{
		// res is always false here, so the base quit always runs and this method always returns
		// true.
		bool res = false;

		if (m_ActivationVolume != null)
		{
			m_ActivationVolume.enabled = false;
		}

		// Using base.UsableQuit() ends the closet session (and exits the closet)
		if (!res)
		{
			base.UsableQuit();
		}

		// Happiness is awarded at most once per session, however many items were dropped.
		if (m_bEquippedSomething)
		{
			// Happiness Track : Throw Closet
			PlayerStats.Instance.AddHappiness(PlayerStats.EActivityType.DressUp);
		}

		// Just in case the user put a closet item in the drag state when they left the closet via the back button.
		DragDropItem.s_ActiveItem = null;

		return true;
	}

	//This function is called when the object is pressed or released
	private void OnPress(bool pressed)
	{
		//Cache our hit object
		GameObject hitObject = UICamera.lastHitGameObject;

		//We have released the object, if we are dragging it stop the drag
		if (pressed)
		{
			// Remembers the pressed object so that OnClick can ignore clicks while an item is
			// being dragged.
			m_DragItem = hitObject;
		}
		else if (m_DragItem == hitObject)
		{
			m_DragItem = null;
		}
	}

	/// <summary>
	/// The outfit animation, the happiness flag and the particle effect all run even when the
	/// dropped object is not a ClosetItem or the purchase dialog was shown.
	/// </summary>
	private void OnDrop(GameObject go)
	{
		//Cache our current active item
		ClosetItem currentItem = go.GetComponent<ClosetItem>();
		m_ActiveItem = currentItem;
		
		if (currentItem != null)
		{
			//Equip our current item
			currentItem.Equip();
		}

		// Outfit Closet Audio Track
		switch (m_CategoryState)
		{
			case ShopMain.ECategories.Accessories:		PetManager.SecondaryPet.PlayOutfitAnimation("OC_Accessories");		break;
			case ShopMain.ECategories.Hats:				PetManager.SecondaryPet.PlayOutfitAnimation("OC_Head");					break;
			case ShopMain.ECategories.LowerClothes:		PetManager.SecondaryPet.PlayOutfitAnimation("OC_Lower");				break;
			case ShopMain.ECategories.Shoes:			PetManager.SecondaryPet.PlayOutfitAnimation("OC_Shoe");					break;
			case ShopMain.ECategories.UpperClothes:		PetManager.SecondaryPet.PlayOutfitAnimation("OC_Upper");				break;
		}

		// Happiness Track : Throw Closet
		m_bEquippedSomething = true;

		PlayDropClothesEffect();
	}

	public static void RefreshContents()
	{
		//Target the closet items
		if (m_ContentManager != null)
		{
			//Refresh the content manager
			m_ContentManager.RefreshContent();

			//Refresh the drag panel
			m_ContentManager.RefreshDragPannel();
		}
	}

	public override void OnClick()
	{
		if (bDraggingItem)
			return;

		base.OnClick();

		//Cache the clicked object
		GameObject hitObject = UICamera.lastHitGameObject;

		//Which button is it?
		switch(hitObject.name)
		{
		case "ResetButton":
			OnResetButtonClick();
			break;
					
		case "QuitButton":

			ChallengeManager.Instance.MarkChallengeComplete(ChallengeManager.InteractionType.DressUp);
			DragDropItem.s_ActiveItem = null;

			break;

		case "BackButtonCloset":

			if (m_ReturnGUI.Length > 0)
				GUIController.SwitchToGroup(m_ReturnGUI);

			CameraTargetController ctController = Camera.main.GetComponent<CameraTargetController>();
			if (ctController != null && m_ReturnCameraTarget)
			{
				// flush out any queued info, that may mess up camera targeting
				ctController.ForceFinishTransition();
				ctController.QueueTarget(m_ReturnCameraTarget, CameraTargetController.ETransitionType.ETT_LerpNoMove, null, null, false);
			}

			ChallengeManager.Instance.MarkChallengeComplete(ChallengeManager.InteractionType.DressUp);
			DragDropItem.s_ActiveItem = null;

			break;

		default:
			break;
		}


		//Check if its a clear button
		if (hitObject.name.Contains("ClearButton"))
		{
			//Clear the clothes
			OnClearButtonClick();
		}

		//Check if its a category tab, named after its category, e.g. "HatsTab"
		if (ShopMain.StringToECategories(hitObject.name.Replace("Tab", "")) != ShopMain.ECategories.Max)
		{
			CategoryState = ShopMain.StringToECategories(hitObject.name.Replace("Tab", ""));
		}
	}

	private void OnClearButtonClick()
	{
		//Clear the clothes
		if (PetManager.HasSecondaryPet)
		{
			PetManager.SecondaryPet.SetWearable(null, CategoryState);
		}

		//Force a refresh
		RefreshContents();
	}
	
	private void OnResetButtonClick()
	{
		//Reset everything to base value
		for (ShopMain.ECategories category = ShopMain.ECategories.Hats; PetManager.HasSecondaryPet && category < ShopMain.ECategories.Max; ++category)
		{
			PetManager.SecondaryPet.SetWearable(null, category);
		}

		//Force a refresh
		RefreshContents();
	}

	/// <summary>
	/// Relies on m_ActiveItem having been set by the last OnDrop. Credit is deducted with no
	/// balance check here; Equip made that check before showing this dialog.
	/// </summary>
	public void MESSAGE_PurchaseConfirm()
	{
		//Catch the invalid case
		if (m_ActiveItem == null)
		{
			//Return back to the closet
			GUIController.SwitchToGroup(ClosetGUIName);
			return;
		}

		//Deduct cost and mark it as purchased
		GameCredit.Instance.ChangeInGameCredit(-m_ActiveItem.ClosetInfo.m_Cost);
		m_ActiveItem.ClosetInfo.m_Purchased = true;

		//Save the item information
		m_ActiveItem.ClosetInfo.Save();
		m_ActiveItem.Refresh();
		PetManager.SecondaryPet.Save();
		PetManager.SecondaryPet.PlayAnimation("Happy", true);

		//Return back to the closet
		GUIController.SwitchToGroup(ClosetGUIName);

		// Clear the cache of the Purchase tracked data as new items have become unlocked
		TrackedData lTrackedData = PlayerStats.Instance.GetTrackedData(m_ActiveItem.ClosetInfo.UID + "Purchased");
		if (lTrackedData != null)
			lTrackedData.ForceRefreshValue();
	}
	
	public void MESSAGE_PurchaseCancel()
	{
		//Catch the invalid case
		if (m_ActiveItem == null)
		{
			//Return back to the closet
			GUIController.SwitchToGroup(ClosetGUIName);
			return;
		}

		// Cancelling restores whatever was worn before in this item's slot, or empties the slot if
		// nothing was.
		ShopItem.ShopItemInfo prevItem = PetManager.SecondaryPet.PreviouslyEquipedItems[(int)m_ActiveItem.ClosetInfo.m_Type];
		if (prevItem == null)
		{
			PetManager.SecondaryPet.SetWearable(null, m_ActiveItem.ClosetInfo.m_Type);
		}
		else
		{
			PetManager.SecondaryPet.SetWearable(prevItem, true);
		}
		PetManager.SecondaryPet.PlayAnimation("Sad", true);

		//Return back to the closet
		GUIController.SwitchToGroup(ClosetGUIName);
	}

	public override void OnNavigationStop(GameObject target)
	{
		//Use base implementation
		base.OnNavigationStop(target);

		//Call the standing state
		if (m_bNavigationStopped == true)
		{
			StandIdleOnStateEnter();
		}
	}

	private void PlayDropClothesEffect()
	{
		if (PetManager.HasSecondaryPet)
		{
			if (m_OnDropParticle != null)
			{
				Vector3 particlePos;
				float   petHeight = 1.5f; //default height if no renderer
				Renderer petRenderer = PetManager.SecondaryPet.GetComponent<Renderer>();
				if (petRenderer != null)
				{
					petHeight = petRenderer.bounds.size.y;
				}

				particlePos = PetManager.SecondaryPet.transform.position;
				switch (m_CategoryState)
				{
				case ShopMain.ECategories.Accessories:
					particlePos.y += petHeight * 0.75f;
					break;
					
				case ShopMain.ECategories.Hats:
					particlePos.y += petHeight * 1.1f;
					break;
					
				case ShopMain.ECategories.LowerClothes:
					particlePos.y += petHeight * 0.3f;
					break;
					
				case ShopMain.ECategories.Shoes:
					particlePos.y += petHeight * 0.1f;
					break;
					
				case ShopMain.ECategories.UpperClothes:
					particlePos.y += petHeight * 0.75f;
					break;
				}

				m_OnDropParticle.transform.position = particlePos;

				m_OnDropParticle.Play();
			}
		}
	}

	#endregion

}
