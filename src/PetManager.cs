/*
 * Spawns and tracks a main pet and an optional secondary pet, and gives other scripts static
 * access to both through a scene singleton. Awake registers the instance and clears the fog, and
 * Start spawns the main pet from its prefab. SpawnChild and DespawnChild create and remove the
 * secondary pet at runtime. Both spawn paths place the object at the spawn marker, make sure it
 * carries a Pet component and retag its top level. The other public methods forward animation,
 * audio, parameter and speed requests to the matching pet, and return silently when that pet is
 * absent.
 */
using UnityEngine;

public class PetManager : MonoBehaviour 
{
	/// <summary>
	/// The call is skipped unless the secondary pet exists and has a Controller, so it can be wired
	/// to events that fire before a child is spawned.
	/// </summary>
	public void ChildSetAnimationParameter(AnimationParameterFloat p_ParamValue)
	{
		if ( !HasSecondaryPet || SecondaryPet.Controller == null )
			return;
		
		SecondaryPet.SetAnimationParameter(p_ParamValue.m_Name, p_ParamValue.m_Value);
	}
	/// <summary>
	/// Name/value pair that can be filled in on a serialized field and passed to
	/// ChildSetAnimationParameter as a single argument.
	/// </summary>
	[System.Serializable]
	public class AnimationParameterFloat
	{
		public string	m_Name;
		public float	m_Value;
	}

    public const string kMainPetTag = "MainPet";
    public const string kSecondaryPetTag = "SecondaryPet";

    /// <summary>
    /// When unset, both spawn methods place their pet at the world origin with no rotation.
    /// </summary>
    public GameObject m_SpawnMarker = null; // transform used for spawning, marker in the editor

    // MAIN PET
    private GameObject m_MainPetObj = null; // main pet game object (bear in the scene)
    private Pet m_MainPet			= null; // main pet component, contains the solid logic
    public GameObject m_MainPetPrefab = null; // prefab that we spawn the main pet from

    // SECONDARY PET (child pet)
    private GameObject m_SecondaryPetObj = null; // secondary pet game object (child in the scene)
    private Pet m_SecondaryPet = null; // secondary pet component, contains the solid logic
    public GameObject m_SecondaryPetPrefab	= null; // prefab that we spawn the secondary pet from

    private static PetManager m_Instance = null;

    /// <summary>
    /// These read MainPet and SecondaryPet, which dereference Instance without a null check, so a
    /// PetManager must be in the scene when they are used.
    /// </summary>
    public static PetController MainPetController   { get { return (MainPet != null      ) ? MainPet.Controller : null; } }
    public static PetController SecondaryPetController { get { return (SecondaryPet != null) ? SecondaryPet.Controller : null; } }

    public static Pet MainPet       { get { return Instance.m_MainPet; } }
    /// <summary>
    /// Presence is judged by the spawned GameObject, not the Pet component. The static HasMainPet
    /// also returns false when no PetManager exists, so check it before touching MainPet.
    /// </summary>
    public         bool _HasMainPet { get { return (m_MainPetObj != null); } }
    public static bool HasMainPet   { get { return (Instance != null) ? Instance._HasMainPet : false; } }

    public static Pet SecondaryPet          { get { return Instance.m_SecondaryPet; } }
    public         bool _HasSecondaryPet    { get { return (m_SecondaryPetObj != null); } }
    public static bool HasSecondaryPet      { get { return (Instance != null) ? Instance._HasSecondaryPet : false; } }

	/// <summary>
	/// Searches the scene only when Awake has not yet registered an instance. If none exists it
	/// logs an error and returns null, and the search runs again on the next access.
	/// </summary>
	public static PetManager Instance
    {
        get
        {
            if ( m_Instance != null )
            {
                return m_Instance;
            }

            m_Instance = FindObjectOfType( typeof( PetManager ) ) as PetManager;

            if ( m_Instance == null )
            {
                Debug.LogError( "No PetManager game object in the scene!" );
            }

            return m_Instance;
        }
    }

    /// <summary>
    /// Registering here, before Start, lets Start and other scripts reach the manager without the
    /// scene search.
    /// </summary>
    void Awake()
    {
        m_Instance = this;

        FogController.Instance.Clear();
    }

	// Use this for initialization
	void Start () 
    {
        GenerateMainPet();
    }
	
	// Update is called once per frame
	void Update () 
    {
	
	}

    void OnClick()
    {
        GameObject lastHit = UICamera.lastHitGameObject;
    }

