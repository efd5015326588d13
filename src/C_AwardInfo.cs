using System;

/// <summary>
/// The kinds of award a player earns; the level table gives each its credit and XP.
/// </summary>
public class C_AwardInfo
{
    public enum EAwardType
    {
        Max
    }

    /// <summary>
    /// One award that an activity grants.
    /// </summary>
    [Serializable]
    public class C_AwardDef
    {
        public EAwardType m_Type;
    }
}
