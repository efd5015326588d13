// Stand-in for Unity's serializer: which fields are serialized, copying them (Instantiate) and filling them from JSON (assets).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    internal static class Serialization
    {
        static readonly Type[] s_EngineBases = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject) };

        static bool IsEngineType(Type t) { return t.Namespace != null && t.Namespace.StartsWith("UnityEngine"); }

        /// <summary>Serialized fields: public or [SerializeField], not [NonSerialized], static, const or readonly; an engine type's own state whole but its [NonSerialized] run-time state.</summary>
        internal static List<FieldInfo> Fields(Type type)
        {
            var fields = new List<FieldInfo>();
            for (Type t = type; t != null && Array.IndexOf(s_EngineBases, t) < 0; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool marked = f.IsPublic ? !f.IsDefined(typeof(NonSerializedAttribute), false) : f.IsDefined(typeof(SerializeField), true);
                    if ((IsEngineType(t) && !f.IsDefined(typeof(NonSerializedAttribute), false)) || (marked && !f.IsInitOnly && IsSerializable(f.FieldType)))
                    {
                        fields.Add(f);
                    }
                }
            }
            return fields;
        }

        static bool IsSerializable(Type t)
        {
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && !IsCollection(t.GetElementType()) && IsSerializable(t.GetElementType());
            }
            if (IsList(t))
            {
                return !IsCollection(t.GetGenericArguments()[0]) && IsSerializable(t.GetGenericArguments()[0]);
            }
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || IsEngineType(t)
                || (t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && t.Namespace != "System" && !(t.Namespace ?? "").StartsWith("System."));
        }

        static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }
        static bool IsCollection(Type t) { return t.IsArray || IsList(t); }

        /// <summary>Copies the serialized fields; references to objects in the map point at their copies.</summary>
        internal static void Copy(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in Fields(from.GetType()))
            {
                f.SetValue(to, Clone(f.GetValue(from), map));
            }
        }

        static object Clone(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                // A null array, list or serializable class field stays null in the copy, whereas
                // Unity's serializer, without SerializeReference, gives such a field an empty one.
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object copy) ? copy : o;
                case string _: return value;
                case Array a:
                    Array arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++)
                    {
                        arr.SetValue(Clone(a.GetValue(i), map), i);
                    }
                    return arr;
                case IList list when IsList(value.GetType()):
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list)
                    {
                        newList.Add(Clone(item, map));
                    }
                    return newList;
            }
            Type t = value.GetType();
            // A struct is copied whole, so class instances in its fields stay shared with the
            // source, whereas Unity's Instantiate also copies those serializable fields.
            if (t.IsValueType || !IsSerializable(t))
            {
                return value;
            }
            // Unity's serializer makes a class without a parameterless constructor too.
            object instance = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
            // Nested serializable classes are copied to any depth here, with no cut-off like the
            // ten levels at which Unity's serializer stops.
            Copy(value, instance, map);
            return instance;
        }

        /// <summary>Fills the serialized fields from a JSON object by field name; a string in an Object field loads that resource.</summary>
        internal static void FromJson(object target, JsonElement json)
        {
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                if (json.TryGetProperty(f.Name, out JsonElement value))
                {
                    f.SetValue(target, Read(value, f.FieldType));
                }
            }
        }

        static object Read(JsonElement e, Type t)
        {
            if (e.ValueKind == JsonValueKind.Null)
            {
                return t.IsValueType ? Activator.CreateInstance(t) : null;
            }
            if (t == typeof(string)) return e.GetString();
            if (t == typeof(bool)) return e.GetBoolean();
            if (t.IsEnum) return e.ValueKind == JsonValueKind.String ? Enum.Parse(t, e.GetString()) : Enum.ToObject(t, e.GetInt64());
            if (t.IsPrimitive) return Convert.ChangeType(e.GetDouble(), t);
            if (typeof(Object).IsAssignableFrom(t)) return Resources.Load(e.GetString(), t);
            if (t.IsArray || IsList(t))
            {
                Type item = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(item));
                foreach (JsonElement x in e.EnumerateArray())
                {
                    list.Add(Read(x, item));
                }
                if (!t.IsArray)
                {
                    return list;
                }
                Array arr = Array.CreateInstance(item, list.Count);
                list.CopyTo(arr, 0);
                return arr;
            }
            object instance = Activator.CreateInstance(t, true);
            FromJson(instance, e);
            return instance;
        }
    }
}
