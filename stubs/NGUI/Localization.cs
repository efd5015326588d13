// Replacement for NGUI's Localization (2.x): one language file a language code, read from Resources as "KEY = text" lines.
using System.Collections.Generic;
using UnityEngine;

public class Localization : MonoBehaviour
{
    static Localization mInst;

    readonly Dictionary<string, string> mDictionary = new Dictionary<string, string>();
    string mLanguage;

    /// <summary>The scene's Localization, or a new one kept across scenes when there is none.</summary>
    public static Localization instance
    {
        get
        {
            if (mInst == null)
            {
                mInst = FindObjectOfType(typeof(Localization)) as Localization;
                if (mInst == null)
                {
                    var go = new GameObject("_Localization");
                    DontDestroyOnLoad(go);
                    mInst = go.AddComponent<Localization>();
                }
            }
            return mInst;
        }
    }

    /// <summary>The language code ("en", "fr", "pt-br"...); setting it loads the TextAsset of that name from Resources
    /// and tells the interface (OnLocalize). A code with no file leaves no texts, so each key shows itself.</summary>
    public string currentLanguage
    {
        get { return mLanguage; }
        set
        {
            if (mLanguage == value)
            {
                return;
            }
            mLanguage = value;
            mDictionary.Clear();
            TextAsset asset = string.IsNullOrEmpty(value) ? null : Resources.Load<TextAsset>(value);
            if (asset == null)
            {
                Debug.LogWarning("Localization: no language file for '" + value + "'");
            }
            else
            {
                Load(asset.text);
            }
            foreach (GameObject go in EngineHost.SceneObjects)
            {
                if (go.transform.parent == null && go.activeInHierarchy)
                {
                    go.BroadcastMessage("OnLocalize", this, SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }

    /// <summary>Reads "KEY = text" lines; blank lines and "//" comments are skipped, "\n" in a text is a line break.</summary>
    void Load(string text)
    {
        foreach (string line in text.Split('\n'))
        {
            int eq = line.IndexOf('=');
            if (eq > 0 && !line.TrimStart().StartsWith("//"))
            {
                mDictionary[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
            }
        }
    }

    void Awake()
    {
        if (mInst == null)
        {
            mInst = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (mInst != this)
        {
            Destroy(gameObject);
        }
    }

    void OnDestroy()
    {
        if (mInst == this)
        {
            mInst = null;
        }
    }

    /// <summary>The text of the key in the current language, or the key itself when it has none.</summary>
    public string Get(string key)
    {
        string val;
        return key != null && mDictionary.TryGetValue(key, out val) ? val : key;
    }

    public static string Localize(string key) { return instance.Get(key); }
}
