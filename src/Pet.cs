using UnityEngine;
using System;
using System.Collections.Generic;

public class Pet : SerializableObject
{
    public string m_PetName = "null";
	
	public GameObject m_ModelPrefab;
	private GameObject m_ModelPrefabInstance;
	
	public string m_StartingAnimation;						// Animation to be played as an ambient animation at startup
	
	private Animator m_Animator;							// this is the animator in the children
	private PetController m_Controller;						// One level up from this
	
	private SkinnedMeshRenderer[] m_WearableRenderers = new SkinnedMeshRenderer[ShopMain.NumCategories];
	
    [SerializeField]
	public List<TriggerableAudio> m_AudioClips = new List<TriggerableAudio>();
	
	/// <summary>
	/// Both arrays are indexed by slot index from CategoryTypeToSlotIndex (0 to 4), not by the raw
	/// category value.
	/// </summary>
	private ShopItem.ShopItemInfo[] m_EquipedItems = new ShopItem.ShopItemInfo[ShopMain.NumCategories];
	private ShopItem.ShopItemInfo[] m_PreviouslyEquipedItems = new ShopItem.ShopItemInfo[ShopMain.NumCategories];
	// Hackity hack.
	private SkinnedMeshRenderer m_HoneyFaceRenderer;
	private SkinnedMeshRenderer m_ScarfRenderer;
	private GameObject m_HoneyFacePrefab;
    
    public Animator GetAnimator{ get { return m_Animator; } }
    
    public PetController Controller{ get { return m_Controller; } }

    void Awake()
    {
		// Do error checking and make sure everything that needs to be defined is defined.
		if (m_ModelPrefab == null)
		{
			Debug.LogError("Pet '" + this.name + "' does not have a model prefab!");
			Destroy(this);
			return;
		}
		
		m_ModelPrefabInstance = GameObject.Instantiate(m_ModelPrefab, transform.position, transform.rotation) as GameObject;
		
		if (m_ModelPrefabInstance == null)
		{
			Debug.LogError("Pet '" + this.name + "' model prefab failed to instantiate for some reason!");
			Destroy(this);
			return;
		}
		
		// The instance is parented after spawning at this object's pose, so the Animator found
		// next belongs to the model.
		m_ModelPrefabInstance.transform.parent = gameObject.transform;
		
		// At this point, we know the model prefab exists and it is instantiated
		m_Animator = GetComponentInChildren<Animator>(); // Note - it's in the children.
		
		// Can't do anything without the animator
		if (m_Animator == null)
		{
			// Returning here leaves the controller and wearables unset, so later calls see null
			// renderers and do nothing.
			return;
		}
		
		m_Controller = GetComponent<PetController>();
		
		if (m_Controller != null)
		{
			m_Controller.Animator = m_Animator;
		}
		else
		{
			Debug.LogError("Pet '" + this.name + "' has no PetController!");
		}
        
        if (m_Controller != null)
        {
            m_Controller.Target = m_Animator.gameObject;
        }

        GatherWearables();
    }
	
	private void GatherBones()
	{
		SkinnedMeshRenderer[] rends = m_ModelPrefabInstance.GetComponentsInChildren<SkinnedMeshRenderer>();
		for (int i = 0; i < rends.Length; ++i)
		{
			Debug.Log("SkinnedMeshRenderer : " + rends[i].name + " : Num bones " + rends[i].bones.Length);
			for (int j = 0; j < rends[i].bones.Length; ++j)
			{
				Debug.Log("\tBone : " + rends[i].bones[j].name);
			}
		}
	}
	
	public Transform GetBone(string p_Name)
	{
		// The path assumes the model has a child named BigBear_Rig; for other rigs this returns
		// null.
		return m_ModelPrefabInstance.transform.FindChild("BigBear_Rig/" + p_Name);
	}
	
