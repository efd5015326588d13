/*
 * Supplies collectable rows from JSON pattern files, one file per difficulty level. SetDifficulty
 * clamps the level and loads that level's file through Resources and JsonUtility when the level
 * changes, then picks a random pattern. Callers read cells through the two-int indexer while
 * IncrementDataRow hands out row indices. When a pattern runs out, it counts as complete. The next
 * difficulty follows once enough patterns are done and auto-increment is on; otherwise another
 * random pattern is picked. Reset or SetDifficulty must run before the first read, since the
 * indices start at -1.
 */
using UnityEngine;

public class JsonPatternData : ICollectablePatternData
{
    public PatternCollection m_Patterns;
    public PatternDifficultyCollection m_Difficulties;
    public bool m_AutoIncrementDifficulty;


    /// <summary>
    /// Reads from the current pattern at the given row and column.
    /// </summary>
    public int this[int p_Row, int p_Col] { get { return m_Patterns[m_CurrentPatternIdx, p_Row, p_Col]; } }

    [System.Serializable]
    public struct RowData
    {
        public int[] r;

        public RowData(int p_Size) { r = new int[p_Size]; }

        public int columnCount { get { return r.Length; } }

        public int this[int p_Idx]
        {
            get { return r[p_Idx]; }
            set { r[p_Idx] = value; }
        }

        /// <summary>
        /// True only for a three-column row whose values sum to -3, such as -1, -1, -1.
        /// </summary>
        public bool debug_allBad { get { return r != null && r.Length == 3 ? r[0] + r[1] + r[2] == -3 : false; } }
    }

    [System.Serializable]
    public class PatternData
    {
        public RowData[] d;

        public PatternData() { d = new RowData[0]; }

        public int count { get { return d.Length; } }

        public RowData this[int p_Idx] { get { return d[p_Idx]; } }
        public int this[int p_xIdx, int p_yIdx] { get { return d[p_xIdx][p_yIdx]; } set { d[p_xIdx][p_yIdx] = value; } }
    }

    [System.Serializable]
    public class PatternCollection
    {
        public PatternData[] m_Patterns;

        public PatternCollection() { m_Patterns = new PatternData[0]; }

        public int count { get { return m_Patterns.Length; } }

        public PatternData this[int p_PatternIdx] { get { return m_Patterns[p_PatternIdx]; } }

        public int this[int p_PatternIdx, int p_Row, int p_Col] { get { return m_Patterns[p_PatternIdx][p_Row, p_Col]; } }
    }

    private int m_PatternsPerDifficulty;
    private int m_PatternsComplete;
    private int m_CurrentPatternIdx = -1;
    private int m_CurrentRowIdx = -1;
    private int m_DifficultyIdx = -1;

    public int currentDataRow { get { return m_CurrentRowIdx; } }

    private void LoadDifficulty(PatternDifficultyInfo p_Difficulty)
    {
        // The completion counters reset only when the file actually loads.
        if (LoadFile(p_Difficulty.m_FileName))
        {
            m_PatternsPerDifficulty = p_Difficulty.m_PatternsToComplete;
            m_PatternsComplete = 0;
        }
    }

    private bool LoadFile(string p_FileName)
    {
        TextAsset _textAssetFile = Resources.Load<TextAsset>(p_FileName);
        if (_textAssetFile != null)
        {
            m_Patterns = JsonUtility.FromJson<PatternCollection>(_textAssetFile.text);
            return true;
        }
        else
        {
            Debug.LogWarning("No resource asset was found using the name: " + p_FileName);
        }
        return false;
    }

    private void LoadPattern()
    {
        // Picks uniformly from all patterns; when the entry is null, the previous pattern index
        // stays, but the row still restarts at 0.
        int _randomIndex = Random.Range(0, m_Patterns.count);
        PatternData _pattern = m_Patterns[_randomIndex];
        if (_pattern != null)
        {
            m_CurrentPatternIdx = _randomIndex; // If found, you can use it!
        }
        else
        {
            Debug.LogWarning(string.Format("Tried loading data for pattern {0} in difficulty {1} file", _randomIndex, m_Difficulties[m_DifficultyIdx]));
        }
        m_CurrentRowIdx = 0; // Starting at row 0, simple enough
    }

    /// <summary>
    /// The file is reloaded only when the clamped level differs from the current one, but a fresh
    /// random pattern is picked on every call.
    /// </summary>
    public void SetDifficulty(int p_DifficultyIndex, bool p_Load = false)
    {
        p_DifficultyIndex = Mathf.Clamp(p_DifficultyIndex, 0, m_Difficulties.count-1);
        if (p_DifficultyIndex != m_DifficultyIdx)
        {
            LoadDifficulty(m_Difficulties[p_DifficultyIndex]);
        }
        m_DifficultyIdx = p_DifficultyIndex;
        LoadPattern(); // Get next pattern
    }
 
    /// <summary>
    /// Returns the row to read, then advances. For a 4-row pattern, calls return 0, 1, 2, 3; the
    /// fifth sees 4 ≥ 4, finishes the pattern, moves to a new one and returns 0.
    /// </summary>
    public int IncrementDataRow()
    {
        int _index = m_CurrentRowIdx;
        if (m_CurrentRowIdx >= m_Patterns[m_CurrentPatternIdx].count)
        {
            m_PatternsComplete++; // Finished a pattern
            if (m_AutoIncrementDifficulty && m_PatternsComplete >= m_PatternsPerDifficulty)
            {
                SetDifficulty(m_DifficultyIdx + 1, true);
            }
            else
            {
                LoadPattern(); // Get next pattern
            }
            _index = m_CurrentRowIdx;
        }
        m_CurrentRowIdx++;
        return _index;
    }

    public void Reset(int p_Difficulty)
    {
        SetDifficulty(p_Difficulty, true);
        // Zeroed here as well, because resetting to the current level doesn't reload the file and
        // so doesn't clear the count.
        m_PatternsComplete = 0;
    }
}
