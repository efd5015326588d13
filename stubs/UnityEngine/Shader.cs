// Stand-in for UnityEngine.Shader: a named shader, property ids, and the global values set on all shaders.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
        static readonly Dictionary<int, object> s_Globals = new Dictionary<int, object>();
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

        Shader() { }

        /// <summary>A shader by name; every name is found, as the missing shaders are blank placeholders.</summary>
        public static Shader Find(string name)
        {
            if (!s_Shaders.TryGetValue(name, out Shader shader))
            {
                s_Shaders[name] = shader = new Shader { name = name };
            }
            return shader;
        }

        /// <summary>One id a property name, numbered in the order first asked.</summary>
        public static int PropertyToID(string name)
        {
            if (!s_Ids.TryGetValue(name, out int id))
            {
                s_Ids[name] = id = s_Ids.Count + 1;
            }
            return id;
        }

        internal static void Reset() { s_Globals.Clear(); }

        public static void SetGlobalColor(string name, Color value) { SetGlobalColor(PropertyToID(name), value); }
        public static void SetGlobalColor(int nameID, Color value) { s_Globals[nameID] = value; }
        public static void SetGlobalFloat(string name, float value) { SetGlobalFloat(PropertyToID(name), value); }
        public static void SetGlobalFloat(int nameID, float value) { s_Globals[nameID] = value; }
        public static Color GetGlobalColor(string name) { return s_Globals.TryGetValue(PropertyToID(name), out object v) && v is Color c ? c : new Color(0f, 0f, 0f, 0f); }
        public static float GetGlobalFloat(string name) { return s_Globals.TryGetValue(PropertyToID(name), out object v) && v is float f ? f : 0f; }
    }
}
