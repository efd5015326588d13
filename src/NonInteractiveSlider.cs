/*
 * Places a thumb along a padded track to show an integer step value that cannot be dragged.
 */
using UnityEngine;
using System;


public class NonInteractiveSlider : MonoBehaviour
{
    private const int kStepsMin = 1;
    private const int kStepsMax = 11;
    #region Member Variables

    [SerializeField] protected Transform m_Thumb = null;
    [SerializeField] protected Transform m_Background = null;
    [SerializeField] protected float m_Padding = 10;
    [SerializeField][Range(kStepsMin, kStepsMax)] protected int m_Steps = 5;

    #endregion

    #region Member Methods

    public virtual void Set(int stepValue)       // use this to set the value directly
    {
        if (m_Background == null || m_Thumb == null)
            return;

        float sliderTotal = m_Background.localScale.x - (m_Padding * 2f);
        // Spacing is the background's x scale minus padding at both ends, divided by m_Steps. For
        // example, width 120, padding 10 and 5 steps give 20 per step, and value 3 puts the thumb
        // at 10 + 60 = 70.
        float step = sliderTotal / m_Steps;
        // Values are clamped to 0..m_Steps.
        stepValue = Mathf.Clamp(stepValue, 0, m_Steps);
        Vector3 pos = m_Thumb.localPosition;
        pos.y = m_Padding + (step * stepValue);
        m_Thumb.localPosition = pos;
    }

    #endregion

    #region Member Properties

    private int steps { get { return m_Steps - 1; } }

    #endregion
}