    /// <summary>
    /// Runs once from Start. A Pet component is added when the prefab lacks one, so m_MainPet is
    /// set whenever an object was spawned. Unlike SpawnChild, it does not call Load on the pet.
    /// </summary>
    private void GenerateMainPet()
    {
        if (m_MainPetPrefab == null)
        {
            Debug.LogError("PetManager has no main pet prefab!");
            return;
        }

        if (m_SpawnMarker == null)
        {
            m_MainPetObj = Instantiate(m_MainPetPrefab, new Vector3(0.0f, 0.0f, 0.0f), Quaternion.identity) as GameObject;
        }
        else
        {
            m_MainPetObj = Instantiate(m_MainPetPrefab, m_SpawnMarker.transform.position, m_SpawnMarker.transform.rotation) as GameObject;
        }

        if (m_MainPetObj == null)
        {
            return;
        }

        m_MainPet = m_MainPetObj.GetComponent<Pet>();

        if (m_MainPet == null)
        {
            m_MainPet = m_MainPetObj.AddComponent<Pet>();
        }

		// MainPet reads Instance.m_MainPet, which was just assigned, so the scarf goes onto this
		// new pet and the cave copy is hidden.
		if (TutorialContext.Instance.State == TutorialContext.ETutorialState.BearFound)
        {
            // bear was already given the scarf in the cave
            MainPet.HackAddScarf();
            TutorialContext.Instance.ShowCaveScarf(false);

        }

        // Only direct children are retagged; deeper descendants keep their prefab tags.
        foreach ( Transform child in m_MainPetObj.transform )
        {
            child.gameObject.tag = "Bear";
        }
        
        m_MainPetObj.tag = "Bear";
    
    }

    /// <summary>
    /// Spawns the secondary pet from the given prefab at the same place as the main pet, then loads
    /// it and tags it Child. The stored references are replaced without destroying an existing
    /// child object, so call DespawnChild first to remove one.
    /// </summary>
    public void SpawnChild( GameObject p_Prefab )
    {
        if ( p_Prefab == null )
        {
            Debug.LogError( "SpawnChild - no prefab specified!" );
            return;
        }

        if ( m_SpawnMarker == null )
        {
            m_SecondaryPetObj = Instantiate( p_Prefab, new Vector3( 0.0f, 0.0f, 0.0f ), Quaternion.identity ) as GameObject;
        }
        else
        {
            m_SecondaryPetObj = Instantiate( p_Prefab, m_SpawnMarker.transform.position, m_SpawnMarker.transform.rotation ) as GameObject;
        }

        if ( m_SecondaryPetObj == null )
        {
            return;
        }

        m_SecondaryPet = m_SecondaryPetObj.GetComponent<Pet>();

        if ( m_SecondaryPet == null )
        {
            m_SecondaryPet = m_SecondaryPetObj.AddComponent<Pet>();
        }

        if ( m_SecondaryPet != null )
        {
            m_SecondaryPet.Load();
        }

        foreach ( Transform child in m_SecondaryPetObj.transform )
        {
            child.gameObject.tag = "Child";
        }
        
        m_SecondaryPetObj.tag = "Child";
    }

    /// <summary>
    /// Both references are cleared so HasSecondaryPet turns false at once, even though Destroy only
    /// takes effect at the end of the frame.
    /// </summary>
    public void DespawnChild()
    {
        m_SecondaryPet = null;

        if ( m_SecondaryPetObj != null )
        {
            Destroy( m_SecondaryPetObj.gameObject );
        }

        m_SecondaryPetObj = null;
    }

    /// <summary>
    /// The play and stop methods all call Pet.PlayAnimation and differ only in the boolean passed:
    /// true here, false in the stop variants.
    /// </summary>
    public void ChildPlayAnimation( string p_Name )
    {
        if ( !HasSecondaryPet )
            return;
        SecondaryPet.PlayAnimation( p_Name,true );
    }

    public void ChildStopAnimation( string p_Name )
    {
        if ( !HasSecondaryPet )
            return;
        SecondaryPet.PlayAnimation( p_Name, false );
    }

    /// <summary>
    /// Bear methods target the main pet and are guarded by HasMainPet instead of HasSecondaryPet.
    /// </summary>
    public void BearPlayAnimation(string p_Name)
    {
        if (!HasMainPet)
            return;
        MainPet.PlayAnimation(p_Name, true);
    }

    public void BearStopAnimation(string p_Name)
    {
        if (!HasMainPet)
            return;
        MainPet.PlayAnimation(p_Name, false);
    }

    /// <summary>
    /// Passes true as PlayAudio's second argument, the same way ChildPlayAnimation does.
    /// </summary>
    public void ChildPlayAudio( string p_Name )
    {
        if ( !HasSecondaryPet )
            return;
        SecondaryPet.PlayAudio( p_Name, true );
    }

    /// <summary>
    /// Writes straight to the controller's SpeedModifer, so it needs the same Controller check as
    /// ChildSetAnimationParameter.
    /// </summary>
    public void ChildSetSpeedModifier( float p_Value )
    {
        if ( !HasSecondaryPet || SecondaryPet.Controller == null )
            return;
        SecondaryPet.Controller.SpeedModifer = p_Value;
    }
}
