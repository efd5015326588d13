// Stand-in for UnityEngine.JsonUtility: fills the serialized fields (public or [SerializeField]) by name, as Unity's.
using System;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static T FromJson<T>(string json)
        {
            object value = Activator.CreateInstance(typeof(T), true);
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                Serialization.FromJson(value, doc.RootElement);
            }
            return (T)value;
        }
    }
}
