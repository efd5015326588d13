using System;
using UnityEngine;

/// <summary>
/// Handles the logic to convert a device's read languages and locate into a language code for the Localize class and a game audio folder which is language specific
/// </summary>
public class LanguageSelector : MonoBehaviour
{
    /// <summary>
    /// Maps a device language (lower case, for example "pt") to the localization code and audio
    /// folder for it.
    /// </summary>
    [Serializable]
    public class C_LanguageKey
    {
        public string Key;
        public string LanguageCodePostfix;
        public string AudioFilePostfix;
    }
    
    public string m_DefaultLanguage = "en";
    public string m_DefaultLocale	= "en_gb";
    public C_LanguageKey[] m_LanguageKeys;
    
    private static LanguageSelector s_Instance = null;
    
    private bool m_IsInitialized = false;
    
    private string m_LanguageCode = string.Empty;
    private string m_AudioFolder  = string.Empty;
    
    static public LanguageSelector Instance
    {
        get
        {
            // If no selector is in the scene, one is added to the main camera, and the first
            // access also initializes it.
            if( s_Instance == null )
            {
                s_Instance = FindObjectOfType( typeof( LanguageSelector ) ) as LanguageSelector;
                
                if( s_Instance == null )
                {
                    s_Instance = Camera.main.gameObject.AddComponent( typeof( LanguageSelector ) ) as LanguageSelector;
                }
            }
            
            if( !s_Instance.m_IsInitialized )
            {
                s_Instance.Initialize();
            }
            
            return s_Instance;
        }
    }
        
    static public string GetLanguageCode()
    {
        return Instance.m_LanguageCode;
    }
    
    static public string GetAudioFolder()
    {
        return Instance.m_AudioFolder;
    }
    
    /// <summary>
    /// Converts the Unity Enum SystemLanguage into our language code format that is compatible with our language files
    /// </summary>
    /// <returns>
    /// The language code in a string format
    /// </returns>
    /// <remarks>
    /// Refer to LanguageTable.csv for compatible language codes
    /// </remarks>
    private string SystemLanguageToLanguageCode()
    {
        SystemLanguage deviceLanguage = Application.systemLanguage;
        
        string languageCode = m_DefaultLanguage;
        
        switch( deviceLanguage )
        {
        case SystemLanguage.English: 
            languageCode = "en";
            break;
        case SystemLanguage.French:
            languageCode = "fr";
            break;
        case SystemLanguage.Italian:
            languageCode = "it";
            break;
        case SystemLanguage.Spanish: 
            languageCode = "es";
            break;
        case SystemLanguage.German:
            languageCode = "de";
            break;
        case SystemLanguage.ChineseSimplified:
            languageCode = "zh-hans";
            break;
        case SystemLanguage.ChineseTraditional:
            languageCode = "zh-hant";
            break;
        case SystemLanguage.Japanese:
            languageCode = "ja";
            break;
        case SystemLanguage.Portuguese:
            languageCode = "pt";
            break;
        case SystemLanguage.Polish:
            languageCode = "pl";
            break;
        case SystemLanguage.Russian:
            languageCode = "ru";
            break;
        case SystemLanguage.Arabic:
            languageCode = "ar";
            break;
        case SystemLanguage.Korean:
            languageCode = "ko";
            break;
        default:
            break;
        }
        
        return languageCode;
    }
    