	private void GatherWearables()
	{
        // The Bear uses dedicated scarf and honey renderers under its first child; other pets use
        // the per-category renderer array.
        if (m_PetName == "Bear")
        {
			if (m_ModelPrefabInstance.transform.childCount > 0)
			{
				Transform tr = m_ModelPrefabInstance.transform.GetChild(0).Find ("Bear_Scarf_Mesh");
				if (tr)
				{
					m_ScarfRenderer = tr.GetComponent<SkinnedMeshRenderer>();
				}
				tr = m_ModelPrefabInstance.transform.GetChild(0).Find ("Honey_Mesh");
				if (tr)
				{
					m_HoneyFaceRenderer = tr.GetComponent<SkinnedMeshRenderer>();
				}
			}
		}
		else
		{
			// Grab the ShopMain.ECategories enum and get all SkinnedMeshRenderers in the m_ModelPrefabInstance root node that have the special childnodes we know are there
			for (int i = 0; i < m_WearableRenderers.Length; ++i)
			{
				// need to stringize the enum
				string category = CategoryToString((ShopMain.ECategories) i);
				// Only Hats and Accessories have a name, so only those array entries can be
				// filled; the rest stay null.
				if (string.IsNullOrEmpty(category))
					continue;

                // Expected child name is pet name, category name and Mesh, for example
                // Cat_Hat_Mesh for a pet named Cat.
                Transform tr = m_ModelPrefabInstance.transform.Find(m_PetName + "_" + category + "_Mesh");
				if (tr)
				{
					m_WearableRenderers[i] = tr.GetComponent<SkinnedMeshRenderer>();
				}
			}
			
		}
	}
	
	
	// accessors
	public ShopItem.ShopItemInfo LastEquipedItem
	{
		get
		{
			return m_LastEquipedItem;
		}
	}
	
	public ShopItem.ShopItemInfo[] EquipedItems
	{
		get
		{
			return m_EquipedItems;
		}
	}
	
	public ShopItem.ShopItemInfo[] PreviouslyEquipedItems
	{
		get
		{
			return m_PreviouslyEquipedItems;
		}
	}
	
	// Helper Functions
	public static int CategoryTypeToSlotIndex(ShopMain.ECategories category)
	{
		switch (category)
		{
		case ShopMain.ECategories.Hats:
			return 0;
		case ShopMain.ECategories.UpperClothes:
			return 1;
		case ShopMain.ECategories.LowerClothes:
			return 2;
		case ShopMain.ECategories.Shoes:
			return 3;
		case ShopMain.ECategories.Accessories:
			return 4;
		default:
			break;
		}
		// Returns -1 for categories with no slot; callers that index the arrays with it would go
		// out of range.
		return -1;
	}
	
	public static ShopMain.ECategories SlotIndexToCategoryType(int idx)
	{
		switch (idx)
		{
		case 0:
			return ShopMain.ECategories.Hats;
		case 1:
			return ShopMain.ECategories.UpperClothes;
		case 2:
			return ShopMain.ECategories.LowerClothes;
		case 3:
			return ShopMain.ECategories.Shoes;
		case 4:
			return ShopMain.ECategories.Accessories;
		default:
			break;
		}
		return ShopMain.ECategories.Max;
	}
	
	public static string CategoryToString(ShopMain.ECategories p_Category)
	{
		switch (p_Category)
		{
			case ShopMain.ECategories.Hats:
				return "Hat";
			case ShopMain.ECategories.Accessories:
			{
				return "Accessories";
			}
		}
		// Empty result means the category has no wearable mesh and is skipped by GatherWearables.
		return string.Empty;
	}
	
	public void EquipHoneyFace(bool p_On)
	{
		if (m_HoneyFaceRenderer == null)
			return;
		
		if (p_On)
		{
			if (m_HoneyFacePrefab == null)
			{
				// The loaded prefab is cached in this field, so the resource load happens once per
				// pet.
				m_HoneyFacePrefab = Resources.Load("Honey_01", typeof(GameObject)) as GameObject;
			}
			
			// should be there, just in case it isn't return anyway
			if (m_HoneyFacePrefab == null)
			{
				return;
			}
			
			// Create an instance of the model prefab so we can set a new mesh
			GameObject tempInstance = null;
			Mesh theHoneyFace = null;
			Material theMat = null;
			
			// A temporary instance is made only to read the renderer's shared mesh and material,
			// then destroyed below.
			tempInstance = GameObject.Instantiate(m_HoneyFacePrefab.transform.GetChild (0).gameObject, transform.position, transform.rotation) as GameObject;
			
			SkinnedMeshRenderer smr = tempInstance.GetComponentInChildren<SkinnedMeshRenderer>();
			if (smr != null)
			{
				theHoneyFace = smr.sharedMesh;
				theMat = smr.sharedMaterial;
			}
			
			m_HoneyFaceRenderer.sharedMesh = theHoneyFace;
			m_HoneyFaceRenderer.sharedMaterial = theMat;
			
			// done, if there was a temporary prefab destroy it
			if (m_HoneyFacePrefab)
			{
				// Destroy the instance of the prefab.
				UnityEngine.Object.Destroy(tempInstance); // you're done!
				// Free any unused resources.
				Resources.UnloadUnusedAssets();
			}
		}
		else
		{
			m_HoneyFaceRenderer.sharedMesh = null;
			m_HoneyFaceRenderer.sharedMaterial = null;
		}
	}
    
