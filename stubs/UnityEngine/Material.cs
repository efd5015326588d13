// Stand-in for UnityEngine.Material: a shader and the property values set on it; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        static Material s_Blank;

        Dictionary<int, object> m_Values = new Dictionary<int, object>();

        /// <summary>The blank material a renderer has until one is set.</summary>
        internal static Material Blank { get { return s_Blank ?? (s_Blank = new Material((Shader)null) { name = "Default-Material" }); } }

        public Shader shader { get; set; }
        /// <summary>
        /// Reads 2000 until set, whatever the shader; Unity's reads the shader's queue until
        /// overridden.
        /// </summary>
        public int renderQueue { get; set; } = 2000;

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            renderQueue = source.renderQueue;
            m_Values = new Dictionary<int, object>(source.m_Values);
        }

        Material() { }

        /// <summary>
        /// Unset properties give this fallback whatever the shader, while a Unity material starts
        /// from the defaults its shader declares.
        /// </summary>
        T Get<T>(int id, T fallback) { return m_Values.TryGetValue(id, out object v) && v is T t ? t : fallback; }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        public void SetTexture(string name, Texture value) { SetTexture(Shader.PropertyToID(name), value); }
        public void SetTexture(int nameID, Texture value) { m_Values[nameID] = value; }
        public Texture GetTexture(string name) { return GetTexture(Shader.PropertyToID(name)); }
        public Texture GetTexture(int nameID) { return Get<Texture>(nameID, null); }
        public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }
        public void SetFloat(int nameID, float value) { m_Values[nameID] = value; }
        public float GetFloat(string name) { return GetFloat(Shader.PropertyToID(name)); }
        public float GetFloat(int nameID) { return Get(nameID, 0f); }
        public void SetColor(string name, Color value) { SetColor(Shader.PropertyToID(name), value); }
        public void SetColor(int nameID, Color value) { m_Values[nameID] = value; }
        public Color GetColor(string name) { return GetColor(Shader.PropertyToID(name)); }
        public Color GetColor(int nameID) { return Get(nameID, Color.white); }
    }
}
