using System.Collections.Generic;
using UnityEngine;
using static SceneKit;

/// <summary>
/// What the hub's area builders share, made by HubCore: the camera, the GUI and its groups, the
/// managers' object, the camera targets by name and the pets' animator controllers (their states
/// as the controller assets hold them; an area adds the states its jobs look up).
/// </summary>
public sealed class HubContext
{
    public GameObject Camera;
    public GUIController Gui;
    /// <summary>The object of the hub's managers (CharacterChooser, TutorialContext, PetManager...).</summary>
    public GameObject Managers;
    public RuntimeAnimatorController BearController = new RuntimeAnimatorController { name = "BearController" };
    public RuntimeAnimatorController ChildController = new RuntimeAnimatorController { name = "ChildController" };
    public readonly Dictionary<string, CameraTarget> Targets = new Dictionary<string, CameraTarget>();

    /// <summary>A GUI group of one panel object under the GUI root; returns the panel.</summary>
    public GameObject Group(string name)
    {
        GameObject panel = Obj(name + "Panel", Gui.gameObject);
        Gui.m_GUIGroups.Add(new GUIController.C_GUIGroup { m_Name = name, m_GUIObjects = new List<GameObject> { panel } });
        return panel;
    }

    /// <summary>The objects of a GUI group, to add one that it shares with another group.</summary>
    public List<GameObject> GroupObjects(string name)
    {
        return Gui.m_GUIGroups.Find(g => g.m_Name == name).m_GUIObjects;
    }

    /// <summary>A button named NAME that forwards its click to the target's OnClick, as NGUI's UIButtonMessage does.</summary>
    public static GameObject Button(string name, GameObject parent, GameObject target, string function = "OnClick")
    {
        UIButtonMessage button = Add<UIButtonMessage>(Obj(name, parent));
        button.target = target;
        button.functionName = function;
        return button.gameObject;
    }

    /// <summary>A camera target: the camera's pose there, with the camera settings a target asset holds.</summary>
    public CameraTarget Target(string name, Vector3 position, Vector3 euler)
    {
        GameObject go = Obj(name);
        go.transform.position = position;
        go.transform.rotation = Quaternion.Euler(euler);
        CameraTarget target = Add<CameraTarget>(go);
        Set(target, "m_Fov", 60f);
        Set(target, "m_NearClip", 0.3f);
        Set(target, "m_FarClip", 1000f);
        target.m_Rect = new Rect(0f, 0f, 1f, 1f);
        target.m_ScreenFade = new ScreenFade.ScreenFadeParams();
        Targets[name] = target;
        return target;
    }

    /// <summary>A pet's marker (where it stands at a target).</summary>
    public static CameraTargetMarker Marker(string name, Vector3 position, float yaw = 0f)
    {
        GameObject go = Obj(name);
        go.transform.position = position;
        go.transform.rotation = Quaternion.Euler(0f, yaw, 0f);
        return Add<CameraTargetMarker>(go);
    }

    /// <summary>A dialogue box with its label.</summary>
    public static DialoguePlayer Dialogue(string name, GameObject parent)
    {
        DialoguePlayer player = Add<DialoguePlayer>(Obj(name, parent));
        player.m_Label = Add<UILabel>(Obj(name + "Label", player.gameObject));
        return player;
    }

    public static T Asset<T>(string name) where T : ScriptableObject
    {
        T asset = ScriptableObject.CreateInstance<T>();
        asset.name = name;
        return asset;
    }

    /// <summary>A sound asset of one blank clip.</summary>
    public static AudioVariationAsset Sound(string name, float seconds = 1f)
    {
        AudioVariationAsset audio = Asset<AudioVariationAsset>(name);
        Set(audio, "m_Clips", new[] { Clip(name, seconds) });
        return audio;
    }
}