    public void HackAddScarf()
    {
        GameObject scarfPrefab = Resources.Load("Scarf_01", typeof(GameObject)) as GameObject;
	    
        if (scarfPrefab == null)
            return;
	    
	    // Create an instance of the model prefab so we can set a new mesh
	    GameObject tempInstance = null;
	    Mesh theScarf = null;
	    Material theMat = null;
	    
        tempInstance = GameObject.Instantiate(scarfPrefab.transform.GetChild (0).gameObject, transform.position, transform.rotation) as GameObject;
	    
	    SkinnedMeshRenderer smr = tempInstance.GetComponentInChildren<SkinnedMeshRenderer>();
	    if (smr != null)
	    {
		    theScarf = smr.sharedMesh;
		    theMat = smr.sharedMaterial;
	    }
	    
	    if (m_ScarfRenderer != null)
	    {
		    m_ScarfRenderer.sharedMesh = theScarf;
		    m_ScarfRenderer.sharedMaterial = theMat;
	    }
	    
        // done, if there was a temporary prefab destroy it
        if (scarfPrefab)
        {
	        // Destroy the instance of the prefab.
	        UnityEngine.Object.Destroy(tempInstance); // you're done!
	        // Free any unused resources.
	        Resources.UnloadUnusedAssets();
        }
    }

    private ShopItem.ShopItemInfo m_LastEquipedItem;
    public bool SetWearable(ShopItem.ShopItemInfo itemInfo, bool bSave = true)
    {
        if (itemInfo == null)
        {
            Debug.LogError("Trying to equip a null ShopItem.ShopItemInfo!");
            return false;
        }
        
		string itemName = itemInfo.UID;

		bool success = false;
		
		if (string.IsNullOrEmpty(itemInfo.m_TextureReplace))
		{
	        GameObject outfitPrefab = Resources.Load(itemName, typeof(GameObject)) as GameObject;
			success = outfitPrefab != null && SetWearable(outfitPrefab, itemInfo.m_Type);
		}
		else
		{
			success = MaterialTextureReplace.SetTexture(this.gameObject, itemInfo.m_Type, itemInfo.m_TextureReplace);
		}
        
		if (success == true)
		{
        	int idx = CategoryTypeToSlotIndex(itemInfo.m_Type);

			// The old item is kept as previous before being replaced, so one step of history per
			// slot is available.
			m_PreviouslyEquipedItems[idx] = m_EquipedItems[idx];
			
			// UnEquip the item to set highlight to unselected
            ShopItem.ShopItemInfo linkedItemInfo = m_EquipedItems[idx];
            if ( linkedItemInfo != null )
            {
                foreach (DragPanelItem dragPanelItem in linkedItemInfo.LinkedComponents)
                {
                    if (dragPanelItem is ClosetItem)
                    {
                        (dragPanelItem as ClosetItem).Unequip();
                    }
                }
            }
			
			// Set the new item
	        m_EquipedItems[idx] = itemInfo;
			// Set highlight for the item...
            if ( m_EquipedItems[idx] != null )
            {
                foreach (DragPanelItem dragPanelItem in m_EquipedItems[idx].LinkedComponents)
                {
                    if (dragPanelItem is ClosetItem)
                    {
                        (dragPanelItem as ClosetItem).SetEquip(true);
                    }
                }
            }
			// Save!
			if (bSave == true)
			{
        		Save();
			}
            return true;
        }
        return false;
    }
	
