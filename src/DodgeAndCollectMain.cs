/*
 * Shared base for a lane game in which a pet moves between evenly spaced lanes across a fixed
 * width while collectables fall toward it. OnReset runs each round. It first clears the old
 * particles and pool. Initialize then derives lane width, speed and spawn interval from the
 * settings and loads a random XML pattern into m_Data. Finally the start animation is scheduled
 * and the component is enabled. Swipes go through MESSAGE_OnSwipe, become a direction and reach
 * ProcessSwipe. Pool creation, per-frame updates and swipe handling are virtual hooks that do
 * nothing here.
 */
using UnityEngine;
using System.Xml;

public class DodgeAndCollectMain<SettingsType> : MiniGameMain<SettingsType> where SettingsType:DodgeAndCollectSettings
{
    #region

    /// <summary>
    /// Selects the XML group LoadNextCollectablesPattern draws from: Start is the root's child 0,
    /// Middle child 1, ImpossibleLoop child 2.
    /// </summary>
    public enum eCollectableCreationState
    {
        Start,
        Middle,
        ImpossibleLoop,
    }


    public enum eGameState
    {
        Inactive,
        PendingPrepare,
        Preparing,
        Starting,
        Started,
        Ending,
        Ended
    }

    public enum eMoveDirection
    {
        Left,
        Right
    }

    public enum eSwipeDirection
    {
        None,
        Left,
        Right,
        Up,
        Down
    }

    #endregion


    #region Properties
    public const int COLLECTABLE_POOL_MAX = 64;

    /// <summary>
    /// Dodge and Collect is a fixed-pet view with falling collectables ... Press left/right to move pet between x number of lanes
    /// </summary>
    public bool m_InverseSwipeX = false;
    public bool m_InverseSwipeY = false;
    public bool m_DuckEnabled = false;

    public C_VOGroup m_VOSwipe;

    public Vector2 m_SwipeThresholds = new Vector2(5f, 8f);
    public bool m_QueueOneSwipe = true;
    public bool m_DrawDebugLines = true;

    /// <summary>
    /// In seconds... How long before the pet hits the floor, if you jump for a collectable his lane. I just created a looping line above the pet to tell the designer visually if that's 5, 3, or 2 seconds (aka a lot of vertical height, or not as much)
    /// </summary>
    public float m_DebugJumpClearHeight = 5f;

    protected float m_Speed = 5f;
    protected float m_SpawnInterval = 0.5f;

    protected IMinigameCharacter m_Pet;
    protected DodgeAndCollectCollectable[] m_CollectablePool;

    protected bool m_IsInitialized = false;
    protected bool m_WorldUpdateEnabled = false;
    protected bool m_CollectableUpdateEnabled = false;
    protected float m_LaneWidth = 10f;
    protected int m_CurrentLane = 0;// the lane index the charactor is currenlty in
    protected float m_CurrentGameWidth = 3;
    protected float m_CurrentLaneCount = 3;
    protected int m_FreeCollectablePoolIndex = 0;
    protected GameObject m_PoolContainer;

    //Telling the character which lane to go into
    public int TargetLane { get; set; }


    protected XmlDocument m_XMLDoc;
    /// <summary>
    /// Current pattern grid, sized rows by the settings' lane count; each cell holds the digit
    /// value read from the pattern text.
    /// </summary>
    protected int[,] m_Data;
    protected int m_CurrentDataRow = 0,
        m_DataRowCount = 0,
        m_DataLaneCount = 0,
        m_StartPatternCount = 0,
        m_MiddlePatternCount = 0,
        m_ImpossiblePatternCount = 0;
    protected string m_PatternName;

    protected int m_PatternIndex = 0;

    protected eCollectableCreationState m_CreationState = eCollectableCreationState.Start;

    protected ParticleSystem m_Particles;

    protected eSwipeDirection m_QueuedSwipe = eSwipeDirection.None;
    #endregion
    protected float m_CreationTime;
    protected int m_CollectablesAliveCount = 0;

    #region Base Overrides

    /// <summary>
    /// Each lookup returns early on failure, so with no pet found, the particle and settings checks
    /// are skipped.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        
        m_Pet = GetComponentInChildren<IMinigameCharacter>();
        if (m_Pet == null)
            return;

        m_Particles = GetComponentInChildren<ParticleSystem>();
        if (LucidStaticUtils.ObjectIsNull(m_Particles, "m_Particles"))
            return;

