using UnityEngine;
using System;
using System.Xml;

/// <summary>
/// Pattern data generation and loading class. Handles the opening
/// and loading of an xml file containg pattern data for flightmarathon.
/// Should be stored in the resources folder
/// </summary>
public sealed class PatternData : ICollectablePatternData
{
    #region Constants & Statics

    /// <summary>
    /// Character to split strings with
    /// </summary>
    private const char kSplitCharComma = ',';

    #endregion

    #region Vars
    /// <summary>
    /// Wether the pattern runs should automatically receive a difficulty increase in difficulty performance feedback
    /// </summary>
    public bool m_AutomaticDifficultyIncrease = true;

    /// <summary>
    /// How many patterns to play before advancing to the next difficulty if m_AutomaticDifficultyIncrease is true
    /// </summary>
    public int m_AutoDiffIncPatternAmount = 1;

    /// <summary>
    /// Indicates a lack of pattern difficulty (This should never happen if loaded properly)
    /// </summary>
    public int m_DifficultyIndex = -1;

    /// <summary>
    /// 2D Array of pattern Data
    /// </summary>
    public int[,] m_PatternData;
    /// <summary>
    /// Holds one pattern count per difficulty, filled in by Load.
    /// </summary>
    public int[] m_PatternCountInDifficulty;
    public int m_CurrentDataRowIndex = -1;
    private int m_PatternsComplete;

    #endregion

    #region Properties

    /// <summary>
    /// Returns the amount of difficluties
    /// </summary>
    public int difficultyCount
    {
        get { return m_PatternCountInDifficulty.Length; }
    }

    /// <summary>
    /// Returns the current difficulty 
    /// </summary>
    public int currentDifficultyIdx
    {
        get { return m_DifficultyIndex; }
    }

    /// <summary>
    /// Returns true if all the current rows have been feed back to the spawner
    /// </summary>
    public bool finished
    {
        // True once the row index has moved past the last row of the loaded pattern.
        get { return m_CurrentDataRowIndex >= m_PatternData.GetLength(0); }
    }

    /// <summary>
    /// Returns the current row used
    /// </summary>
    public int currentDataRow
    {
        get { return m_CurrentDataRowIndex; }
    }

    private XmlDocument m_Document;

    private XmlNodeList patternList
    {
        // Each child of the root element is one difficulty, and that difficulty's children are its
        // patterns.
        get{ return m_Document.DocumentElement.ChildNodes[m_DifficultyIndex].ChildNodes; }
    }

    /// <summary>
    /// Retrieve a value of the current pattern
    /// </summary>
    /// <param name="p_Row">Index of the row to fetch from the data set</param>
    /// <param name="p_Col">Index of the column data to get for row p_Row</param>
    public int this[int p_Row, int p_Col]
    {
        get { return m_PatternData[p_Row, p_Col]; }
    }

    #endregion

    #region Constructors

