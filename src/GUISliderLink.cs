/*
 * Binds a UISlider two-way to a float reference. SetLink attaches this component to the slider's
 * object, or reuses an existing one, and stores the reference. Start copies the reference's value
 * into the slider. Each Update then writes the slider's value into the reference while it is
 * dragged, and copies the reference back into the slider otherwise.
 */
using UnityEngine;

public class GUISliderLink : MonoBehaviour
{
    #region Member Variables

    private IFRef<float> m_RefLink = null;

    private UISlider m_Slider = null;

    #endregion

    #region Static Methods

    // Only call once!
    public static bool SetLink(IFRef<float> refObject, UISlider slider)
    {
        // Returns false and changes nothing if either argument is null; a repeat call replaces the
        // stored reference.
        if (refObject != null && slider != null)
        {
            var link = slider.GetComponent<GUISliderLink>();
            if (link == null)
                link = slider.gameObject.AddComponent<GUISliderLink>();

            link.m_RefLink = refObject;
            return true;
        }
        return false;
    }

    #endregion

    #region MonoBehaviour Overrides

    void Awake()
    {
        m_Slider = GetComponent<UISlider>();
        // Disabled without a UISlider, so Start and Update, which use m_Slider, never run.
        if (m_Slider == null)
        {
            enabled = false;
            return;
        }
    }
    void Start()
    {
        if (m_RefLink != null)
        {
            m_Slider.sliderValue = m_RefLink.Value;
        }
    }

    void Update()
    {
        if (m_RefLink != null)
        {
            if (m_Slider.IsDragging)
            {
                m_RefLink.Value = m_Slider.sliderValue;
            }
            else
            {
                m_Slider.sliderValue = m_RefLink.Value;
            }
        }
    }

    #endregion
}
