/*
 * Drives a runner minigame character. It tracks a movement state and a clamped direction that it
 * feeds to the animator, and it shows a pet's equipped items by swapping mesh and material on
 * per-category skinned mesh renderers. Awake caches the animator parameter hash and finds one
 * renderer per category by a child name built from the secondary pet's name. ApplyWearables then
 * fills those slots from Resources prefabs, or hands texture changes to MaterialTextureReplace,
 * and adds a scarf for the main pet. SetMoveDirection enters the lane-switching state, and
 * ResumeRunning returns to running with zero direction and notifies parent objects.
 */
using UnityEngine;

public class RunnerCharacter : MinigameCharacter 
{
	private const string kAnimHashTurnDirectionParamName = "Direction";

	/// <summary>
	/// Hash of the "Direction" animator float, computed once in Awake so each SetFloat call avoids
	/// hashing the string again.
	/// </summary>
	private int m_AnimHashMovementDirection;

	private float m_Direction;
	/// <summary>
	/// Fixed at five slots, indexed by casting ECategories to int. A slot stays null when no
	/// matching child mesh exists.
	/// </summary>
	private SkinnedMeshRenderer[] m_WearableRenderers = new SkinnedMeshRenderer[ 5 ];

	/// <summary>
	/// Starts at Default, so the first ResumeRunning call always goes through.
	/// </summary>
	private ECharacterState m_CharacterState = ECharacterState.Default;

	public enum ECharacterState
	{
		Default = 0,
		Running,
		SwitchingLanes,
		Jumping,
		GameOver,
		Intro,
		Count,
	}

	public float direction
	{
		get { return m_Direction; }
	}
	
	public bool switchingLanes
	{
		get { return m_CharacterState == ECharacterState.SwitchingLanes; }
	}

	protected override void Awake()
	{
		base.Awake();

		m_AnimHashMovementDirection = Animator.StringToHash( kAnimHashTurnDirectionParamName );

		Transform t_Trans = transform;
		// For example, a pet named Bear and a category string Hat give the search name
		// Bear_Hat_Mesh.
		string t_PetName = PetManager.SecondaryPet.m_PetName;

		for( int i = 0; i < m_WearableRenderers.Length; i++ )
		{
			//Get the category name and has it match the mesh name
			string t_CategoryName = Pet.CategoryToString( (ShopMain.ECategories)i );
			// Categories with no string name get no renderer, so their slot stays null.
			if( string.IsNullOrEmpty( t_CategoryName ) )
			{
				continue;
			}
			// Find with a plain name looks only at direct children, so each mesh must be an
			// immediate child of this transform.
			Transform t_PetMesh = t_Trans.Find( t_PetName + "_" + t_CategoryName + "_Mesh" );
			if( t_PetMesh )
			{
				m_WearableRenderers[ i ] = t_PetMesh.GetComponent<SkinnedMeshRenderer>();
			}
		}
	}

	public void ResumeRunning()
	{
		// The early return avoids zeroing the animator again and sending OnReturnedToRunning a
		// second time while already running.
		if( m_CharacterState == ECharacterState.Running )
		{
			return;
		}
		m_CharacterState = ECharacterState.Running;
		// The assignment inside the call clears the stored direction and sends 0 to the animator
		// in one step.
		m_Animator.SetFloat( m_AnimHashMovementDirection, m_Direction = 0.0F );
		// The message reaches this object and its parents, and DontRequireReceiver avoids an error
		// when nothing handles it.
		SendMessageUpwards( "OnReturnedToRunning", SendMessageOptions.DontRequireReceiver );
	}

	public void SetMoveDirection( float direction )
	{
		// For example, 2.5 becomes 1 and -3 becomes -1. Any call, even with 0, makes
		// switchingLanes true until ResumeRunning.
		direction = Mathf.Clamp( direction, -1.0F, 1.0F );
		m_Direction = direction;
		m_Animator.SetFloat( m_AnimHashMovementDirection, m_Direction );
		m_CharacterState = ECharacterState.SwitchingLanes;
	}

