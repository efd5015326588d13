/*
 * Scales this object by a factor matched to the current language code. Start records the original
 * scale. Start and OnEnable each flag a rescale, and the next Update performs it once using the
 * first entry whose key matches.
 */
using System;
using UnityEngine;

public class LanguageScale : MonoBehaviour
{
    [Serializable]
    public class C_LanguageScaleInfo
    {
        public string m_LanguageKey = string.Empty;
        public float m_Scale = 1.0f;
    }

    #region Publics

    public C_LanguageScaleInfo[] m_Scales;

    #endregion Publics

    #region Privates

    /// <summary>
    /// Kept so each factor applies to the starting scale rather than compounding on an earlier
    /// result.
    /// </summary>
    private Vector3 m_OriginalScale = Vector3.one;
    private bool m_bRequiresScale = false;

    #endregion Privates

    #region Private Methods

    void Start()
    {
        m_OriginalScale = transform.localScale;

        m_bRequiresScale = true;
    }

    void OnEnable()
    {
        m_bRequiresScale = true;
    }

    void Update()
    {

        if (m_bRequiresScale)
        {
            string language = LanguageSelector.GetLanguageCode();

            ScaleToLanguage(language);

            m_bRequiresScale = false;
        }        
    }

    private void ScaleToLanguage(string langKey)
    {
        foreach (var langScale in m_Scales)
        {
            // Case-insensitive match; when no entry matches, the current scale is left unchanged.
            if (langScale.m_LanguageKey.Equals(langKey, StringComparison.CurrentCultureIgnoreCase))
            {
                transform.localScale = m_OriginalScale * langScale.m_Scale;
                return;
            }
        }
    }

    #endregion Private Methods
}
