using System;

/// <summary>
/// The kinds of award a player earns, by size; the level table ("AwardData") gives each its credit
/// and XP at each level, and an activity lists the awards it grants.
/// </summary>
public class C_AwardInfo
{
    public enum EAwardType
    {
        Small,
        Medium,
        Large,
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