	/// <summary>
	/// A null outfit means unequip: only this path clears the slot and saves, while equipping
	/// leaves slot bookkeeping to the caller.
	/// </summary>
	public bool SetWearable(GameObject inOutfit, ShopMain.ECategories inType)
	{
        GameObject tempInstance = null;
        Mesh theClothing = null;
        Material theMat = null;
        
        // get the type out
        int idx = CategoryTypeToSlotIndex(inType);
        ShopItem.ShopItemInfo itemInfo = m_EquipedItems[idx];
        
        // needs to be either the one being equiped, or the one wanting to be taken off
        if ( itemInfo == null && inOutfit == null)
        {
            return false;
        }
        
        if ( inOutfit == null )
        {
            // Unequipping a texture-replacement item resets the texture by passing null.
            if (!string.IsNullOrEmpty(itemInfo.m_TextureReplace))
            {
                MaterialTextureReplace.SetTexture(this.gameObject, itemInfo.m_Type, null);
            }
        }

        // place holders to be ready to unequip
        if ( itemInfo != null )
        {
            foreach (DragPanelItem dragPanelItem in itemInfo.LinkedComponents)
            {
                if (dragPanelItem is ClosetItem)
                {
                    (dragPanelItem as ClosetItem).Unequip();
                }
            }
        }
        
        if (inOutfit)
        {
	        // Create an instance of the model prefab so we can set a new mesh
            tempInstance = GameObject.Instantiate(inOutfit.transform.GetChild(0).gameObject, transform.position, transform.rotation) as GameObject;
	        
	        SkinnedMeshRenderer smr = tempInstance.GetComponentInChildren<SkinnedMeshRenderer>();
	        if (smr != null)
	        {
		        theClothing = smr.sharedMesh;
		        theMat = smr.sharedMaterial;
	        }
        }
        
        // The renderer array is indexed by the category cast to int, unlike the slot index used
        // for m_EquipedItems, so the two only agree where those values coincide.
        if (inType != ShopMain.ECategories.Max && m_WearableRenderers[(int)inType] != null)
        {
	        m_WearableRenderers[(int)inType].sharedMesh = theClothing;
	        m_WearableRenderers[(int)inType].sharedMaterial = theMat;
        }
        
        if (inOutfit)
        {
	        // Destroy the instance of the prefab.
	        UnityEngine.Object.Destroy(tempInstance);
	        // Free any unused resources.
	        Resources.UnloadUnusedAssets();
        }
        // don't have to do all of this just because it's unequiping
        else
        {
            m_EquipedItems[idx] = null;
            Save();
        }
        return true;
    }

    public override void RevertSave()
    {
        // revert save if player doesn't buy the item in the shop; that way the item in shop window is equiped again in the bear
        for(int i = 0; i < m_EquipedItems.Length; ++i)
        {
            // Deleting the keys means a later Load finds the default and leaves every slot empty.
            PlayerPrefs.DeleteKey(m_PetName + "_Equipped_" + SlotIndexToCategoryType(i).ToString());
            m_EquipedItems[i] = null;
        }
    }

    public override void Save()
    { 
        string keyStr = string.Empty;
        string valStr = string.Empty;
		
		for (int i = 0; i < m_EquipedItems.Length; ++i)
		{
			keyStr = m_PetName + "_Equipped_" + SlotIndexToCategoryType(i).ToString();
			// The literal null marks an empty slot; Load treats it, and a missing key, as nothing
			// equipped.
			valStr = (m_EquipedItems[i] != null) ? m_EquipedItems[i].UID : "null";
            PlayerPrefs.SetString(keyStr, valStr);
		}
    }
    
    public override void Load()
    {
        string item = string.Empty;
        string key = string.Empty;

		for (int i = 0; i < m_EquipedItems.Length; ++i)
		{
			key = m_PetName + "_Equipped_" + SlotIndexToCategoryType(i).ToString();
            item = PlayerPrefs.GetString(key, "null");
            if (item != "null")
            {
                // An UID no longer known to the shop leaves the slot null and logs an error
                // instead of equipping.
                m_EquipedItems[i] = ShopMain.GetItemInfo(item);
                if (m_EquipedItems[i] != null)
                {
                    // Passing false avoids re-saving each item while loading.
                    SetWearable(m_EquipedItems[i], false);
                }
                else
                {
                    Debug.LogError("m_EquipedItems["+i+"] is null!");
                }
            }
        }
    }

    [Serializable]
    public class TriggerableAudio
    {
        public string m_Name;
        public AudioVariationAsset m_Audio;
    }

    public void PlayAmbientAnimation(string p_Name)
    {
        if (m_Controller != null && m_Controller.AmbientInteraction != null)
        {
            m_Controller.AmbientInteraction.Play(p_Name);
        }
    }

    public void PlayOutfitAnimation(string p_Name)
    {
        if (m_Controller != null && m_Controller.OutfitInteraction != null)
        {
            m_Controller.OutfitInteraction.Play(p_Name);
        }
    }

    public void PlayAnimation(string p_Name, bool p_State)
    {
        if (m_Controller != null && m_Animator != null)
        {
			// The controller check means animation parameters are not set on a pet without a
			// PetController.
			m_Animator.SetBool(p_Name, p_State);
		}
    }
	
	public void PlayAudio(string p_Name, bool p_State)
	{
		// Every entry with a matching name plays, so duplicate names play together; the state
		// argument is not used.
		for (int i = 0; i < m_AudioClips.Count; ++i)
		{
			if (m_AudioClips[i].m_Audio != null && m_AudioClips[i].m_Name == p_Name)
			{
				m_AudioClips[i].m_Audio.Play();
			}
		}
	}

    public void SetAnimationParameter(string p_Name, float p_Value)
    {
        if (m_Controller != null && m_Animator != null)
        {
			m_Animator.SetFloat(p_Name, p_Value);
		}
    }
}
