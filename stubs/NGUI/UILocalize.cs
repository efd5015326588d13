// Replacement for NGUI's UILocalize: sets its label's text to the key's text in the current language.
using UnityEngine;

public class UILocalize : MonoBehaviour
{
    public string key;

    bool mStarted;

    void OnEnable()
    {
        if (mStarted)
        {
            OnLocalize(Localization.instance);
        }
    }

    void Start()
    {
        mStarted = true;
        OnLocalize(Localization.instance);
    }

    /// <summary>Sent by Localization when the language changes.</summary>
    void OnLocalize(Localization loc)
    {
        UILabel label = GetComponent<UILabel>();
        if (label != null && !string.IsNullOrEmpty(key))
        {
            label.text = loc.Get(key);
        }
    }
}