    /// <summary>
    /// Initalise LanguageSelector and give it its first language based on a devices localise and language preferences.
    /// </summary>
    /// <remarks>
    /// Currently reads the device's default Java locale to work out what language to select
    /// Unity currently includes a lot more languages than we do, for a list of compatible language codes refer to LanguageTable.csv
    /// </remarks>
    private void Initialize()
    {

		string systemLanguage = null;
		string systemCountry = null;
		
		// Reads java.util.Locale directly through Android JNI on the Android player; elsewhere
		// (the editor, other players) Unity's system language gives the language and no country.
		if (Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass javaLocaleClass = new AndroidJavaClass("java/util/Locale");
			AndroidJavaObject defaultLocale = javaLocaleClass.CallStatic<AndroidJavaObject>("getDefault");
			string language = defaultLocale.Call<string>("getLanguage");
			string country  = defaultLocale.Call<string>("getCountry");
			Debug.Log("LANGUAGE: locale.Call<string>(\"getLanguage\") = " + language + " country = " + country);
			
			systemLanguage = language;
			systemCountry = country;
		}
		else
		{
			systemLanguage = SystemLanguageToLanguageCode();
			systemCountry = string.Empty;
		}
                
            //Write to player prefs so that the language code is available to the rest of the game
      		PlayerPrefs.SetString("deviceLanguage", systemLanguage);
   			PlayerPrefs.SetString("deviceLocale", systemCountry);	

            string languageCode = null;

            // When no language is read, the configured defaults are used for both values.
            if( string.IsNullOrEmpty( systemLanguage ) )
            {
                Debug.LogWarning("LanguageSelector could not read deviceLanguage, so using defaults.\n" +
                                 "(deviceLanguage: " + m_DefaultLanguage +
                                 ", deviceLocale: "  + m_DefaultLocale + ")");
                systemLanguage = m_DefaultLanguage;
                systemCountry  = m_DefaultLocale;
            }
            
            // ensure all lower case, easier to read, compare and less prone to errors
            systemLanguage = systemLanguage.ToLower();
            // Throws if the country is null while the language was read.
            systemCountry  = systemCountry.ToLower();
            
            for( int i = 0; i < m_LanguageKeys.Length; i++)
            {
                // iterate through all the keys and find the correct one
                C_LanguageKey key = m_LanguageKeys[i];
                
                // The first matching key wins; keys must be lower case to match.
                if( key.Key == systemLanguage )
                {
                    languageCode = key.LanguageCodePostfix;
                    m_AudioFolder = key.AudioFilePostfix;
                    
                    switch( systemLanguage )
                    {
                    case "pt":
                        // Portuguese has country variations that require a seperate language code, exploit the locale data
                        if( !string.IsNullOrEmpty( systemCountry ) && 
                             systemCountry == "br")
                        {
                            languageCode += "-br";
                        }
                        break;
                    case "zh":
                        // Chinese simplified and traditional, these matter, exploit the locale data
                        if( !string.IsNullOrEmpty( systemCountry ) )
                        {
                            // For "zh", country "cn" gives code+"-hans" and "tw" gives
                            // code+"-hant"; any other country leaves the code without a suffix.
                            if( systemCountry == "cn" || systemCountry == "hans" )
                            {
                                languageCode += "-hans";
                            }
                        }
                        
                        if( !string.IsNullOrEmpty( systemCountry ) )
                        {
                            if( systemCountry == "tw" || systemCountry == "hant" )
                            {
                                languageCode += "-hant";
                            }
                        }
                        
                        break;
                    default:
                        break;
                    }
                    
                    break;
                }
            }

            // Sense check that language code won't be null & make it is on the default language if it is
            if( string.IsNullOrEmpty( languageCode ) )
            {
                // No key matched, or the matching key had an empty code; the default language is
                // used, with the "en" audio folder.
                Debug.Log( "LanguageSelector could not find key: " + systemLanguage + "in its languages! Using default of " + m_DefaultLanguage);
                languageCode = m_DefaultLanguage;
                m_AudioFolder = "en";
            }
            
            // set the languageCode used by the global Localization singleton to the codewe just found
            if( !string.IsNullOrEmpty( languageCode ) )
            {
                Debug.Log( "Finally set NGUI localization code to:" + languageCode);
                Localization.instance.currentLanguage = languageCode;
                m_LanguageCode = languageCode;
            }
            
            m_IsInitialized = true;
    }
    
    void Awake()
    {
        // if no LanguageSelector instance is set then use this one
        if( s_Instance == null )
        {
            s_Instance = this;
        }
        
        // Guarded, because the Instance getter may already have initialized this object before
        // Awake ran.
        if( !m_IsInitialized )
        {
            Initialize();
        }
    }
}
