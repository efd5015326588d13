// Stand-in for the device's Java layer (UnityEngine.AndroidJavaObject/AndroidJavaClass): answers the calls the game makes from this machine's locale (LC_ALL, LC_MESSAGES, LANG) and the DEVICE_MUSIC setting.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        /// <summary>The Java class name, dotted ("java.util.Locale").</summary>
        protected readonly string m_Class;
        readonly string m_Language, m_Country;

        public AndroidJavaObject(string className, params object[] args)
        {
            m_Class = className.Replace('/', '.');
            // Only Locale keeps its arguments; for any other class they are dropped, whereas Unity
            // passes them to the Java constructor.
            if (m_Class == "java.util.Locale" && args.Length > 0)
            {
                m_Language = args[0] as string ?? "";
                m_Country = args.Length > 1 ? args[1] as string ?? "" : "";
            }
        }

        public T Call<T>(string methodName, params object[] args)
        {
            switch (m_Class + "." + methodName)
            {
                case "java.util.Locale.getLanguage": return (T)(object)m_Language;
                case "java.util.Locale.getCountry": return (T)(object)m_Country;
                case "com.unity3d.player.UnityPlayerActivity.getSystemService":
                    if (args.Length == 1 && (string)args[0] == "audio")
                    {
                        return (T)(object)new AndroidJavaObject("android.media.AudioManager");
                    }
                    break;
                case "android.media.AudioManager.isMusicActive":
                    string music = Environment.GetEnvironmentVariable("DEVICE_MUSIC");
                    return (T)(object)(music == "1" || music == "playing");
            }
            // Methods not listed above throw NotSupportedException here, whereas Unity calls the
            // Java method through JNI.
            throw new NotSupportedException("The device stand-in has no " + m_Class + "." + methodName);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            if (m_Class + "." + methodName == "java.util.Locale.getDefault")
            {
                return (T)(object)DefaultLocale();
            }
            throw new NotSupportedException("The device stand-in has no static " + m_Class + "." + methodName);
        }

        public T GetStatic<T>(string fieldName)
        {
            if (m_Class + "." + fieldName == "com.unity3d.player.UnityPlayer.currentActivity")
            {
                return (T)(object)new AndroidJavaObject("com.unity3d.player.UnityPlayerActivity");
            }
            throw new NotSupportedException("The device stand-in has no static field " + m_Class + "." + fieldName);
        }

        /// <summary>The machine's locale as Java reads it: "fr_FR.UTF-8" is language "fr", country "FR"; C or POSIX has neither.</summary>
        static AndroidJavaObject DefaultLocale()
        {
            string locale = null;
            foreach (string name in new[] { "LC_ALL", "LC_MESSAGES", "LANG" })
            {
                locale = Environment.GetEnvironmentVariable(name);
                if (!string.IsNullOrEmpty(locale))
                {
                    break;
                }
            }
            string tag = (locale ?? "").Split('.', '@')[0];
            if (tag == "C" || tag == "POSIX")
            {
                tag = "";
            }
            string[] parts = tag.Split('_', '-');
            return new AndroidJavaObject("java.util.Locale", parts[0].ToLowerInvariant(), parts.Length > 1 ? parts[1].ToUpperInvariant() : "");
        }

        /// <summary>
        /// Does nothing here, while Unity's Dispose releases the object's reference to its Java
        /// instance.
        /// </summary>
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
