// Stand-in for UnityEngine.Application: a playing Android player on this machine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Application
    {
        static readonly Dictionary<string, SystemLanguage> s_Languages = new Dictionary<string, SystemLanguage>
        {
            { "ar", SystemLanguage.Arabic }, { "de", SystemLanguage.German }, { "en", SystemLanguage.English },
            { "es", SystemLanguage.Spanish }, { "fr", SystemLanguage.French }, { "it", SystemLanguage.Italian },
            { "ja", SystemLanguage.Japanese }, { "ko", SystemLanguage.Korean }, { "pl", SystemLanguage.Polish },
            { "pt", SystemLanguage.Portuguese }, { "ru", SystemLanguage.Russian }, { "zh_CN", SystemLanguage.ChineseSimplified },
            { "zh_TW", SystemLanguage.ChineseTraditional }, { "zh", SystemLanguage.ChineseSimplified },
        };

        /// <summary>
        /// These are fixed values, always a playing Android player. Unity reports the real editor
        /// state, play mode and platform.
        /// </summary>
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

        /// <summary>From the machine's locale (LANG, e.g. fr_FR.UTF-8).</summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                string lang = (Environment.GetEnvironmentVariable("LANG") ?? "").Split('.')[0];
                foreach (string key in new[] { lang, lang.Split('_')[0] })
                {
                    if (s_Languages.TryGetValue(key, out SystemLanguage found))
                    {
                        return found;
                    }
                }
                return lang == "" || lang == "C" || lang == "POSIX" ? SystemLanguage.English : SystemLanguage.Unknown;
            }
        }

        public static AsyncOperation LoadLevelAsync(string levelName) { return EngineHost.LoadSceneAsync(levelName); }
    }
}