        if (LucidStaticUtils.ObjectIsNull(m_Settings, "m_Settings"))
            return;
    }

    #endregion


    #region Public Interface

    /// <summary>
    /// Resets per-run state from the settings. With GameWidth 40 and 3 lanes, m_LaneWidth is about
    /// 13.33, and a starting lane of 5 clamps to 2. The Max guard keeps a lane count of 0 from
    /// dividing by zero.
    /// </summary>
    public virtual void Initialize()
    {
        m_LaneWidth = m_Settings.m_GameWidth / Mathf.Max(m_Settings.m_LaneCount, 1);
        m_CurrentLane = Mathf.Clamp(m_Settings.m_StartingLane, 0, m_Settings.m_LaneCount - 1);
        TargetLane = m_CurrentLane;
        m_CurrentGameWidth = m_Settings.m_GameWidth;
        m_CurrentLaneCount = m_Settings.m_LaneCount;
        m_GameInfo.Score = 0;
        m_CreationTime = 0f;
        m_CollectablesAliveCount = 0;
        m_CreationState = eCollectableCreationState.Start;
        m_DataLaneCount = 0;
        m_CurrentDataRow = 0;
        m_Speed = m_Settings.m_StartSpeed;
        // Density is spawns per second, so the interval is its inverse: 2 gives 0.5 s between
        // spawns.
        m_SpawnInterval = 1 / m_Settings.m_StartSpawnDensity;
        GameInfo.TimePlayed = 0;
        
        // Only a warning; a curve ending at or below 0.1 is still used.
        if (m_Settings.m_SpeedIncreaseCurve.Evaluate(1) <= 0.1f)
        {
            Debug.LogWarning("m_Settings.m_SpeedIncreaseCurve makes no sense; the end has near 0 value! Check it.");
        }

        m_IsInitialized = CreateCollectablePool();

        //only create this data once
        m_IsInitialized = CreateCollectableData(m_Settings.m_XMLFileName);
        m_IsInitialized = LoadNextCollectablesPattern(); // First pattern SHOULD be the main start pattern... From which they can lead to one of the other 2 patterns.
    }

    /// <summary>
    /// Destroys every pooled collectable's GameObject, drops the array and returns true; with no
    /// pool it destroys m_PoolContainer instead and returns false.
    /// </summary>
    public virtual bool CleanUpCollectablePool()
    {
        if (m_CollectablePool != null)
        {
            for (int i = 0; i < m_CollectablePool.Length; i++)
            {
                Destroy(m_CollectablePool[i].gameObject);
            }
            m_CollectablePool = null;
            return true;
        }
        else
        {
            Destroy(m_PoolContainer);
        }
        return false;
    }

    /// <summary>
    /// Hook for subclasses to fill m_CollectablePool; the base builds nothing and reports success.
    /// </summary>
    public virtual bool CreateCollectablePool()
    {
        return true;
    }

    /// <summary>
    /// Parses the XML resource and counts the patterns in each of the root's first three groups.
    /// Once a pattern has been loaded, m_Data is non-null, so later Initialize calls skip the read
    /// and reuse m_XMLDoc and these counts.
    /// </summary>
    protected bool CreateCollectableData(string inXMLFileName)
    {
        if (m_Data != null)
        {
            CustomLog.Log("Collectable data has already been created, no need to read it again");
            return true;
        }
        m_XMLDoc = new XmlDocument();
        // A null resolver keeps the parser from fetching external resources such as DTDs.
        m_XMLDoc.XmlResolver = null;

        TextAsset _xmlFile = (TextAsset)Resources.Load(inXMLFileName, typeof(TextAsset));
        if (_xmlFile != null)
        {
            m_XMLDoc.LoadXml(_xmlFile.text);
        }
        else
        {
            Debug.LogWarning("Could not load data from XML/Resources");
            return false;
        }

        if (m_XMLDoc.HasChildNodes && m_XMLDoc.DocumentElement.HasChildNodes)
        {
            // Groups are in the order start, middle, impossible; these counts bound the random
            // pick in LoadNextCollectablesPattern.
            m_StartPatternCount = m_XMLDoc.DocumentElement.ChildNodes[0].ChildNodes.Count;
            m_MiddlePatternCount = m_XMLDoc.DocumentElement.ChildNodes[1].ChildNodes.Count;
            m_ImpossiblePatternCount = m_XMLDoc.DocumentElement.ChildNodes[2].ChildNodes.Count;
        }
        else
        {
            Debug.LogWarning("XML did not have enough children!");
            return false;
        }
        return true;


    }

    /// <summary>
    /// The root must have exactly three children. Each pattern node needs pattern and laneCount
    /// attributes, and its first child holds one node per row, whose text is a digit string with
    /// one character per lane.
    /// </summary>
    protected bool LoadNextCollectablesPattern()
    {
        string _name = "error";
        if (m_XMLDoc.HasChildNodes && m_XMLDoc.DocumentElement.HasChildNodes && m_XMLDoc.DocumentElement.ChildNodes.Count == 3)
        {
            XmlNode pattern = null;
            switch (m_CreationState)
            {
                case eCollectableCreationState.Start:
                    // Integer Random.Range excludes the upper bound, so 4 start patterns give
                    // index 0 to 3; an empty group gives 0, finds no node and reaches the null
                    // check below.
                    pattern = m_XMLDoc.DocumentElement.ChildNodes[0].ChildNodes[Random.Range(0, m_StartPatternCount)];
                    break;

                case eCollectableCreationState.Middle:
                    pattern = m_XMLDoc.DocumentElement.ChildNodes[1].ChildNodes[Random.Range(0, m_MiddlePatternCount)];
                    break;

                case eCollectableCreationState.ImpossibleLoop:
                    pattern = m_XMLDoc.DocumentElement.ChildNodes[2].ChildNodes[Random.Range(0, m_ImpossiblePatternCount)];
                    break;
            }
            if (pattern == null)
            {
                Debug.LogWarning("Could not read xmlData!");
                return false;

            }

            _name = pattern.Attributes["pattern"].Value;

            if (!int.TryParse(pattern.Attributes["laneCount"].Value, out m_DataLaneCount))
            {
                Debug.LogWarning("Could not read laneCount from XML file!");
                m_DataLaneCount = 0;
                return false;
            }

            m_DataRowCount = pattern.FirstChild.ChildNodes.Count;

            CustomLog.Log("RowCount=" + m_DataRowCount + " / laneCount=" + m_DataLaneCount);

            // Columns follow the settings' lane count, not the pattern's laneCount attribute.
            m_Data = new int[m_DataRowCount, m_Settings.m_LaneCount];
            for (int i = 0; i < m_DataRowCount; i++)
            {
                string inputString = pattern.FirstChild.ChildNodes[i].InnerText;
                CustomLog.Log("-->row(" + i +  ") = " + inputString);

                // Longer row strings are cut at the lane count, and shorter ones leave the
                // remaining lanes at 0. Subtracting '0' turns each digit character into its
                // number, so 102 yields 1, 0, 2.
                for (int n = 0, _maxCount = Mathf.Min(m_Settings.m_LaneCount, inputString.Length); n < _maxCount; n++)
                {
                    m_Data[i, n] = inputString[n] - '0';
                }
            }
        }
        else
        {
            Debug.LogWarning("Had trouble finding required XML nodes!");
            return false;
        }


        m_PatternName = _name;
        return true;
    }

    /// <summary>
    /// Moves TargetLane one step within 0 to LaneCount-1 and sends the pet to that lane's center.
    /// Input is ignored while the pet is between lanes, so a new move can't start mid-transit.
    /// </summary>
    public virtual void SwitchLane(eMoveDirection inDir)
    {
        if (LanePetIsIn() == -1)
            return;	// Dont allow input if not in a lane

        bool _canSwitch = false;
        if (inDir == eMoveDirection.Left && TargetLane > 0)
        {
            TargetLane--;
            _canSwitch = true;
        }
        else if (inDir == eMoveDirection.Right && TargetLane < m_Settings.m_LaneCount - 1)
        {
            TargetLane++;
            _canSwitch = true;
        }

        if (_canSwitch)
        {
            // Lane center x is -GameWidth/2 + (lane + 0.5) × laneWidth: width 40 with 3 lanes puts
            // lanes 0, 1 and 2 at about -13.33, 0 and 13.33.
            m_Pet.MoveTowards(new Vector3( -m_Settings.m_GameWidth * 0.5f + (TargetLane + 0.5f) * m_LaneWidth, 0f, 0f));
            NGUITools.PlaySound(m_Settings.m_SwitchLaneAudioClip, m_Settings.m_Volume, m_Settings.m_Pitch);
        }
    }

    /// <summary>
    /// Returns the first lane whose central band holds the pet's local x, else -1. The band is
    /// InLanePct of the lane width: 0.6 × 13.33 gives a half width of 4, so lane 1 accepts x from
    /// -4 to 4, and x = 6 returns -1.
    /// </summary>
    public virtual int LanePetIsIn()
    {
        int _petLane = -1;
        float _inLaneHalfWidth = (m_Settings.m_InLanePct * m_LaneWidth) * .5f;
        for (int i = 0; i < m_Settings.m_LaneCount; i++)
        {
            float _laneCenter = (-m_Settings.m_GameWidth * 0.5f) + (i + 0.5f) * m_LaneWidth;
            float _laneMin = _laneCenter - _inLaneHalfWidth;
            float _laneMax = _laneCenter + _inLaneHalfWidth;
            if (m_Pet.transform.localPosition.x >= _laneMin && m_Pet.transform.localPosition.x <= _laneMax)
            {
                _petLane = i;
                break;
            }

        }
        return _petLane;
    }


    public virtual void UpdateWorld()
    {

    }    

    /// <summary>
    /// After optional axis flips, the angle from +x decides: under 45° is Right, over 135° is Left,
    /// and anything else is Up or Down by the sign of y. A diagonal (1, 1) is exactly 45° and
    /// counts as Up. A zero vector normalizes to zero, reads as 90° and becomes Down.
    /// </summary>
    public virtual void MESSAGE_OnSwipe(Vector2 inSwipeVec)
    {
        if (!IsActive || !m_InteractionsEnabled)
            return;

        if (m_InverseSwipeX)
            inSwipeVec.x *= -1f;

        if (m_InverseSwipeY)
            inSwipeVec.y *= -1f;


        eSwipeDirection _swipeDir = eSwipeDirection.None;

        float _angle = 0;
        
        Vector2 normalizedSwipe = inSwipeVec.normalized;

        _angle = Mathf.Acos( Vector2.Dot(normalizedSwipe, Vector2.right) ) * Mathf.Rad2Deg;

        if (_angle < 45) _swipeDir = eSwipeDirection.Right;
        else if (_angle > 135) _swipeDir = eSwipeDirection.Left;
        else
        {
            _angle = Vector2.Dot(normalizedSwipe, Vector2.up);
            _swipeDir = _angle > 0 ? eSwipeDirection.Up : eSwipeDirection.Down;
        }

        ProcessSwipe(_swipeDir);
    }



    public virtual void ProcessSwipe(eSwipeDirection inSwipeDirection)
    {

    }

    public virtual void OnPlayStartGameAnimationDone()
    {

    }

    public virtual void UpdateCollectables()
    {


    }

    public virtual void CreateNextCollectables()
    {

    }


    #endregion

    #region Game Overrides

    /// <summary>
    /// Cleanup runs first so the previous pool and particles are gone before Initialize rebuilds
    /// state. The value PlayStartGameAnimation returns is the delay, in seconds, before
    /// OnPlayStartGameAnimationDone fires.
    /// </summary>
    public override void OnReset()
    {
        base.OnReset();
        CleanUpGame();
        Initialize();
        Invoke("OnPlayStartGameAnimationDone", m_Pet.PlayStartGameAnimation());
        GameStart();
    }

    public override bool GameStart()
    {
        if (!base.GameStart())
            return false;

        // Lets Unity call this component's per-frame methods again; CleanUpGame turns it back off.
        enabled = true;

        return true;
    }

    /// <summary>
    /// Blocks swipes ahead of GameOver, since MESSAGE_OnSwipe checks this flag.
    /// </summary>
    public virtual void PreGameOver()
    {
        m_InteractionsEnabled = false;
    }

    public override bool GameOver()
    {
        if (!base.GameOver())
            return false;
            

        if (m_Settings.m_ShowParticles)
        {
            m_Particles.Stop();
        }

        

        CleanUpGame();

        return true;
    }

    public override void SetPause(bool bPause)
    {
        base.SetPause(bPause);

        // The else pairs with the inner if, so the particles are untouched when m_ShowParticles is
        // off; otherwise pausing pauses them and unpausing plays them.
        if (m_Settings.m_ShowParticles)
            if (bPause)
                m_Particles.Pause();
            else
                m_Particles.Play();
    }

    public override bool PrepareGame()
    {
        if (!base.PrepareGame())
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Stops the run and input, stops and clears the particles, and destroys the pool; OnReset,
    /// GameOver and CloseGame all go through here.
    /// </summary>
    public override void CleanUpGame()
    {
        base.CleanUpGame();
        enabled = false;
        m_bGameRunning = false;
        m_InteractionsEnabled = false;
        if (m_Settings.m_ShowParticles)
        {
            m_Particles.Stop();
            m_Particles.Clear();
        }

        CleanUpCollectablePool();
    }

    public override bool CloseGame()
    {
        if (!base.CloseGame())
        {
            return false;
        }

        CleanUpGame();
        // Unlike GameOver, closing also destroys the pet character after cleanup.
        m_Pet.DestroyCharacter();

        return true;
    }
    #endregion


    #region Enums

    #endregion

    public virtual void DrawDebugLines()
    {

    }

}
