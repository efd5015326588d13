/*
 * Shows one GameObject per upgrade level from Objects and keeps the level index in PlayerPrefs.
 * Awake loads the saved index and activates only that entry. Afterwards Update, which also runs in
 * the editor because of ExecuteInEditMode, clamps Level into range each frame. It swaps the shown
 * object whenever Level differs from m_PreLevel, the last index shown. Touches either refuse with
 * a camera shake and sound or make this the manager's active info, and Start and OnDestroy
 * register and unregister the object with InspectableObjectManager while playing.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class InspectableObjectInfo : SerializableObject
{
    #region Init
    /// <summary>
    /// One upgrade step: the GameObject shown at this level, the credit cost of moving up to it,
    /// and the award modifier reported while it is current.
    /// </summary>
    [Serializable]
    public class ObjectData
    {
        public ObjectData( GameObject go, int cost, float awardModifier )
        {
            m_Object = go;
            m_Cost = cost;
            m_AwardModifier = awardModifier;
        }
        
        public GameObject m_Object;
        public int m_Cost;
        public float m_AwardModifier;
    }
    
    public bool m_SetActiveOnTouch = true;
    public InspectableObjectIcon m_GUIIcon;
    
    [SerializeField]
    private int m_Level = 0;													//stores level
    
    /// <summary>
    /// Suffix appended to SaveKey for the PlayerPrefs key, e.g. an object named "Oven" saves under
    /// "OvenLevel".
    /// </summary>
    private string m_kSaveLevelKey = "Level";
	
	public AudioClip m_RefusalAudioClip;
    
    /// <summary>
    /// The index in this list is the level number, so level 0 is the first entry.
    /// </summary>
    public List<ObjectData> Objects = new List<ObjectData>();
    
    public virtual string GameKey
    {
        get
        {
            return name;
        }
    }
    
    public string SaveKey 
    { 
        get 
        {
            return name;
        } 
    }
    
    /// <summary>
    /// One less than the entry count, so an empty list gives -1.
    /// </summary>
    public int LevelMax 
    { 
        get 
        { 
            return Objects.Count - 1; 
        } 
    }
    
    public int Level
    { 
        get 
        { 
            return m_Level; 
        } 
        // Only a real change is saved, so Update's per-frame assignments don't write PlayerPrefs
        // unless clamping alters the value.
        set
        {
            if( m_Level != value )
            {
                m_Level = value;
                Save();
            }
        }
    } 							
    
    public float AwardModifier
    {
        get
        {
            // Gives -1 when Level is -1; any other value indexes Objects directly and must be in
            // range.
            return Level != -1 ? Objects[Level].m_AwardModifier : -1;
        }
    }
    
    public int NextLevel
    {
        get
        {
            // With three entries, Level 1 gives 2, while Level 2 gives 3, which is not below the
            // count, so -1 means there is no further level.
            return Level + 1 < Objects.Count ? Level + 1 : -1;
        }
    }
    
    public int NextLevelCost
    {
        get
        {
            return NextLevel != -1 ? Objects[NextLevel].m_Cost : -1;
        }
    }
    
    public bool bCanAffordNextItem
    {
        get
        {
            if( NextLevelCost == -1 )
                return false;
            
            return GameCredit.Instance.InGameCredit >= NextLevelCost;
        }
    }
    
    public bool bHasNextLevel
    {
        get
        {
            return NextLevel != -1;
        }
    }
    
    public GameObject ActiveObject
    {
        get
        {
            return Objects[Level].m_Object;
        }
    }
    #endregion
    
    #region Virtual methods
    public virtual void SetActive()
    {
        // Setting the manager's ActiveInfo also refreshes its localised strings and raises its
        // change event.
        InspectableObjectManager.ActiveInfo = this;
        
        ChallengeToaster.instance.Clear();
		
		// Character audio takes priority; the inspection audio plays only when no character audio
		// is assigned.
		if (m_OnActivationCharacterAudio != null)
		{
			m_OnActivationCharacterAudio.Play();
		}
		else if(m_InspectionAudio != null)
		{
			m_InspectionAudio.Play();
		}
    }
    #endregion
    #region GameObject Delegates
    //--------------------------------------------------
    //	OnTouch
    //--------------------------------------------------
    public virtual void MESSAGE_OnTouch()
    {
        if( !m_SetActiveOnTouch ) return;
        bool bIsActivatable = IsActivatable();
        
        if( m_GUIIcon != null )
        {
            // The icon is told whether activation was allowed; DontRequireReceiver means an icon
            // without a matching handler raises no error.
            m_GUIIcon.SendMessage( "OnInspectableObjectTouched" , bIsActivatable, SendMessageOptions.DontRequireReceiver );
        }
        
        if( !bIsActivatable )
        {
            OnRefusal();
            return;
        }
        
        // Only objects without an OTS_SetGUIGroupAndCameraTarget component are activated here.
        OTS_SetGUIGroupAndCameraTarget cameraTargetComponent = gameObject.GetComponent( typeof( OTS_SetGUIGroupAndCameraTarget ) ) as OTS_SetGUIGroupAndCameraTarget;
        
        if( cameraTargetComponent == null )
        {
            SetActive();
        }
    }
    #endregion
    #region NGUI events
    /// <summary>
    /// Lazily localises GameKey + "Title" and caches it; relocalise true forces a fresh lookup. For
    /// an object named "Oven" the key is "OvenTitle".
    /// </summary>
    [Localize("Inspectable Object")] 
    public string LocalisedTitle(bool relocalise = false) 
    { 
        if (relocalise || !m_bLocalisedTitle) 
        { 
            m_LocalisedTitle = Localization.Localize(GameKey + "Title"); 
            m_bLocalisedTitle = true; 
        }           
        return (m_LocalisedTitle); 
    }

    [Localize("Inspectable Object")] 
    public string LocalisedCharacterTitle(bool relocalise = false)
    { 
        // Only a secondary pet gives the title its name, so there is nothing to look up before one
        // exists.
        if ((relocalise ||
            !m_bLocalisedCharacterTitle) &&
            PetManager.HasSecondaryPet) 
        { 
            // The key ends with the pet's name after "Title_"; a cached value is kept until
            // relocalise is true, which is how InspectableObjectManager.LocaliseActiveInfo calls
            // it.
            m_LocalisedCharacterTitle = Localization.Localize(GameKey + "Title_" + PetManager.SecondaryPet.m_PetName); 
            m_bLocalisedCharacterTitle = true; 
        }           
        return (m_LocalisedCharacterTitle); 
    }

    /// <summary>
    /// Same caching as LocalisedTitle, keyed GameKey + "Description"; the locked and instruction
    /// texts below follow the same pattern.
    /// </summary>
    [Localize("Inspectable Object")] 
    public string LocalisedDescription(bool relocalise = false) 
    { 
        if (relocalise || !m_bLocalisedDescription) 
        { 
            m_LocalisedDescription = Localization.Localize(GameKey + "Description"); 
            m_bLocalisedDescription = true; 
        }            
        return (m_LocalisedDescription); 
    }
     
    [Localize("Inspectable Object")] 
    public string LocalisedLockedTitle(bool relocalise = false) 
    { 
        if (relocalise || !m_bLocalisedLockedTitle) 
        { 
            m_LocalisedLockedTitle = Localization.Localize(GameKey + "LockedTitle"); 
            m_bLocalisedLockedTitle = true; 
        }           
        return (m_LocalisedLockedTitle); 
    }

    [Localize("Inspectable Object")] 
    public string LocalisedLockedDescription(bool relocalise = false) 
    { 
        if (relocalise || !m_bLocalisedLockedDescription) 
        { 
            m_LocalisedLockedDescription = Localization.Localize(GameKey + "LockedDescription"); 
            m_bLocalisedLockedDescription = true; 
        }           
        return (m_LocalisedLockedDescription); 
    }
    
    [Localize("Inspectable Object")] 
    public string LocalisedInstructions(bool relocalise = false) 
    { 
        if (relocalise || !m_bLocalisedInstructions) 
        { 
            m_LocalisedInstructions = Localization.Localize(GameKey + "Instructions"); 
            m_bLocalisedInstructions = true; 
        }           
        return (m_LocalisedInstructions); 
    }
    
    //--------------------------------------------------
    //	Private
    //--------------------------------------------------
    protected string m_LocalisedTitle               	= string.Empty;	
    /// <summary>
    /// Each cached string has its own flag, so a lookup that returned an empty string still counts
    /// as done and isn't repeated until relocalise is passed.
    /// </summary>
    protected bool   m_bLocalisedTitle              	= false;	
    
    protected string m_LocalisedCharacterTitle       	= string.Empty;	
    protected bool   m_bLocalisedCharacterTitle      	= false;	
    
    protected string m_LocalisedDescription         	= string.Empty;		
    protected bool   m_bLocalisedDescription        	= false;

    protected string m_LocalisedInstructions        	= string.Empty;		
    protected bool   m_bLocalisedInstructions       	= false;
    
    protected string m_LocalisedLockedTitle         	= string.Empty;		
    protected bool   m_bLocalisedLockedTitle        	= false;

    protected string m_LocalisedLockedDescription   	= string.Empty;		
    protected bool   m_bLocalisedLockedDescription  	= false;
    #endregion
    
    /// <summary>
    /// Called by the InspectableObjectManager when a InspectableObject that overrides this virtual method is clicked by the user
    /// </summary>
    virtual public void OnClick()
    {
        // UICamera records the object the last click hit; only a hit named "BackButton" does
        // anything here.
        GameObject clickedObject = UICamera.lastHitGameObject;
        
        CameraTargetController cameraTargetController = Camera.main.GetComponent<CameraTargetController>();
        // Clicks are ignored while the main camera is moving between targets.
        if( cameraTargetController.bIsTransitioning )
            return;
        
        switch( clickedObject.name )
        {
        case "BackButton":
            OnBackButtonClick();
            break;
            
        default:
            break;
        }
    }
    /// <summary>
    /// Called when a IO is clicked ( either for the first or second time )
    /// </summary>
    virtual public void OnPress( bool isPressed ) 
    { 
    }
    
    #region MonoBehaviours
    public virtual void Awake()
    {
        // Loading here restores the saved level before Start and before the first Update.
        Load();
    }
    
    protected virtual void Start()
    {
        OTS_SetGUIGroupAndCameraTarget setGUITargetScript = this.gameObject.GetComponent<OTS_SetGUIGroupAndCameraTarget>();
        
        if( setGUITargetScript != null )
        {
            if( setGUITargetScript.m_Target == null && this.gameObject.GetComponent<Collider>() != null )
            {
                Debug.LogError("The InspectableObjectInfo game object, '" + this.gameObject.name + "', has a OTS_SetGUIGroupAndCameraTarget component with no target; this will cause run time erros. " +
                               "Please remove the InspectableObjectInfo component or set a CameraTarget to the variable 'Target' in the OTS_SetGUIGroupAndCameraTarget Component");
            }
        }

        // Start also runs in edit mode under ExecuteInEditMode, so registration happens only while
        // playing; OnDestroy mirrors this check.
        if( Application.isPlaying )
        {
            InspectableObjectManager.instance.Monitor( this );
        }
    }
    
    protected virtual void OnDestroy()
    {
        // the instance may be null if the game is being paused, restarted or quit, but a instance is only 
        // really requried if the application is still playing
        if( Application.isPlaying && InspectableObjectManager.instance != null )
        {
            InspectableObjectManager.instance.UnMonitor( this );
        }
    }
    
    public void Update()
    {
        // With no entries, Level is pinned to 0 through its setter, which saves only if the stored
        // value was different.
        if( Objects.Count == 0 )
            Level = m_PreLevel = 0;
        else
        {
            // Clamping goes through the setter, so an out-of-range inspector value is corrected
            // and saved; e.g. Level 5 with three entries becomes 2.
            Level = Mathf.Clamp( Level, 0, Objects.Count - 1 );
            
            // Example: with m_PreLevel 0 and Level edited to 2, SetLevel hides entry 0 and shows
            // entry 2, then m_PreLevel records 2 so this runs once per change.
            if( Level != m_PreLevel )
            {
                SetLevel( Level );
                m_PreLevel = Level;
            }
        }
    }
    #endregion
    #region Level saving methods
    public void SetLevel( int level, bool bsDisableAllOthers = false )																//set the level for this object					
    {                                       
        // Out-of-range levels are ignored, so nothing is hidden, shown or saved.
        if( level > -1 && level < Objects.Count )
        {
            // Load uses this mode to hide every other entry at start-up; otherwise only the entry
            // at m_PreLevel is hidden.
            if( bsDisableAllOthers )
            {
                for (int i = 0; i < Objects.Count; i++) 
                {
                    if( i != level )
                        Objects[i].m_Object.SetActive( false );		
                }
            }
            else if( m_PreLevel > -1 && m_PreLevel < Objects.Count )
                Objects[m_PreLevel].m_Object.SetActive( false );
            
            // A missing entry or GameObject is logged instead of shown, but the level is still
            // stored below.
            if (Objects[level] != null && Objects[level].m_Object != null)
                Objects[level].m_Object.SetActive( true );
            else
                Debug.LogError( "InspectableObjectInfo : SetLevel(" + level + ") : Trying to set level on a null object! ('" + this.name + "')" );
            
            Level = level;
            
            // Marks the manager's cached average award modifier and upgrade count for
            // recalculation on their next read.
            InspectableObjectManager.MakeIOIMonitorDataDirty();
        }
    }
    
    public override void RevertSave()
    {
        PlayerPrefs.DeleteKey( SaveKey + m_kSaveLevelKey );
        // Writing the field bypasses the setter, so nothing is saved again; the next Update sees
        // Level differ from m_PreLevel and, if needed, shows entry 0.
        m_Level = 0;
    }
    
    public override void Save()
    {
        PlayerPrefs.SetInt( SaveKey + m_kSaveLevelKey, Level );
    }
    
    public override void Load()
    {
        // The current Level is the fallback when no key is saved, so the serialized value holds on
        // a first run; setting the field directly avoids an immediate save.
        m_Level = PlayerPrefs.GetInt( SaveKey + m_kSaveLevelKey, Level );
        SetLevel( Level, true );													//Load set level and turn off all other prefabs
        // Recording the shown index keeps Update from calling SetLevel again on the first frame.
        m_PreLevel = Level;
    }
    #endregion
    #region virtual Methods
    // virtual so that subclasses like the dresser will have different back button behaviour
	virtual protected void OnBackButtonClick()
    {
        CameraTargetController cameraTargetController = Camera.main.GetComponent( typeof( CameraTargetController ) ) as CameraTargetController;
        
        if( cameraTargetController != null &&
             cameraTargetController.QueuePreviousTarget( CameraTargetController.ETransitionType.ETT_Lerp ))
        {
            GUIController.SwitchToGroup( "Roaming" );
        }
    }
	
	virtual public bool IsActivatable()
	{
		return true;
	}
    
    protected virtual void OnRefusal()
    {
        Shake.Play( Camera.main.gameObject );
		
		NGUITools.PlaySound( m_RefusalAudioClip, 10f );  //play refusal sound
    }
    #endregion

	public AudioVariationAsset m_InspectionAudio;
	public AudioVariationAsset m_AllowInteractionAudioAsset;
	public AudioVariationAsset m_DenyInteractionAudioAsset;

	public CharacterAudioOptionAsset m_OnActivationCharacterAudio;
		
	/// <summary>
	/// Index of the entry SetLevel last showed; Update compares Level against it, and SetLevel
	/// hides this entry when switching.
	/// </summary>
	private int m_PreLevel = 0;
}