	public void ApplyWearables( Pet p_Source  )
	{
		// With no pet, nothing changes and no assets are unloaded.
		if( p_Source == null )
		{
			return;
		}

		//Check if the scarf has been attached
		if( transform.childCount > 0 )
		{
			// Only the first child is searched. If the scarf is found there, it takes the
			// Accessories slot.
			Transform scarfTransform = transform.GetChild(0).Find( "Bear_Scarf_Mesh" );
			if( scarfTransform )
			{
				m_WearableRenderers[ (int)ShopMain.ECategories.Accessories ] = scarfTransform.GetComponent<SkinnedMeshRenderer>();
				if( m_WearableRenderers[ (int)ShopMain.ECategories.Accessories ] == null )
				{
					m_WearableRenderers[ (int)ShopMain.ECategories.Accessories ] = new SkinnedMeshRenderer();
				}
			}	
		}

		for( int i=0; i < p_Source.EquipedItems.Length; i++ )
		{
			//Skip if empty or invalid category
			if( p_Source.EquipedItems[ i ] == null || p_Source.EquipedItems[ i ].m_Type == ShopMain.ECategories.Max )
			{
				continue;
			}

			// The item's UID is used as its Resources path.
			string t_ResourcesPath = p_Source.EquipedItems[ i ].UID;

			//If there is no texture then load the asset from the resources and update the visible mesh
			if( string.IsNullOrEmpty( p_Source.EquipedItems[ i ].m_TextureReplace ) )
			{
				// In the mesh path, an item whose category slot has no renderer is skipped. The
				// texture path below does not use the slot.
				if( m_WearableRenderers[ (int)p_Source.EquipedItems[ i ].m_Type ] != null )
				{
					//Load a wearable from the resources mesh and material data and assign it to the bear slot
					GameObject t_LoadedResourceObject = Resources.Load( t_ResourcesPath, typeof(GameObject) ) as GameObject;

					if( t_LoadedResourceObject == null )
					{
						// A prefab missing from Resources skips only this item.
						continue;
					}

					Mesh t_AssetMesh = null;
					Material t_AssetMaterial = null;

					// The prefab's first child is instanced only to read its renderer. The copy is
					// destroyed below, so only the shared mesh and material references are kept.
					GameObject t_TempGameObject = Instantiate( t_LoadedResourceObject.transform.GetChild( 0 ).gameObject, transform.position, transform.rotation ) as GameObject;
					SkinnedMeshRenderer t_Renderer = t_TempGameObject.GetComponentInChildren<SkinnedMeshRenderer>();

					// If the copy has no renderer, the slot keeps its current mesh, but the copy
					// is still destroyed.
					if( t_Renderer != null )
					{
						t_AssetMesh = t_Renderer.sharedMesh;
						t_AssetMaterial = t_Renderer.sharedMaterial;

						m_WearableRenderers[ (int)p_Source.EquipedItems[ i ].m_Type ].sharedMesh = t_AssetMesh;
						m_WearableRenderers[ (int)p_Source.EquipedItems[ i ].m_Type ].sharedMaterial = t_AssetMaterial;
					}

					Destroy( t_TempGameObject );
				}
			}
			else
			{
				//Change the wearable's material
				MaterialTextureReplace.SetTexture( gameObject, p_Source.EquipedItems[ i ].m_Type, p_Source.EquipedItems[ i ].m_TextureReplace );
			}
		}

		// The scarf runs after the loop, so for the main pet it overwrites any Accessories item
		// set above.
		if( p_Source == PetManager.MainPet )
		{
			HackAddScarf();
		}

		// Runs once after all items are applied, releasing loaded assets that are no longer
		// referenced.
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Loads Scarf_01 and copies its mesh and material onto the Accessories slot. If the instanced
	/// copy has no renderer, the slot gets a null mesh and material.
	/// </summary>
	private void HackAddScarf()
	{
		//Load Scarf
		GameObject t_LoadedResourceObject = Resources.Load( "Scarf_01", typeof(GameObject) ) as GameObject;

		if( t_LoadedResourceObject == null )
		{
			return;
		}
		
		GameObject t_TempGameObject = null;
		Mesh t_AssetMesh = null;
		Material t_AssetMaterial = null;

		t_TempGameObject = Instantiate( t_LoadedResourceObject.transform.GetChild( 0 ).gameObject, transform.position, transform.rotation ) as GameObject;
		SkinnedMeshRenderer t_Renderer = t_TempGameObject.GetComponentInChildren<SkinnedMeshRenderer>();
		
		if( t_Renderer != null )
		{
			t_AssetMesh = t_Renderer.sharedMesh;
			t_AssetMaterial = t_Renderer.sharedMaterial;
		}

		if( m_WearableRenderers[ (int)ShopMain.ECategories.Accessories ] != null )
		{
			m_WearableRenderers[ (int)ShopMain.ECategories.Accessories ].sharedMesh = t_AssetMesh;
			m_WearableRenderers[ (int)ShopMain.ECategories.Accessories ].sharedMaterial = t_AssetMaterial;
		}

		if( t_LoadedResourceObject )
		{
			Destroy( t_TempGameObject );
			Resources.UnloadUnusedAssets();
		}
	}
}
