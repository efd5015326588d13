using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// Starts the game as the player would (registers its scenes, loads "Splash") and runs the
/// commands of the start, one a line, printing each command and every log line.
/// </summary>
public sealed class CommandRunner
{
    const float kSwipeTime = 0.25f;

    readonly TextWriter m_Output;
    /// <summary>Where a finger held by "drag A B S hold" rests, until the next gesture lifts it.</summary>
    Vector2? m_Held;

    public CommandRunner(TextWriter output, int seed = 1)
    {
        m_Output = output;
        EngineHost.Reset(seed);
        EngineHost.Output = line => m_Output.WriteLine("[" + Time.realtimeSinceStartup.ToString("F2", CultureInfo.InvariantCulture) + "] " + line);
        SceneKit.Watched.Clear();
        SceneKit.WatchedValues.Clear();
        EngineHost.RegisterScene(SplashScene.kName, SplashScene.Build);
        EngineHost.RegisterScene(HubScene.kName, HubScene.Build);
        EngineHost.LoadScene(SplashScene.kName);
    }

    /// <summary>Runs commands until quit or the end of the input.</summary>
    public void Run(TextReader input)
    {
        string line;
        while (!EngineHost.HasQuit && (line = input.ReadLine()) != null)
        {
            string[] args = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (args.Length == 0 || args[0].StartsWith("#"))
            {
                continue;
            }
            m_Output.WriteLine("> " + line.Trim());
            try
            {
                Execute(args);
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
            {
                m_Output.WriteLine("bad command: " + line.Trim());
            }
        }
        if (!EngineHost.HasQuit)
        {
            EngineHost.Quit();
        }
    }

    void Execute(string[] args)
    {
        switch (args[0])
        {
            case "wait":
                Wait(Seconds(args[1]));
                break;
            case "tap":
                Gesture(Name(args, 1, args.Length - 1), Name(args, 1, args.Length - 1), 0f);
                break;
            case "drag":
                bool hold = args[args.Length - 1] == "hold";
                int last = hold ? args.Length - 2 : args.Length - 1;
                Drag(Name(args, 1, last - 2), args[last - 1], Seconds(args[last]), hold);
                break;
            case "swipe":
                Swipe(args[1]);
                break;
            case "click":
                GameObject go = GameObject.Find(Name(args, 1, args.Length - 1));
                if (go == null)
                {
                    m_Output.WriteLine("click: no active object " + Name(args, 1, args.Length - 1));
                    break;
                }
                UICamera.Click(go);
                Frame();
                break;
            case "slide":
                Slide(args[1], Seconds(args[2]));
                break;
            case "show":
                Show(Name(args, 1, args.Length - 1));
                break;
            case "pause":
            case "resume":
                EngineHost.SendToAll("OnApplicationPause", args[0] == "pause");
                Frame();
                break;
            case "quit":
                EngineHost.Quit();
                break;
            default:
                m_Output.WriteLine("unknown command: " + args[0]);
                break;
        }
    }

    static float Seconds(string text) { return float.Parse(text, CultureInfo.InvariantCulture); }

    /// <summary>An object's name from the command's words first to last (names may hold spaces).</summary>
    static string Name(string[] args, int first, int last)
    {
        if (last < first)
        {
            throw new IndexOutOfRangeException();
        }
        return string.Join(" ", args, first, last - first + 1);
    }

    void Wait(float seconds)
    {
        for (int i = 0; i < Math.Round(seconds / EngineHost.FrameStep) && !EngineHost.HasQuit; ++i)
        {
            Frame();
        }
    }

    void Frame()
    {
        EngineHost.Step();
        foreach (KeyValuePair<GameObject, bool> watched in new List<KeyValuePair<GameObject, bool>>(SceneKit.Watched))
        {
            if (watched.Key == null)
            {
                SceneKit.Watched.Remove(watched.Key);
            }
            else if (watched.Key.activeInHierarchy != watched.Value)
            {
                SceneKit.Watched[watched.Key] = !watched.Value;
                EngineHost.Output(watched.Key.name + (watched.Value ? " hidden" : " shown"));
            }
        }
        for (int i = 0; i < SceneKit.WatchedValues.Count; ++i)
        {
            (Func<string> value, string last) = SceneKit.WatchedValues[i];
            string now = value();
            if (now != last)
            {
                SceneKit.WatchedValues[i] = (value, now);
                if (now != null)
                {
                    EngineHost.Output(now);
                }
            }
        }
    }

    /// <summary>A touch pressing a slider, moved along it to the fraction V (0 to 1) and lifted, a frame each.</summary>
    void Slide(string name, float value)
    {
        GameObject go = GameObject.Find(name);
        UISlider slider = go != null ? go.GetComponent<UISlider>() : null;
        if (slider == null)
        {
            m_Output.WriteLine("slide: no active slider " + name);
            return;
        }
        UICamera.Press(go);
        Frame();
        slider.sliderValue = value;
        Frame();
        UICamera.Release(go);
        Frame();
    }

    /// <summary>A screen point "x,y", or the screen point of a named object through the main camera.</summary>
    Vector2? ScreenPoint(string arg)
    {
        string[] xy = arg.Split(',');
        if (xy.Length == 2)
        {
            return new Vector2(Seconds(xy[0]), Seconds(xy[1]));
        }
        GameObject go = Touchable(arg) ?? GameObject.Find(arg);
        if (go == null || Camera.main == null)
        {
            m_Output.WriteLine(go == null ? "no active object " + arg : "no main camera to find " + arg + " on the screen");
            return null;
        }
        // Of the active objects of that name (a pool's clones share one), the first on the screen, one whose collider is on first.
        foreach (GameObject named in EngineHost.SceneObjects)
        {
            Collider collider = named.GetComponent<Collider>();
            if (named != go && (named.name != arg || !named.activeInHierarchy || (collider != null && !collider.enabled)))
            {
                continue;
            }
            Vector3 p = Camera.main.WorldToScreenPoint(collider != null ? collider.bounds.center : named.transform.position);
            if (p.z > 0f && p.x >= 0f && p.y >= 0f && p.x <= Screen.width && p.y <= Screen.height)
            {
                return new Vector2(p.x, p.y);
            }
        }
        m_Output.WriteLine(arg + " is not on the screen");
        return null;
    }

    /// <summary>Of the active objects of that name (pooled copies share one), the first whose collider is on and on the screen.</summary>
    static GameObject Touchable(string name)
    {
        foreach (GameObject go in EngineHost.SceneObjects)
        {
            Collider collider = go.name == name && go.activeInHierarchy && Camera.main != null ? go.GetComponent<Collider>() : null;
            Vector3 p = collider != null && collider.enabled ? Camera.main.WorldToScreenPoint(collider.bounds.center) : -Vector3.one;
            if (p.z > 0f && p.x >= 0f && p.y >= 0f && p.x <= Screen.width && p.y <= Screen.height)
            {
                return go;
            }
        }
        return null;
    }

    /// <summary>A touch down at A, moved over the given seconds, up at B (or held there); the mouse follows it.</summary>
    void Gesture(string from, string to, float seconds, bool hold = false)
    {
        Vector2? a = ScreenPoint(from), b = from == to ? a : ScreenPoint(to);
        if (a.HasValue && b.HasValue)
        {
            Touches(a.Value, b.Value, seconds, hold);
        }
    }

    /// <summary>An interface object (under a UIRoot) is dragged as NGUI drags it, at once, onto the interface
    /// object B or onto what a touch at B's screen point hits; anything else is a touch moving from A to B.</summary>
    void Drag(string from, string to, float seconds, bool hold)
    {
        GameObject item = GameObject.Find(from);
        if (item == null || NGUITools.FindInParents<UIRoot>(item) == null)
        {
            Gesture(from, to, seconds, hold);
            return;
        }
        GameObject onto = GameObject.Find(to);
        if (onto == null || NGUITools.FindInParents<UIRoot>(onto) == null)
        {
            Vector2? b = ScreenPoint(to);
            if (!b.HasValue)
            {
                return;
            }
            onto = Physics.Raycast(Camera.main.ScreenPointToRay(b.Value), out RaycastHit hit) ? hit.collider.gameObject : null;
        }
        UICamera.Drag(item, onto);
        Frame();
    }

    void Swipe(string direction)
    {
        var center = new Vector2(Screen.width / 2f, Screen.height / 2f);
        float reach = Math.Min(Screen.width, Screen.height) / 3f;
        Vector2 offset = direction == "left" ? new Vector2(-reach, 0f) : direction == "right" ? new Vector2(reach, 0f)
            : direction == "up" ? new Vector2(0f, reach) : direction == "down" ? new Vector2(0f, -reach) : throw new FormatException();
        Touches(center - offset * 0.5f, center + offset * 0.5f, kSwipeTime);
    }

    void Touches(Vector2 a, Vector2 b, float seconds, bool hold = false)
    {
        if (m_Held.HasValue)
        {
            Touch(m_Held.Value, Vector2.zero, TouchPhase.Ended);
            m_Held = null;
        }
        int moves = (int)Math.Round(seconds / EngineHost.FrameStep);
        Vector2 last = a;
        Touch(a, Vector2.zero, TouchPhase.Began);
        for (int i = 1; i <= moves; ++i)
        {
            Vector2 p = a + (b - a) * ((float)i / moves);
            Touch(p, p - last, TouchPhase.Moved);
            last = p;
        }
        if (hold)
        {
            // The finger rests at B in the frames that follow.
            m_Held = b;
            Input.SetTouches(new Touch { position = b, phase = TouchPhase.Stationary, tapCount = 1, deltaTime = EngineHost.FrameStep });
            return;
        }
        Touch(b, b - last, TouchPhase.Ended);
        Input.SetTouches();
    }

    void Touch(Vector2 position, Vector2 delta, TouchPhase phase)
    {
        Input.SetTouches(new Touch { position = position, deltaPosition = delta, phase = phase, tapCount = 1, deltaTime = EngineHost.FrameStep });
        Frame();
    }

    /// <summary>A skinned mesh renderer's mesh and the textures set on a renderer's materials.</summary>
    static string Wearing(Renderer renderer)
    {
        if (renderer == null)
        {
            return "";
        }
        SkinnedMeshRenderer skinned = renderer as SkinnedMeshRenderer;
        string text = skinned != null ? " mesh " + (skinned.sharedMesh != null ? skinned.sharedMesh.name : "none") : "";
        foreach (Material material in renderer.sharedMaterials)
        {
            text += material != null && material.mainTexture != null ? " " + material.name + " " + material.mainTexture.name : "";
        }
        return text;
    }

    /// <summary>Prints an object's active state, a label's text, an audio source's clip and volume and what a renderer shows
    /// (inactive objects are found too), and the labels of each row of a table or grid.</summary>
    void Show(string name)
    {
        foreach (GameObject go in EngineHost.SceneObjects)
        {
            if (go.name == name)
            {
                UILabel label = go.GetComponent<UILabel>();
                AudioSource audio = go.GetComponent<AudioSource>();
                m_Output.WriteLine(name + ": " + (go.activeInHierarchy ? "active" : "inactive") + (label != null ? " \"" + label.text + "\"" : "")
                    + (audio != null ? " " + (audio.clip != null ? audio.clip.name : "no clip") + (audio.isPlaying ? " playing" : " stopped") + " at volume " + audio.volume.ToString("0.##", CultureInfo.InvariantCulture) : "")
                    + Wearing(go.GetComponent<Renderer>()));
                if (go.GetComponent<UITable>() != null || go.GetComponent<UIGrid>() != null)
                {
                    foreach (Transform row in go.transform)
                    {
                        m_Output.WriteLine("  " + row.name + ":" + string.Concat(Array.ConvertAll(row.GetComponentsInChildren<UILabel>(), l => " \"" + l.text + "\"")));
                    }
                }
                return;
            }
        }
        m_Output.WriteLine(name + ": no such object");
    }
}
