/*
 * Keeps the player's level and XP, saves them through PlayerPrefs and animates bound display
 * values toward them. Per-level tuning comes from a JSON text asset: each entry becomes a
 * C_LevelData that takes missing values from the entry before it, and levels between entries are
 * linearly interpolated. The Level and XP properties hold target values that change at once and
 * are saved on change. Update walks the displayed level and XP toward those targets, wrapping
 * across level boundaries and playing sounds. Load must parse the level data before setting Level
 * and XP, because the cap and per-level XP maxima come from that list.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using SimpleJSON;

public class PlayerLevel : SerializableObject
{
    //
    //  Data Classes
    //

    public class C_LevelData
    {
        private C_LevelData() {}
        /// <summary>
        /// Builds one level entry from a JSON object. Every field absent from the JSON keeps the
        /// value from defaultData, which LoadLevelData sets to the previous entry. A missing Level
        /// key logs an error and yields -1.
        /// </summary>
        public C_LevelData( JSONNode rootNode, PlayerLevel.C_LevelData defaultData )
        {
            var node = rootNode["Level"];
            if ( node == null )
            {
                Debug.LogError( "Level Data parsing found an element that does not define the level it is for." );
                m_Level = -1;
            }
            else
            {
                m_Level = node.AsInt;
            }
            
            node = rootNode["RequiredXP"];
            m_RequiredXP = (node != null) ? node.AsInt : defaultData.m_RequiredXP;

            node = rootNode["MiniGameRefusalAllowance"];
            m_MiniGameRefusalAllowance = (node != null) ? node.AsFloat : defaultData.m_MiniGameRefusalAllowance;

            m_MinLeaseTime = new TimeSpan( defaultData.m_MinLeaseTime.Ticks );
            m_MaxLeaseTime = new TimeSpan( defaultData.m_MaxLeaseTime.Ticks );

            // Each TimeSpan is split into its Seconds, Minutes, Hours and Days components (not
            // totals), and each component is overridden by its own Min/Max pair before the span is
            // rebuilt. For example, a default minimum of 1 day 2 hours with an Hours Min of 5
            // gives 1 day 5 hours. Fractional JSON values are truncated by the int casts, and
            // GetMinMax keeps min no greater than max per component, not for the whole span.
            node = rootNode["LeaseTimeSpan"];
            if ( node != null )
            {
                float minSeconds    = m_MinLeaseTime.Seconds;
                float minMinutes    = m_MinLeaseTime.Minutes;
                float minHours      = m_MinLeaseTime.Hours;
                float minDays       = m_MinLeaseTime.Days;

                float maxSeconds    = m_MaxLeaseTime.Seconds;
                float maxMinutes    = m_MaxLeaseTime.Minutes;
                float maxHours      = m_MaxLeaseTime.Hours;
                float maxDays       = m_MaxLeaseTime.Days;

                GetMinMax( node, "Seconds", ref minSeconds, ref maxSeconds );
                GetMinMax( node, "Minutes", ref minMinutes, ref maxMinutes );
                GetMinMax( node, "Hours"  , ref minHours  , ref maxHours );
                GetMinMax( node, "Days"   , ref minDays   , ref maxDays );

                m_MinLeaseTime  = new TimeSpan( (int)minDays, (int)minHours, (int)minMinutes, (int)minSeconds );
                m_MaxLeaseTime  = new TimeSpan( (int)maxDays, (int)maxHours, (int)maxMinutes, (int)maxSeconds );
            }

            // Copy the defaults
            m_MinChoreCount         = defaultData.m_MinChoreCount.Clone() as float[];
            // The arrays are cloned because GetMinMax and the loop below write into them element
            // by element; sharing the previous entry's arrays would overwrite that entry's values
            // too.
            m_MaxChoreCount         = defaultData.m_MaxChoreCount.Clone() as float[];
            m_MinChoreStartValue    = defaultData.m_MinChoreStartValue.Clone() as float[];
            m_MaxChoreStartValue    = defaultData.m_MaxChoreStartValue.Clone() as float[];
            m_RefusalValues         = defaultData.m_RefusalValues.Clone() as float[];
            m_ChoreUseCap           = defaultData.m_ChoreUseCap.Clone() as float[];

            // Override the defaults with anything available in the JSON
            var choreDatas = rootNode["ChoreCounts"];
            var choreStartValues = rootNode["StartValues"];

            var choreRefusalValues = rootNode["RefusalValues"];

            var choreCaps = rootNode["ChoreUseCaps"];

            string choreType = string.Empty;

            JSONNode refVal = null;
            JSONNode capNode = null;

            // Chore types are visited by index up to Max, and each type's enum name is the JSON
            // key in every section, so renaming an enum value changes which key is read. Counts
            // and start values are Min/Max pairs; refusal values and use caps are single numbers.
            for ( int i = 0; i < (int)ChoreObjectInfo.EChoreType.Max; ++i )
            {
                choreType = ( (ChoreObjectInfo.EChoreType)i ).ToString();                

                GetMinMax( choreDatas, choreType, ref m_MinChoreCount[i], ref m_MaxChoreCount[i] );
                GetMinMax( choreStartValues, choreType, ref m_MinChoreStartValue[i], ref m_MaxChoreStartValue[i] );

                if ( choreRefusalValues != null)
                {
                    refVal = choreRefusalValues[choreType];
                    if ( refVal != null )
                    {
                        m_RefusalValues[i] = refVal.AsFloat;
                    }
                }

                if ( choreCaps != null )
                {
                    capNode = choreCaps[choreType];
                    if ( capNode != null )
                    {
                        m_ChoreUseCap[i] = capNode.AsFloat;
                    }
                }
            }

            // Award arrays are cloned for the same reason as the chore arrays.
            m_AwardCreditValues = defaultData.m_AwardCreditValues.Clone() as int[];
            m_AwardXPValues = defaultData.m_AwardXPValues.Clone() as int[];

            var awardData = rootNode["AwardData"];
            if ( awardData != null )
            {
                JSONNode subNode = null;

                // The loop stops at Max, which works because Enum.GetValues returns values sorted
                // by value. When an award type's entry is present, both Credit and XP are read
                // from it, with no per-field fallback to the previous entry.
                foreach ( var awardType in Enum.GetValues( typeof( C_AwardInfo.EAwardType ) ) as C_AwardInfo.EAwardType[] )
                {
                    if ( awardType == C_AwardInfo.EAwardType.Max )
                    {
                        break;
                    }

                    subNode = awardData[awardType.ToString()];
                    if ( subNode != null )
                    {
                        m_AwardCreditValues[(int)awardType] = subNode["Credit"].AsInt;
                        m_AwardXPValues[(int)awardType] = subNode["XP"].AsInt;
                    }
                }
            }
        }

        /// <summary>
        /// Builds an all-zero entry through the private constructor: level 0, zero XP, zero lease
        /// times and zeroed arrays. A new object is returned on each access.
        /// </summary>
        public static C_LevelData Default { get { return new C_LevelData(); } }

        public int Level                { get { return m_Level; } }
        public float MiniGameRefusalAllowance { get { return m_MiniGameRefusalAllowance; } }
        public int RequiredXP           { get { return m_RequiredXP; } }
        /// <summary>
        /// Picks a whole number of seconds between the two lease times. For example, 60 s and 120 s
        /// with a random value of 0.5 gives 90 s; fractional seconds are dropped by the int cast.
        /// </summary>
        public TimeSpan RandomLeaseTime { get { return new TimeSpan( 0, 0, (int)(m_MinLeaseTime.TotalSeconds + UnityEngine.Random.value * (m_MaxLeaseTime.TotalSeconds - m_MinLeaseTime.TotalSeconds)) ); } }

        public float GetUseCap( ChoreObjectInfo.EChoreType type ) { return m_ChoreUseCap[(int)type]; }
        /// <summary>
        /// The float overload of Random.Range includes both ends, and GetMinMax lowers min to max
        /// whenever a JSON section exists.
        /// </summary>
        public float RandomChoreCount( ChoreObjectInfo.EChoreType type ) { return UnityEngine.Random.Range( m_MinChoreCount[(int)type], m_MaxChoreCount[(int)type] ); }
        public float RandomChoreStartValue( ChoreObjectInfo.EChoreType type ) { return UnityEngine.Random.Range( m_MinChoreStartValue[(int)type], m_MaxChoreStartValue[(int)type] ); }
        /// <summary>
        /// These getters index the arrays by enum value, so passing Max or an out-of-range index
        /// throws.
        /// </summary>
        public int GetAwardCreditValue( C_AwardInfo.EAwardType type ) { return m_AwardCreditValues[(int)type]; }
        public int GetAwardXPValue( C_AwardInfo.EAwardType type ) { return m_AwardXPValues[(int)type]; }

        public float GetRefusalValue( ChoreObjectInfo.EChoreType type ) { return m_RefusalValues[(int)type]; }
        public float GetRefusalValue( int typeIdx ) { return m_RefusalValues[typeIdx]; }

        /// <summary>
        /// Interpolates every field as src + t * (dst - src), and t is not clamped. Integer fields
        /// are truncated toward zero: RequiredXP 100 and 200 at t = 0.4 gives 140, and levels 5 and
        /// 10 at t = 0.3 give 6 (6.5 truncated).
        /// </summary>
        public static C_LevelData Lerp( PlayerLevel.C_LevelData src, PlayerLevel.C_LevelData dst, float t )
        {
            C_LevelData lerp = new C_LevelData();

            lerp.m_Level    = (int)( src.m_Level    + t * ( dst.m_Level    - src.m_Level ) );
            lerp.m_RequiredXP = (int)( src.m_RequiredXP + t * ( dst.m_RequiredXP - src.m_RequiredXP ) );
            lerp.m_MiniGameRefusalAllowance = src.m_MiniGameRefusalAllowance + t * ( dst.m_MiniGameRefusalAllowance - src.m_MiniGameRefusalAllowance );

            lerp.m_MinLeaseTime = LucidStaticUtils.TimeSpanLerp( src.m_MinLeaseTime, dst.m_MinLeaseTime, t );
            lerp.m_MaxLeaseTime = LucidStaticUtils.TimeSpanLerp( src.m_MaxLeaseTime, dst.m_MaxLeaseTime, t );

            for ( int i = 0; i < (int)ChoreObjectInfo.EChoreType.Max; ++i )
            {
                lerp.m_MinChoreCount[i] = src.m_MinChoreCount[i] + t * ( dst.m_MinChoreCount[i] - src.m_MinChoreCount[i] );
                lerp.m_MaxChoreCount[i] = src.m_MaxChoreCount[i] + t * ( dst.m_MaxChoreCount[i] - src.m_MaxChoreCount[i] );
                lerp.m_MinChoreStartValue[i] = src.m_MinChoreStartValue[i] + t * ( dst.m_MinChoreStartValue[i] - src.m_MinChoreStartValue[i] );
                lerp.m_MaxChoreStartValue[i] = src.m_MaxChoreStartValue[i] + t * ( dst.m_MaxChoreStartValue[i] - src.m_MaxChoreStartValue[i] );
                lerp.m_RefusalValues[i] = src.m_RefusalValues[i] + t * ( dst.m_RefusalValues[i] - src.m_RefusalValues[i] );
                lerp.m_ChoreUseCap[i] = src.m_ChoreUseCap[i] + t * ( dst.m_ChoreUseCap[i] - src.m_ChoreUseCap[i] );
            }
            for ( int i = 0; i < (int)C_AwardInfo.EAwardType.Max; ++i )
            {
                lerp.m_AwardCreditValues[i] = (int)( src.m_AwardCreditValues[i] + t * ( dst.m_AwardCreditValues[i] - src.m_AwardCreditValues[i] ) );
                lerp.m_AwardXPValues[i]     = (int)( src.m_AwardXPValues[i] + t * ( dst.m_AwardXPValues[i] - src.m_AwardXPValues[i] ) );
            }

            return lerp;
        }

        //
        // PRIVATE
        //

        private void GetMinMax( JSONNode rootNode, string key, ref float min, ref float max)
        {
            // Overrides min and max from the key's Min and Max children, leaving each unchanged
            // when absent, then lowers min to max if it ended above it. For example, Min 8 with an
            // inherited Max of 5 gives 5 and 5. A null section returns before that clamp.
            if ( rootNode == null )
            {
                return;
            }

            var node = rootNode[key];
            if ( node != null )
            {
                var minNode = node["Min"];
                if ( minNode != null )
                {
                    min = minNode.AsFloat;
                }

                var maxNode = node["Max"];
                if ( maxNode != null )
                {
                    max = maxNode.AsFloat;
                }
            }

            if ( min > max )
            {
                min = max;
            }
        }

        /// <summary>
        /// Per-type arrays are sized by each enum's Max, giving one slot per value below Max.
        /// </summary>
        private float[] m_MinChoreCount = new float[(int)ChoreObjectInfo.EChoreType.Max];
        private float[] m_MaxChoreCount = new float[(int)ChoreObjectInfo.EChoreType.Max];
        private float[] m_MinChoreStartValue = new float[(int)ChoreObjectInfo.EChoreType.Max];
        private float[] m_MaxChoreStartValue = new float[(int)ChoreObjectInfo.EChoreType.Max];
        private int[] m_AwardCreditValues = new int[(int)C_AwardInfo.EAwardType.Max];
        private int[] m_AwardXPValues = new int[(int)C_AwardInfo.EAwardType.Max];
        private float[] m_RefusalValues = new float[(int)ChoreObjectInfo.EChoreType.Max];
        private float[] m_ChoreUseCap = new float[(int)ChoreObjectInfo.EChoreType.Max];
       
        private int m_Level;
        private int m_RequiredXP;
        private float m_MiniGameRefusalAllowance;
        private TimeSpan m_MinLeaseTime;
        private TimeSpan m_MaxLeaseTime;
    }

    //
    //  Construction and singleton stuff
    //

    private static PlayerLevel m_Instance = null;
    /// <summary>
    /// Searches the scene only while no instance has registered in Awake. A null result is not
    /// cached, so the search is retried on each access.
    /// </summary>
    public static PlayerLevel Instance  { get
    {
        if ( m_Instance == null )
        {
            m_Instance = (PlayerLevel)FindObjectOfType( typeof( PlayerLevel ) );
        }

        return m_Instance;
    } }
    
    void Awake()
    {
        m_Instance = this;
    }

    // Use this for initialization
    void Start()
    {
        // Load runs before SetXPRefsToTarget so the display starts at the saved values instead of
        // animating up from zero.
        Load();
        SetXPRefsToTarget();
    }

    //
    // Update and Save
    //

    void Update()
    {
        // Display animation runs only while both display references are bound and the XP one is
        // visible; the sound timer at the end counts down regardless.
        if ( m_rXP != null && m_rLevel != null && m_rXP.Visible )
        {
            if ( ReachedMaxLevel )
            {
                // Stop displaying XP updates
                m_rXP.Enabled = false;
            }

            if ( m_rLevel.Value != m_TargetLevel || m_rXP.Value != m_TargetXP )
            {
                // XP needed to finish the displayed level, used by the wrap loops and the fraction
                // below.
                int xpLimit = GetXPMax( m_rLevel.Value );

                // A speed of zero or less snaps the display to the targets; the wrap and fraction
                // code below still runs.
                if ( m_AnimateSpeed <= 0f )
                {
                    m_rLevel.Value = m_TargetLevel;
                    m_rXP.Value = m_TargetXP;
                }
                else
                {
                    // Animate our way to our target levels and xp using a time-based lerp
                    int targetXP = m_TargetXP;
                    // targetXP is restated relative to the displayed level by stepping from that
                    // level toward the target and adding or subtracting each level's maximum.
                    // Example: displayed level 2 at 80 XP, target level 3 at 20 XP, with 100
                    // needed at level 2, gives a target of 120 and a gap of 40.
                    int targetLevel = m_rLevel.Value;
                    int levelInc = ( m_rLevel.Value <= m_TargetLevel ) ? 1 : -1;
                    while ( targetLevel != m_TargetLevel )
                    {
                        int levelMax = GetXPMax( targetLevel );
                        targetXP += levelMax * levelInc;
                        targetLevel += levelInc;
                    }

                    // XP moves by a fraction of the remaining gap, plus one XP, each frame, so the
                    // motion eases out as it closes in and still reaches the target. The increment
                    // is negative when the target is below the displayed value.
                    float xpInc = ( targetXP - m_rXP.Value + Mathf.Sign( targetXP - m_rXP.Value ) ) * m_AnimateSpeed * Time.deltaTime;
                    // Continuing the example, speed 1 and a 0.02 s frame give xpInc = (40 + 1) ×
                    // 0.02 = 0.82. When the display is below the target, XP is clamped to the
                    // target only on the target level. On earlier levels it may pass the level's
                    // maximum, which the wrap loop below turns into a level-up.
                    if ( m_rLevel.Value < m_TargetLevel || ( m_rLevel.Value == m_TargetLevel && m_rXP.Value < m_TargetXP ) )
                    {
                        m_rXP.Value = ( m_rLevel.Value == m_TargetLevel ) ? Mathf.Min( m_rXP.Value + xpInc, m_TargetXP )
                                                                          : ( m_rXP.Value + xpInc );
                    }
                    else
                    {
                        // Moving down mirrors this, clamping from below only on the target level.
                        m_rXP.Value = ( m_rLevel.Value == m_TargetLevel ) ? Mathf.Max( m_rXP.Value + xpInc, m_TargetXP )
                                                                          : ( m_rXP.Value + xpInc );
                    }

                    // OnXPChange fires when the whole-number display XP changes, and m_iPrevXP
                    // keeps that value for the next frame's comparison.
                    if ( m_iPrevXP != (int)m_rXP.Value )
                    {
                        OnXPChange();    
                        m_iPrevXP = (int)m_rXP.Value;
                    }
                }

                // Skipped when xpLimit is 0, which GetXPMax returns once the cap is reached.
                // Values are rounded before comparing, so 99.6 against a limit of 100 counts as a
                // full level.
                if ( xpLimit > 0 )
                {
                    // Negative display XP borrows from lower levels. Falling below level 1 resets
                    // the target XP to 0 and stops.
                    while ( Math.Round( m_rXP.Value ) < 0f )
                    {
                        m_rLevel.Value--;
                        xpLimit = GetXPMax( m_rLevel.Value );
                        m_rXP.Value += xpLimit;

                        if ( m_rLevel.Value < 1 )
                        {
                            XP = 0;
                            break;
                        }
                    }

                    // Each full level of display XP becomes a level-up with a sound; for example,
                    // 130 against a limit of 100 becomes 30 on the next level. Reaching the cap
                    // resets the target XP to 0.
                    while ( Math.Round( m_rXP.Value ) >= xpLimit )
                    {
                        m_rXP.Value -= xpLimit;
                        m_rLevel.Value++;

                        NGUITools.PlaySound( m_LevelUpAudioClip );

                        xpLimit = GetXPMax( m_rLevel.Value );
                        if ( ReachedMaxLevel )
                        {
                            XP = 0;
                            break;
                        }
                    }
                }

                // The progress fraction is display XP over the level's maximum, so 50 of 200 gives
                // 0.25. A limit of 0, as at the cap, shows a full bar.
                if ( m_rXP01 != null )
                {
                    if ( xpLimit != 0 )
                    {
                        m_rXP01.Value = m_rXP.Value / xpLimit;
                    }
                    else
                    {
                        m_rXP01.Value = 1f;
                    }
                }

                if ( m_rXPMax != null )
                {
                    m_rXPMax.Value = xpLimit;
                }
            }
            else if ( m_rLevel != null && m_rLevel.Value != m_TargetLevel )
            {
                Debug.LogError( "There is no more XP to give and the target level and the displayed level do not match" );
            }
        }

        if ( m_XPChangeSoundTimer > 0f )
        {
            m_XPChangeSoundTimer -= Time.deltaTime;
        }
    }

    /// <summary>
    /// Plays the XP tick and blocks further ticks for the clip's length. The clip's length is read,
    /// so m_XPChangeAudioClip must be assigned while animation runs.
    /// </summary>
    private void OnXPChange()
    {
        // We play a sound per update while increasing XP so long as we're passed the timeout
        if ( m_XPChangeSoundTimer <= 0f )
        {
            NGUITools.PlaySound( m_XPChangeAudioClip );
            m_XPChangeSoundTimer = m_XPChangeAudioClip.length;
        }
    }

    /// <summary>
    /// Both keys are read back by Load, and they are written whenever Level or XP changes, not only
    /// in Save.
    /// </summary>
    private void SaveLevel( int value )
    {
        PlayerPrefs.SetInt( "Level", value );
    }

    private void SaveXP( int value )
    {
        PlayerPrefs.SetInt( "XP", value );
    }

    /// <summary>
    /// Goes through the Level and XP setters, so the start values are saved, listeners hear of a
    /// level change, and start XP above the level's maximum levels up.
    /// </summary>
    public override void RevertSave()
    {
        Level = m_StartLevel;
        XP = m_StartXP;
    }

    /// <summary>
    /// Writes the target values, not the animated display values.
    /// </summary>
    public override void Save()
    {
        SaveLevel( m_TargetLevel );
        SaveXP( m_TargetXP );
    }

    /// <summary>
    /// LoadLevelData must come first: the Level setter caps at m_LevelCap and the XP setter reads
    /// per-level maxima, both taken from the parsed list. With no saved values, the start level and
    /// XP are used.
    /// </summary>
    public override void Load()
    {
        LoadLevelData();
        Level = PlayerPrefs.GetInt( "Level", m_StartLevel );
        XP = PlayerPrefs.GetInt( "XP", m_StartXP );
    }

    public void LoadLevelData()
    {
        // Each early return leaves any previously loaded list and cap unchanged.
        if ( m_LevelDataFile == null )
        {
            return;
        }

        var rootNode = JSON.Parse( m_LevelDataFile.text );

        if ( rootNode == null )
        {
            return;
        }

        var choreNodes = rootNode["LevelData"].AsArray;
        if ( choreNodes == null )
        {
            return;
        }

        m_LevelDataList.Clear();

        // The first entry falls back to the all-zero Default and each later one to the entry
        // parsed before it, so a value given once carries forward until overridden.
        // GetPrevLevelData and GetNextLevelData scan the list in order, so entries are expected in
        // ascending Level order.
        var defaultData = C_LevelData.Default;
        C_LevelData newData = null;

        foreach ( var node in choreNodes )
        {
            newData = new C_LevelData( node, defaultData );
            defaultData = newData;

            m_LevelDataList.Add( newData );
        }

        // With m_LastEntryAsCap, the last entry's level becomes the highest reachable level.
        m_LevelCap = PlayerLevel.Instance.m_LevelDataList[PlayerLevel.Instance.m_LevelDataList.Count - 1].Level;
    }

    /// <summary>
    /// Returns null until an instance has registered in Awake; it does not search the scene.
    /// </summary>
    public static C_LevelData GetCurrentLevelData()
    {
        if ( m_Instance != null )
        {
            return GetLevelData( m_Instance.Level );
        }

        return null;
    }

    /// <summary>
    /// Returns data for any level: the exact entry when one exists, otherwise a blend of the
    /// nearest entries below and above. For entries at levels 1 and 5, level 3 gives t = (3 - 1) /
    /// (5 - 1) = 0.5. The last result is kept in a static field and returned again for the same
    /// level, so repeated per-frame calls do not build a new blend.
    /// </summary>
    public static C_LevelData GetLevelData( int level )
    {
        if ( m_LastGetLevelData != null && m_LastGetLevelData.Level == level )
        {
            return m_LastGetLevelData;
        }

        var prev = GetPrevLevelData( level );
        var next = GetNextLevelData( level );

        if ( level == prev.Level )
        {
            m_LastGetLevelData = prev;
        }
        else if ( level == next.Level )
        {
            m_LastGetLevelData = next;
        }
        else
        {
            float t = (float)(level - prev.Level) / (float)(next.Level - prev.Level);
            m_LastGetLevelData = C_LevelData.Lerp( prev, next, t );
        }

        return m_LastGetLevelData;
    }

    /// <summary>
    /// Finds the last entry whose level is at or below the given one, or Default (level 0) when
    /// there is none.
    /// </summary>
    public static C_LevelData GetPrevLevelData( int level )
    {
        C_LevelData prevData = null;
        foreach ( var ld in PlayerLevel.Instance.m_LevelDataList )
        {
            if ( ld.Level > level )
            {
                break;
            }

            prevData = ld;
        }

        if ( prevData == null )
        {
            prevData = PlayerLevel.C_LevelData.Default;
        }

        return prevData;
    }

    /// <summary>
    /// Finds the first entry above the given level, or Default (level 0) when there is none.
    /// </summary>
    public static C_LevelData GetNextLevelData( int level )
    {
        foreach ( var ld in PlayerLevel.Instance.m_LevelDataList )
        {
            if ( ld.Level > level )
            {
                return ld;
            }
        }

        return PlayerLevel.C_LevelData.Default;
    }

    /// <summary>
    /// Snaps every bound display value to the targets without animating, including the maximum and
    /// the fraction; the fraction is 1 when the maximum is 0.
    /// </summary>
    private void SetXPRefsToTarget()
    {
        if ( m_rXP != null )
        {
            m_rXP.Value = m_TargetXP;
        }

        if ( m_rLevel != null )
        {
            m_rLevel.Value = m_TargetLevel;
        }

        int xpMax = GetXPMax( Level );
        
        if ( m_rXPMax != null )
        {
            m_rXPMax.Value = xpMax;
        }

        if ( m_rXP01 != null )
        {
            if ( xpMax != 0 )
            {
                m_rXP01.Value = (float)m_TargetXP / (float)xpMax;
            }
            else
            {
                m_rXP01.Value = 1f;
            }
        }
    }

    /// <summary>
    /// Returns the XP needed to finish the given level, taken from GetLevelData's RequiredXP, and
    /// caches the last level asked for. It returns 0 whenever the current level is at the cap,
    /// whatever level is passed, and that is what stops the level-up loops.
    /// </summary>
    public int   GetXPMax( int level )
    {
        if ( ReachedMaxLevel )
        {
            return 0;
        }

        if ( m_PrevGetXPMaxLevel == level )
        {
            return m_PrevGetXPMaxValue;
        }

        m_PrevGetXPMaxValue = GetLevelData( level ).RequiredXP;
        m_PrevGetXPMaxLevel = level;

        return m_PrevGetXPMaxValue;
    }

    /// <summary>
    /// Reads the registered instance directly, so Awake must have run first.
    /// </summary>
    public static bool RefusalAllowed   { get { return m_Instance.m_RefusalAllowed; } }
    

    public int Level
    {
        get
        {
            return m_TargetLevel;
        }

        set
        {
            // With m_LastEntryAsCap, levels above the last JSON entry's level are clamped to it.
            if ( m_LastEntryAsCap && value > m_LevelCap )
            {
                value = m_LevelCap;
            }

            // Only a real change saves and notifies, so setting the same level again does nothing.
            if ( m_TargetLevel != value )
            {
                m_TargetLevel = value;
                SaveLevel( value );
                NotifyListeners();
            }
        }
    }

    /// <summary>
    /// Uses the displayed level when a display is bound, so the cap applies as the animation
    /// reaches it. It never reports true while m_LastEntryAsCap is off.
    /// </summary>
    public bool     ReachedMaxLevel { get { return (m_LastEntryAsCap && (( m_rLevel == null ) ? Level : m_rLevel.Value) >= m_LevelCap); } }

    public int XP
    {
        get
        {
            return m_TargetXP;
        }

        set
        {
            if ( m_TargetXP != value )
            {
                // Level up with the overflow
                int xpMax = GetXPMax( Level );
                // Example: at a level needing 100, setting 250 moves to the next level with 150,
                // and continues if that level needs 150 or less. Reaching the cap sets XP to 0. A
                // maximum of 0 skips the loop, and negative values are stored as they are.
                if ( xpMax > 0 )
                {
                    while ( value >= xpMax )
                    {
                        value -= xpMax;

                        Level++;

                        if ( ReachedMaxLevel )
                        {
                            value = 0;
                            break;
                        }

                        xpMax = GetXPMax( Level );
                    }
                }

                m_TargetXP = value;
                SaveXP( value );
            }
        }
    }

    /// <summary>
    /// Each listener gets MSG_OnLevelChange with the new target level, and receivers without that
    /// method are ignored. m_Listeners itself must not be null.
    /// </summary>
    private void NotifyListeners()
    {
        for ( int i = 0; i < m_Listeners.Length; ++i )
        {
            m_Listeners[i].SendMessage( "MSG_OnLevelChange", m_TargetLevel, SendMessageOptions.DontRequireReceiver );
        }
    }


    //
    // Serialized attributes
    //
    
    public bool             m_RefusalAllowed        = false;
    /// <summary>
    /// JSON with a LevelData array of objects, each read by the C_LevelData constructor.
    /// </summary>
    public TextAsset        m_LevelDataFile         = null;
    public bool             m_Revert                = false;
    public int              m_StartLevel            = 0;    // Starting level
    public int              m_StartXP               = 0;    // Starting XP
    /// <summary>
    /// When true, the last JSON entry's level caps Level and drives ReachedMaxLevel and GetXPMax.
    /// </summary>
    public bool             m_LastEntryAsCap        = true;
    /// <summary>
    /// In Update this scales the remaining XP gap, plus one, per second, so it sets a proportional
    /// easing rate.
    /// </summary>
    public float            m_AnimateSpeed          = 1.0f; // Speed to animate levelling a full level per second - 0 = no animate
    public AudioClip        m_LevelUpAudioClip;
    public AudioClip        m_XPChangeAudioClip;
    public GameObject[]     m_Listeners             = null;

    //
    // private data
    //

    private float m_XPChangeSoundTimer = 0f;

    /// <summary>
    /// Target values returned by Level and XP and saved to PlayerPrefs; the display references
    /// chase them in Update.
    /// </summary>
    private int m_TargetLevel = 0;
    private int m_TargetXP = 0;
    private int m_iPrevXP = 0;
    /// <summary>
    /// Set from the last JSON entry by LoadLevelData, and 0 until then.
    /// </summary>
    private int m_LevelCap = 0;
    
    /// <summary>
    /// -1 makes the first GetXPMax call look up the level data.
    /// </summary>
    private int m_PrevGetXPMaxLevel = -1;
    private int m_PrevGetXPMaxValue = -1;

    // fixed ifs for update access to any bound UITextLabel
    private IFRef<int> m_rLevel;
    private IFRef<float, int> m_rXP;
    private IFRef<int> m_rXPMax;
    private IFRef<float> m_rXP01;

    // JSON level data
    private List<C_LevelData> m_LevelDataList = new List<C_LevelData>();

    // helpers
    private static C_LevelData m_LastGetLevelData = null;
}
