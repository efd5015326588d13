using System;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

/// <summary>
/// Shared helpers.
/// </summary>
public static class LucidStaticUtils
{
    private static bool s_DeviceMusicPlaying = false;
    private static bool s_DeviceMusicPlayingDirty = true;

    /// <summary>
    /// Logs an error naming the object when it is null (a destroyed Unity object counts as null).
    /// </summary>
    public static bool ObjectIsNull(object p_Object, string p_Name = null)
    {
        bool isNull = p_Object == null || (p_Object is Object && (Object)p_Object == null);
        if (isNull)
        {
            Debug.LogError("Object '" + (p_Name ?? "unnamed") + "' is null");
        }
        return isNull;
    }

    /// <summary>
    /// The object at a slash-separated path below the root ("a/b/c"), or null.
    /// </summary>
    public static GameObject FindByAddress(GameObject p_Root, string p_Address)
    {
        if (p_Root == null)
        {
            return null;
        }
        Transform found = p_Root.transform.Find(p_Address);
        return found != null ? found.gameObject : null;
    }

    /// <summary>
    /// A new object of the type, made by its own constructor.
    /// </summary>
    public static object GetNewObject(Type p_Type)
    {
        return Activator.CreateInstance(p_Type);
    }

    /// <summary>
    /// Destroys every child of the object, at once or at the end of the frame.
    /// </summary>
    public static void RemoveChildren(GameObject p_Parent, bool p_Immediate)
    {
        foreach (Transform child in p_Parent.transform)
        {
            if (p_Immediate)
            {
                Object.DestroyImmediate(child.gameObject);
            }
            else
            {
                Object.Destroy(child.gameObject);
            }
        }
    }

    /// <summary>
    /// Puts the destination where the source is: its position and rotation in the world (or local
    /// ones when p_World is false) and its scale.
    /// </summary>
    public static void CopyTransform(Transform p_Source, Transform p_Destination, bool p_World)
    {
        if (p_World)
        {
            p_Destination.position = p_Source.position;
            p_Destination.rotation = p_Source.rotation;
        }
        else
        {
            p_Destination.localPosition = p_Source.localPosition;
            p_Destination.localRotation = p_Source.localRotation;
        }
        p_Destination.localScale = p_Source.localScale;
    }

    public static TimeSpan TimeSpanLerp(TimeSpan p_From, TimeSpan p_To, float p_T)
    {
        return new TimeSpan(p_From.Ticks + (long)((p_To.Ticks - p_From.Ticks) * Mathf.Clamp01(p_T)));
    }

    /// <summary>
    /// Whether the device's own music player is playing; asked of the device once, then again only
    /// after SetIsDeviceMusicPlayingDirty.
    /// </summary>
    public static bool IsDeviceMusicPlaying()
    {
        if (s_DeviceMusicPlayingDirty)
        {
            AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject audioManager = activity.Call<AndroidJavaObject>("getSystemService", "audio");
            s_DeviceMusicPlaying = audioManager.Call<bool>("isMusicActive");
            s_DeviceMusicPlayingDirty = false;
        }
        return s_DeviceMusicPlaying;
    }

    public static void SetIsDeviceMusicPlayingDirty()
    {
        s_DeviceMusicPlayingDirty = true;
    }

    /// <summary>
    /// Seconds as minutes and seconds, "m:ss".
    /// </summary>
    public static string FormatTimeToString(float p_Seconds)
    {
        int seconds = Mathf.Max(0, (int)p_Seconds);
        return (seconds / 60) + ":" + (seconds % 60).ToString("00");
    }

    /// <summary>
    /// A random vector within plus or minus the range on each axis (0 to the range when positive);
    /// uniform uses one random factor for all three axes.
    /// </summary>
    public static Vector3 RandomV3(Vector3 p_Range, bool p_Uniform, bool p_Positive)
    {
        float min = p_Positive ? 0.0f : -1.0f;
        float x = Random.Range(min, 1.0f);
        float y = p_Uniform ? x : Random.Range(min, 1.0f);
        float z = p_Uniform ? x : Random.Range(min, 1.0f);
        return new Vector3(p_Range.x * x, p_Range.y * y, p_Range.z * z);
    }

    /// <summary>
    /// The first transform of the name at or below the root, depth first, or null.
    /// </summary>
    public static Transform SearchHierarchyForBone(Transform p_Root, string p_Name)
    {
        if (p_Root.name == p_Name)
        {
            return p_Root;
        }
        foreach (Transform child in p_Root)
        {
            Transform found = SearchHierarchyForBone(child, p_Name);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    public static Vector3 MultV3AndFloat(this Vector3 p_Vector, float p_Factor)
    {
        return p_Vector * p_Factor;
    }
}
