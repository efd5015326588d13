using UnityEngine;
using System;

/// <summary>
/// Contains information about a particular pattern difficulty
/// </summary>
[Serializable]
public sealed class PatternDifficultyInfo
{
    /// <summary>
    /// The name of the resource to load
    /// </summary>
    [Tooltip("The file name of the TextAsset Resource to load")]
    public string m_FileName;

    /// <summary>
    /// The amount of patterns that need to be complete for this specific pattern
    /// for the pattern generation to advanced to the next difficulty
    /// </summary>
    [Tooltip("The amount of patterns needed to be completed in this difficulty to advance to the next difficulty")]
    public int m_PatternsToComplete = 0;
}

/// <summary>
/// A helper class for the collection class to return the loaded data
/// </summary>
[Serializable]
public sealed class PatternDifficultyCollection
{
    /// <summary>
    /// Defaults to an empty array so count is 0 instead of failing on null.
    /// </summary>
    public PatternDifficultyInfo[] m_Collection = new PatternDifficultyInfo[0];

    public PatternDifficultyInfo this[int p_Idx]
    {
        get{ return m_Collection[p_Idx]; }
    }

    public int count
    {
        get{ return m_Collection.Length; }
    }
}