    /// <summary>
    /// Create a pattern data object initialized to default values
    /// </summary>
    public PatternData()
    {
        m_Document = new XmlDocument();
        // With no resolver, external entities and DTDs referenced by the XML are not fetched.
        m_Document.XmlResolver = null;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Load pattern data from the text asset resource with the name passed in. Will set the
    /// loaded document as the current document
    /// </summary>
    /// <param name="fileName">The name of the resource to load patterns from</param>
    public void Load(string fileName)
    {
        if(!string.IsNullOrEmpty(fileName))
        {
	        TextAsset textAsset = Resources.Load<TextAsset>(fileName);
	
	        if(textAsset != null)
	        {
		        m_Document.LoadXml(textAsset.text);
	        
			        bool isValidDoc = m_Document.HasChildNodes;
			        bool hasDoc = isValidDoc && m_Document.DocumentElement.HasChildNodes;
			
			        if(hasDoc)
			        {
				        // Sized from the number of difficulty elements under the root.
				        m_PatternCountInDifficulty = new int[m_Document.DocumentElement.ChildNodes.Count];
				        for(int i = 0, iMax = difficultyCount; i < iMax; ++i)
				        {
					        // Counts the children of each difficulty element's first child.
					        int patternCount = m_Document.DocumentElement.ChildNodes[i].FirstChild.ChildNodes.Count;
					        m_PatternCountInDifficulty[i] = patternCount;
				        }
			        }
			        else
			        {
                        Debug.LogError(string.Format("The text asset resource '{0}' was not in the correct format. No pattern data generated", fileName));
			        }
	        }
	        else
	        {
		        Debug.LogError(string.Format("The text asset resource '{0}' couldn't be loaded! Pattern data failed to be generated", fileName));
	        }
    	}
    }
	
    /// <summary>
    /// Set the new difficulty for this data set
    /// </summary>
    /// <param name="difficultyIdx">The difficulty to use</param>
    /// <param name="loadPattern">Whether to load a new pattern for the difficulty</param>
    public void SetDifficulty(int difficultyIdx, bool loadPattern = false)
    {
        // Kept within the loaded difficulties. For example, with 4 difficulties a value of 7
        // becomes 3 and -1 becomes 0.
        m_DifficultyIndex = Mathf.Clamp(difficultyIdx, 0, difficultyCount - 1);

        if(loadPattern)
        {
            LoadPatternData();
        }
    }

    /// <summary>
    /// Increment the pattern row being used. If the row currently pointed
    /// at is past the last row of the pattern generate a new pattern
    /// </summary>
    public int IncrementDataRow()
    {
        // Returns the row as it was before the increment. For example, an index of 2 returns 2 and
        // moves on to 3.
        int resultRow = m_CurrentDataRowIndex;

        // If we have run out of rows in this pattern, load a new pattern
        if(finished)
        {
            m_PatternsComplete++;

            // With an amount of 2, difficulty rises after every second finished pattern. At the
            // top difficulty the clamp keeps it there.
            if(m_AutomaticDifficultyIncrease && m_PatternsComplete >= m_AutoDiffIncPatternAmount)
            {
                SetDifficulty(m_DifficultyIndex + 1);
                m_PatternsComplete = 0;
            }

            LoadPatternData();
            // After a new pattern loads, row 0 is returned instead of the out-of-range row.
            resultRow = m_CurrentDataRowIndex;
        }

        m_CurrentDataRowIndex++;

        return resultRow;
    }

    private void LoadPatternData()
    {
        XmlNodeList patterns = patternList;

        // Chooses at random, so the same pattern may be picked twice in a row.
        int index = UnityEngine.Random.Range(0, patterns.Count);
        XmlNode currentPattern = patterns[index];

        // If no pattern is found, the previous data and row index are kept.
        if(currentPattern == null)
            return;

        XmlNodeList patternRows = currentPattern.FirstChild.ChildNodes;

        int rowCount = patternRows.Count;
        // Three columns are fixed. A row with fewer values leaves zeros, and one with more would
        // index past the array.
        int colCount = 3;

        m_PatternData = new int[rowCount, colCount];

        int i;
        string currentPatternRow = null;
        string[] rowSplit = null;
        // Parse the pattern and return the data
        for(int j = 0; j < rowCount; ++j)
        {
            currentPatternRow = patternRows[j].InnerText;
            rowSplit = currentPatternRow.Split(kSplitCharComma);

        for(i = 0; i < rowSplit.Length; ++i)
        {
            int result = 0;
            // Fields that fail to parse are stored as 0.
            Int32.TryParse(rowSplit[i], out result);
            m_PatternData[j, i] = result;
        }
    }

    // Playback starts from the first row of the new pattern.
    m_CurrentDataRowIndex = 0;
    }

    /// <summary>
    /// Reset the current data pattern. Used when a game over is
    /// hit and the difficulty/patterns are to be restarted
    /// </summary>
    /// <param name="difficulty">The difficulty to reset to</param>
    public void Reset(int difficulty)
    {
        SetDifficulty(difficulty, true);
        // Clears progress toward the next automatic difficulty increase.
        m_PatternsComplete = 0;
    }
    #endregion
}
