using UnityEngine;

public class CustomisableCharacter : MonoBehaviour 
{
	private string m_CharacterName = null;
	/// <summary>
	/// Five slots, indexed by ECategories value cast to int.
	/// </summary>
	private SkinnedMeshRenderer[] m_WearableRenderers = new SkinnedMeshRenderer[ShopMain.NumCategories];
	private ShopItem.ShopItemInfo[] m_EquipedItems = new ShopItem.ShopItemInfo[ShopMain.NumCategories];

	public void ApplyWearables(string p_CharacterName)
	{
		m_CharacterName = p_CharacterName;
		string value = string.Empty;
		string key = string.Empty;
		for (int i = 0; i < m_EquipedItems.Length; ++i)
		{
			key = m_CharacterName + "_Equipped_" + Pet.SlotIndexToCategoryType(i).ToString();
			// A stored value of "null" or a missing key leaves the slot empty.
			value = PlayerPrefs.GetString(key, "null");
			if (value != "null")
			{
				m_EquipedItems[i] = ShopMain.GetItemInfo(value);
			}
			else
			{
				m_EquipedItems[i] = null;
			}
		}

		if (p_CharacterName == "Bear")
		{
			if (transform.childCount > 0)
			{
				Transform bearChild = transform.GetChild(0).Find("Bear_Scarf_Mesh");
				if (bearChild)
				{
					m_WearableRenderers[(int)ShopMain.ECategories.UpperClothes] = bearChild.GetComponent<SkinnedMeshRenderer>();
					if (m_WearableRenderers[(int)ShopMain.ECategories.UpperClothes] == null)
					{
						// Keeps the scarf slot non-null, so later mesh swaps do not skip it for
						// being null.
						m_WearableRenderers[(int)ShopMain.ECategories.UpperClothes] = new SkinnedMeshRenderer();
					}
				}
			}
		}
		else
		{
			//Grab all of our wearable slots
			for (int i = 0; i < m_WearableRenderers.Length; ++i)
			{
				string category = Pet.CategoryToString((ShopMain.ECategories)i);
				if (string.IsNullOrEmpty(category))
				{
					continue;
				}
				
				Transform wearable = transform.Find(p_CharacterName + "_" + category + "_Mesh");
				if (wearable)
				{
					m_WearableRenderers[i] = wearable.GetComponent<SkinnedMeshRenderer>();
				}
			}
		}

		//Apply our closet gear
		for (int i = 0; i < m_EquipedItems.Length; ++i)
		{
			//If we arent categorized then skip
			if (m_EquipedItems[i] == null || m_EquipedItems[i].m_Type == ShopMain.ECategories.Max)
			{
				continue;
			}
			
			//Cache the ID of our current item
			string prefabName = m_EquipedItems[i].UID;
			
			//check for null or empty textures
			if (string.IsNullOrEmpty(m_EquipedItems[i].m_TextureReplace))
			{
				//The prefab does not exist on base pet use, so nothing to warn about.
				if (m_WearableRenderers[(int)m_EquipedItems[i].m_Type] == null)
				{
					continue;
				}
				
				//Cache all of our wearable fabs
				GameObject lPrefab = Resources.Load(prefabName, typeof(GameObject)) as GameObject;
				
				//Check for valid prefab
				if (lPrefab == null)
				{
					continue;
				}
				
				Mesh     newMesh     = null;
				Material newMaterial = null;
				// Instantiated only to read the shared mesh and material, then destroyed; the
				// renderer keeps references to the shared assets.
				GameObject temp = Instantiate(lPrefab.transform.GetChild(0).gameObject, transform.position, transform.rotation) as GameObject;
				SkinnedMeshRenderer renderer = temp.GetComponentInChildren<SkinnedMeshRenderer>();
				if (renderer != null)
				{
					newMesh     = renderer.sharedMesh;
					newMaterial = renderer.sharedMaterial;
					m_WearableRenderers[(int)m_EquipedItems[i].m_Type].sharedMesh = newMesh;
					m_WearableRenderers[(int)m_EquipedItems[i].m_Type].sharedMaterial = newMaterial;
				}
				
				Destroy(temp);
				Resources.UnloadUnusedAssets();
			}
			else //we are replacing our texture with a preset instead
			{
				MaterialTextureReplace.SetTexture(this.gameObject, m_EquipedItems[i].m_Type, m_EquipedItems[i].m_TextureReplace);
			}
		}
	}

}
