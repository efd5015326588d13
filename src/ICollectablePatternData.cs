/*
 * Integer pattern grid read by row and column, with a current row counter that can be advanced,
 * plus difficulty selection and reset.
 */
using UnityEngine;


public interface ICollectablePatternData 
{
    int this[int p_Row, int p_Col]
    {
        get;
    }

    int currentDataRow { get; }

    void SetDifficulty(int p_DifficultyIndex, bool p_Load = false);
    int IncrementDataRow();
    void Reset(int p_Difficulty);
}
