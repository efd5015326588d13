// Stand-in for UnityEngine.Resources: reads src/Resources copied beside the build; missing art is a blank placeholder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly string[] s_TextExtensions = { ".txt", ".json", ".xml", ".bytes", ".csv" };

        /// <summary>Loaded assets by path (and those the host registered), so a path loads one object, as Unity.</summary>
        internal static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Type type = systemTypeInstance;
            if (s_Loaded.TryGetValue(path, out Object asset) && asset != null)
            {
                if (type.IsInstanceOfType(asset))
                {
                    return asset;
                }
                if (asset is GameObject prefab && typeof(Component).IsAssignableFrom(type))
                {
                    return prefab.GetComponent(type);
                }
            }
            asset = LoadFile(path, type) ?? Placeholder(path, type);
            if (asset != null)
            {
                s_Loaded[path] = asset;
            }
            return asset is GameObject go && typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : asset;
        }

        static Object LoadFile(string path, Type type)
        {
            string folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
            string file = null;
            foreach (string ext in s_TextExtensions)
            {
                string candidate = Path.Combine(folder, Path.GetFileName(path) + ext);
                if (file == null && File.Exists(candidate))
                {
                    file = candidate;
                }
            }
            if (file == null)
            {
                return null;
            }
            Object asset;
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                asset = ScriptableObject.CreateInstance(type);
                using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file)))
                {
                    Serialization.FromJson(asset, doc.RootElement);
                }
            }
            else if (type.IsAssignableFrom(typeof(TextAsset)))
            {
                asset = new TextAsset { m_Text = File.ReadAllText(file), m_Bytes = File.ReadAllBytes(file) };
            }
            else
            {
                return null;
            }
            asset.name = Path.GetFileName(path);
            return asset;
        }

        /// <summary>Missing art (not data) comes back blank, named after its path; a GameObject is a prefab asset.</summary>
        static Object Placeholder(string path, Type type)
        {
            if (typeof(TextAsset).IsAssignableFrom(type) || typeof(ScriptableObject).IsAssignableFrom(type))
            {
                return null;
            }
            string name = Path.GetFileName(path);
            if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                bool prefabMode = EngineHost.PrefabMode;
                EngineHost.PrefabMode = true;
                var go = new GameObject(name);
                if (typeof(Component).IsAssignableFrom(type) && type != typeof(Transform))
                {
                    go.AddComponent(type);
                }
                EngineHost.PrefabMode = prefabMode;
                return go;
            }
            var asset = (Object)Activator.CreateInstance(type, true);
            asset.name = name;
            return asset;
        }

        /// <summary>
        /// Finishes at once and frees nothing here; Unity's unloads assets no longer referenced and
        /// takes time.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true, progress = 1f }; }

        /// <summary>
        /// Does nothing here, and the asset stays in s_Loaded; in Unity the asset is unloaded and
        /// read again on its next use.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }
    }
}
