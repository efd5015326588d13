using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Responsible for holding details of the clicked InspectableObject and its eventual fate i.e. playing a minigame, selecting a chore.
/// And passing said details to GUIController or another object that cares such as the ChoreManager.
/// </summary>
[DisallowMultipleComponent]
public sealed class InspectableObjectManager : MonoBehaviour
{
    /// <summary>
    /// Selects which shared reference a GUI element binds to through GetRefOfType.
    /// </summary>
    public enum eGameInfoDataType
    {
        Title, 
        Description, 
        Level, 
        LockedTitle, 
        LockedDescription, 
        Score, 
        HighScore, 
        Score2, 
        HighScore2, 
        Happiness, 
        Instructions,
        CharacterTitle
    }
    
    [Serializable]
    public class C_ChoreTypeAndRefusalVOID
    {
        public ChoreObjectInfo.EChoreType m_ChoreType;
        public string m_RefusalVOID;
    }
    
    /// <summary>
    /// The value returned by ParlourModifier.
    /// </summary>
    public float m_ParlourAwardModifier = 1;
    
    private InspectableObjectInfo m_ActiveInfo;

    public List<C_ChoreTypeAndRefusalVOID> m_RefusalLinks = new List<C_ChoreTypeAndRefusalVOID>();
    
    /// <summary>
    /// Reference to the title string on a minigame screen
    /// </summary>
    private SRef m_rTitleString = new SRef( "No Active Mini Game" );
    
    private SRef m_rCharacterTitleString = new SRef( "No Active Mini Game" );
    
    /// <summary>
    /// Reference to the description string on a minigame screen
    /// </summary>
    private SRef m_rDescriptionString = new SRef( "No Active Mini Game" );
    
    private SRef m_rInstructionsString = new SRef( "No Active Mini Game" );
    
    private SRef m_rLockedTitle = new SRef( "No Active Mini Game" );
    
    private SRef m_rLockedDescription = new SRef( "No Active Mini Game" );
    
    // multi-game Level number ref
    private IFRef<int> m_rLevel = new IFRef<int>( 0 );
    
    /// <summary>
    /// Every registered InspectableObjectInfo; the average modifier and upgrade count are worked
    /// out from this list.
    /// </summary>
    private List<InspectableObjectInfo> m_InspectableInfos = new List<InspectableObjectInfo>();

    /// <summary>
    /// Reference to the score string on a minigame screen, used for games with only 1 score
    /// </summary>
    private IFRef<int> m_rScore = new IFRef<int>( 0 );

    /// <summary>
    /// Reference to the high score string on a minigame screen, used for games with only 1 high score
    /// </summary>
    private IFRef<int> m_rHighScore = new IFRef<int>( 0 );
    
    
    /// <summary>
    /// Returns the ParlourModifier
    /// </summary>
    static public float ParlourModifier
    {
        get { return instance.m_ParlourAwardModifier; }
    }
    
    private static InspectableObjectManager m_Instance;
    
    /// <summary>
    /// Backing delegate for OnActiveInfoChanged.
    /// </summary>
    static private System.Action m_ActiveInfoChanged;
    /// <summary>
    /// This event gets called everytime a different ActiveInfo gets set, it can be used to make sure
    /// an object is still active even if the ActiveInfo changes right before the object gets
    /// updated. E.g. the Clock does this: see InspectableClock.LocaliseForCurrentActiveInfo
    /// </summary>
    static public event System.Action OnActiveInfoChanged
    {
        add
        {
            // Removes before adding, so subscribing the same handler twice still leaves a single
            // call.
            m_ActiveInfoChanged -= value;
            m_ActiveInfoChanged += value;
        }
        remove
        {
            m_ActiveInfoChanged -= value;
        }
    }
    
    /// <summary>
    /// Starts dirty, so the first read computes the values.
    /// </summary>
    static private bool m_bIOIMonitorData_IsDirty = true;
    static private int  m_NoOfUncompleteUpgrades = -1;
    static private float m_AverageAwardModifier = 1.0f;
    
    /// <summary>
    /// Will return the existing InspectableObjectManager or create a new one if one does not exist
    /// </summary>
    static public InspectableObjectManager instance 
    {
        get
        {
            if( m_Instance == null )
            {
                m_Instance = FindObjectOfType( typeof( InspectableObjectManager ) ) as InspectableObjectManager;
                
                // A manager is created on the main camera only during play with a main camera
                // present; otherwise this can return null.
                if( m_Instance == null && Camera.main != null && Application.isPlaying )
                {
                    m_Instance = Camera.main.gameObject.AddComponent( typeof( InspectableObjectManager ) ) as InspectableObjectManager;
                }
            }
            
            return m_Instance;
        }
    }
    
    static public InspectableObjectInfo ActiveInfo
    {
        get
        {
            return instance.m_ActiveInfo;
        }
        set
        {
            instance.m_ActiveInfo = value;
            // The shared strings are refreshed before listeners run, so handlers see the new text.
            instance.LocaliseActiveInfo();
            
            if( m_ActiveInfoChanged != null )
                m_ActiveInfoChanged( );
        }
    }
    
    static public void MakeIOIMonitorDataDirty()
    {
        m_bIOIMonitorData_IsDirty = true;
    }
    
    static public void CalculateIOIMonitorData()
    {
        m_AverageAwardModifier = instance.CalculateAverageAwardModifier();
        m_NoOfUncompleteUpgrades = instance.CalculateNoOfUncompleteUpgrades();
        
        m_bIOIMonitorData_IsDirty = false;
    }
    
    /// <summary>
    /// Reads recompute only when a monitored object or its level has changed since the last
    /// calculation.
    /// </summary>
    static public float NoOfUncompleteUpgrades
    {
        get
        {
            if (m_bIOIMonitorData_IsDirty)
                CalculateIOIMonitorData();
            
            return m_NoOfUncompleteUpgrades;
        }
    }
    
    static public float AverageAwardModifier
    {
        get
        {
            if (m_bIOIMonitorData_IsDirty)
                CalculateIOIMonitorData();
            
            return m_AverageAwardModifier;
        }
    }
    
    /// <summary>
    /// Score2, HighScore2 and Happiness have no reference and give null.
    /// </summary>
    static public Ref GetRefOfType( eGameInfoDataType type )
    {
        switch( type )
        {
        case eGameInfoDataType.Title:
            return instance.m_rTitleString;
        case eGameInfoDataType.Description:
            return instance.m_rDescriptionString;
        case eGameInfoDataType.Instructions:
            return instance.m_rInstructionsString;
        case eGameInfoDataType.Score:
            return instance.m_rScore;
        case eGameInfoDataType.HighScore:
            return instance.m_rHighScore;
        case eGameInfoDataType.Level:
            return instance.m_rLevel;
        case eGameInfoDataType.LockedTitle:
            return instance.m_rLockedTitle;
        case eGameInfoDataType.LockedDescription:
            return instance.m_rLockedDescription;
        case eGameInfoDataType.CharacterTitle:
            return instance.m_rCharacterTitleString;
        default:
            break;
        }
        
        return null;    
    }
    
    /// <summary>
    /// Text types use an empty tag; score and level use "&lt;score&gt;" and "&lt;level&gt;".
    /// Unlisted types give null.
    /// </summary>
    static public string GetDefaultReplacementTagForType( eGameInfoDataType type )
    {
        switch( type )
        {
        case eGameInfoDataType.Title:
        case eGameInfoDataType.Description:
        case eGameInfoDataType.LockedTitle:
        case eGameInfoDataType.LockedDescription:
        case eGameInfoDataType.Instructions:
        case eGameInfoDataType.CharacterTitle:
            return string.Empty;
        case eGameInfoDataType.Score: 
        case eGameInfoDataType.HighScore: 
            return "<score>";
        case eGameInfoDataType.Level: 
            return "<level>";
        default:
            break;
        }
        
        return null;
    }
    
    /// <summary>
    /// Registers this component as the InspectableObjectManager instance if none is set yet
    /// </summary>
    private void Awake()
    {
        // if no InspectableObjectManager instance is set then use this one
        if( m_Instance == null )
        {
            m_Instance = this;
        }
    }

	void Update () 
    {
        // Scores are copied every frame, since a minigame can change them while it is active.
        if( m_ActiveInfo != null &&
            m_ActiveInfo is MiniGameInfo )
        {
            MiniGameInfo miniGameInfo = m_ActiveInfo as MiniGameInfo;
            
            m_rScore.Value     = miniGameInfo.Score;
            m_rHighScore.Value = miniGameInfo.HighScore;
        }
	}
    
    public void Monitor( InspectableObjectInfo info )
    {
        if( info == null ) return; 
        
        // Duplicate registrations are ignored, so each object counts once in the averages.
        if( !m_InspectableInfos.Contains( info ) )
        {
            m_InspectableInfos.Add( info );
            
            MakeIOIMonitorDataDirty();
        }
    }
    
    public void UnMonitor( InspectableObjectInfo info )
    {
        if( info == null ) return; 
        
        m_InspectableInfos.Remove( info );
        
        MakeIOIMonitorDataDirty();
    }
    
    #region Private methods

    private float CalculateAverageAwardModifier()
    {
        float averageAwardModifier = 0;
        
        for( int i = 0; i < m_InspectableInfos.Count; ++i )
        {
            averageAwardModifier += m_InspectableInfos[i].AwardModifier;
        }
        
        // With no monitored objects the neutral modifier of 1 is given. Objects at level -1 add -1
        // to the sum.
        if( m_InspectableInfos.Count == 0 )
        {
            return 1.0f;
        }
        
        averageAwardModifier /= m_InspectableInfos.Count;
        
        return averageAwardModifier;
    }
    
    private int CalculateNoOfUncompleteUpgrades()
    {
        int noOfUncompleteUpgrades = 0;
                
        InspectableObjectInfo info = null;
        
        for( int i = 0; i < m_InspectableInfos.Count; ++i )
        {
            info = m_InspectableInfos[i];
            
            // Remaining upgrades per object; an object at level 1 of 4 (LevelMax 3) adds 2.
            noOfUncompleteUpgrades += info.LevelMax - info.Level;
        }
        
        return noOfUncompleteUpgrades;
    }
    
    public void LocaliseActiveInfo()
    {
        if( m_ActiveInfo != null )
        {
            m_rTitleString.Value				= m_ActiveInfo.LocalisedTitle( false );
            // The character title is always looked up again, since the secondary pet can change.
            m_rCharacterTitleString.Value		= m_ActiveInfo.LocalisedCharacterTitle( true );
            m_rDescriptionString.Value			= m_ActiveInfo.LocalisedDescription( false );
            m_rInstructionsString.Value			= m_ActiveInfo.LocalisedInstructions( false );
            // Shown one-based: stored level 0 displays as 1.
            m_rLevel.Value						= m_ActiveInfo.Level + 1;
            m_rLockedTitle.Value				= m_ActiveInfo.LocalisedLockedTitle( false );
            m_rLockedDescription.Value     		= m_ActiveInfo.LocalisedLockedDescription( false );

            if( m_ActiveInfo is MiniGameInfo )
            {
                MiniGameInfo miniGameInfo = m_ActiveInfo as MiniGameInfo;
                
                m_rScore.Value     = miniGameInfo.Score;
                m_rHighScore.Value = miniGameInfo.HighScore;
            }
        }
    }

    #endregion
}
