// Stand-in for the Unity player's main loop, the one member Unity has not: scene registry, frame step, reset and quit.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class EngineHost
    {
        /// <summary>Seconds of game time one Step advances.</summary>
        public static float FrameStep = 1f / 30f;

        /// <summary>Where Debug and the host print their lines.</summary>
        public static Action<string> Output = Console.WriteLine;

        /// <summary>While set, new GameObjects are prefab assets: outside any scene, no messages, never found; Instantiate clones them into the scene.</summary>
        public static bool PrefabMode;

        public static bool HasQuit { get; private set; }

        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
        static readonly List<AsyncOperation> s_Loads = new List<AsyncOperation>();
        static readonly List<(Object, double)> s_Destroys = new List<(Object, double)>();
        static int s_Building;
        static double s_Time, s_Unscaled, s_Fixed;

        /// <summary>The scene objects, in creation order, inactive ones included.</summary>
        public static IEnumerable<GameObject> SceneObjects { get { return s_Objects.ToArray(); } }

        /// <summary>Registers the builder of a scene (null removes it, as a scene left out of the build).</summary>
        public static void RegisterScene(string name, Action build)
        {
            if (build == null)
            {
                s_Scenes.Remove(name);
            }
            else
            {
                s_Scenes[name] = build;
            }
        }

        /// <summary>Lets a path answer Resources.Load with a prefab or asset the host built.</summary>
        public static void RegisterResource(string path, Object asset) { Resources.s_Loaded[path] = asset; }

        /// <summary>Loads a scene at once, as the player loads its first scene.</summary>
        public static void LoadScene(string name)
        {
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (go.transform.parent == null && !go.m_DontDestroyOnLoad && (go.hideFlags & HideFlags.DontSave) == 0)
                {
                    DestroyNow(go);
                }
            }
            Build(s_Scenes[name]);
            Output("Loaded scene " + name);
        }

        internal static AsyncOperation LoadSceneAsync(string name)
        {
            if (!s_Scenes.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            var op = new AsyncOperation { m_Scene = name };
            s_Loads.Add(op);
            return op;
        }

        /// <summary>Runs a builder with Awake/OnEnable held back until it returns, then runs them in creation order.</summary>
        internal static void Build(Action build)
        {
            s_Building++;
            try
            {
                build();
            }
            finally
            {
                s_Building--;
            }
            if (s_Building == 0)
            {
                foreach (GameObject go in s_Objects.ToArray())
                {
                    Refresh(go);
                }
            }
        }

        /// <summary>Runs one frame: loads, Start, FixedUpdate and triggers, Update, coroutines, Invoke, animation, LateUpdate, particles, rendering, OnGUI, end of frame, destroys.</summary>
        public static void Step()
        {
            Time.frameCount++;
            s_Unscaled += FrameStep;
            s_Time += FrameStep * Time.timeScale;
            Time.unscaledDeltaTime = FrameStep;
            Time.unscaledTime = Time.realtimeSinceStartup = (float)s_Unscaled;
            float delta = Time.deltaTime = FrameStep * Time.timeScale;
            Time.time = (float)s_Time;

            ProcessLoad();
            RunStarts();
            while (s_Fixed + Time.fixedDeltaTime <= s_Time + 1e-6)
            {
                s_Fixed += Time.fixedDeltaTime;
                Time.fixedTime = (float)s_Fixed;
                Time.deltaTime = Time.fixedDeltaTime;
                Each("FixedUpdate");
                Physics.Simulate();
                Coroutine.Resume(Coroutine.EPhase.Fixed);
            }
            Time.deltaTime = delta;
            RunStarts();
            Each("Update");
            Coroutine.Resume(Coroutine.EPhase.Update);
            Invoker.Run();
            Animator.UpdateAll();
            Animation.UpdateAll();
            Each("LateUpdate");
            ParticleSystem.UpdateAll();
            Camera.RenderAll();
            Each("OnGUI");
            Coroutine.Resume(Coroutine.EPhase.EndOfFrame);
            foreach ((Object obj, double due) in s_Destroys.ToArray())
            {
                if (s_Time >= due)
                {
                    s_Destroys.Remove((obj, due));
                    DestroyNow(obj);
                }
            }
        }

        /// <summary>Async loads run one at a time, in order: one held at 0.9 blocks those behind it, as Unity.</summary>
        static void ProcessLoad()
        {
            if (s_Loads.Count == 0)
            {
                return;
            }
            AsyncOperation op = s_Loads[0];
            if (op.progress < 0.9f)
            {
                op.m_Frames++;
                op.progress = op.m_Frames >= 3 ? 0.9f : 0.3f * op.m_Frames;
            }
            else if (op.allowSceneActivation)
            {
                s_Loads.RemoveAt(0);
                LoadScene(op.m_Scene);
                op.progress = 1f;
                op.isDone = true;
            }
        }

        /// <summary>The project's script execution order (Unity's setting): scripts of a lower value get Start, the updates
        /// and messages to all before the others (0 for a script not listed), each in creation order.</summary>
        public static readonly Dictionary<Type, int> ExecutionOrder = new Dictionary<Type, int>();

        static IEnumerable<MonoBehaviour> Behaviours()
        {
            return ExecutionOrder.Count == 0 ? AllBehaviours() : AllBehaviours().OrderBy(mb => ExecutionOrder.TryGetValue(mb.GetType(), out int order) ? order : 0);
        }

        static IEnumerable<MonoBehaviour> AllBehaviours()
        {
            foreach (GameObject go in s_Objects.ToArray())
            {
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (c is MonoBehaviour mb && !mb.m_Destroyed)
                    {
                        yield return mb;
                    }
                }
            }
        }

        static void RunStarts()
        {
            foreach (MonoBehaviour mb in Behaviours())
            {
                if (mb.m_OnEnableCalled && !mb.m_Started && !mb.m_Destroyed)
                {
                    mb.m_Started = true;
                    Messages.Lifecycle(mb, "Start");
                }
            }
        }

        static void Each(string message)
        {
            foreach (MonoBehaviour mb in Behaviours())
            {
                if (mb.m_OnEnableCalled && mb.m_Started && !mb.m_Destroyed && Messages.Has(mb.GetType(), message))
                {
                    Messages.Lifecycle(mb, message);
                }
            }
        }

        /// <summary>Sends an engine message (OnApplicationPause, OnApplicationQuit...) to every active script.</summary>
        public static void SendToAll(string message, params object[] args)
        {
            foreach (MonoBehaviour mb in Behaviours())
            {
                if (mb.m_OnEnableCalled)
                {
                    Messages.Lifecycle(mb, message, args);
                }
            }
        }

        internal static void Register(GameObject go)
        {
            if (!go.m_IsAsset)
            {
                s_Objects.Add(go);
            }
        }

        /// <summary>Brings the object's scripts in line with its state: Awake on first activation, OnEnable, OnDisable.</summary>
        internal static void Refresh(GameObject go)
        {
            if (s_Building > 0 || go.m_IsAsset || go.m_Destroyed)
            {
                return;
            }
            foreach (Component c in go.m_Components.ToArray())
            {
                (c as AudioSource)?.SetOn(go.activeInHierarchy && ((AudioSource)c).enabled);
                if (!(c is MonoBehaviour mb) || mb.m_Destroyed)
                {
                    continue;
                }
                if (go.activeInHierarchy && !mb.m_Awoken)
                {
                    mb.m_Awoken = true;
                    Messages.Lifecycle(mb, "Awake");
                }
                bool on = go.activeInHierarchy && mb.enabled && !mb.m_Destroyed;
                if (on && !mb.m_OnEnableCalled)
                {
                    mb.m_OnEnableCalled = true;
                    Messages.Lifecycle(mb, "OnEnable");
                }
                else if (!on && mb.m_OnEnableCalled)
                {
                    mb.m_OnEnableCalled = false;
                    Messages.Lifecycle(mb, "OnDisable");
                }
                if (!go.activeInHierarchy)
                {
                    Coroutine.Stop(mb, r => true);
                }
            }
        }

        internal static void RefreshTree(GameObject go)
        {
            Refresh(go);
            foreach (Transform child in go.transform.m_Children.ToArray())
            {
                RefreshTree(child.gameObject);
            }
        }

        internal static void QueueDestroy(Object obj, float delay) { s_Destroys.Add((obj, s_Time + delay)); }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed)
            {
                return;
            }
            if (obj is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + obj.name + "'.");
                return;
            }
            var scripts = new List<MonoBehaviour>();
            GameObject go = obj as GameObject;
            var objects = go == null ? new List<GameObject>() : new List<GameObject>(Array.ConvertAll(go.GetComponentsInChildren<Transform>(true), t => t.gameObject));
            if (obj is MonoBehaviour single)
            {
                scripts.Add(single);
            }
            foreach (GameObject g in objects)
            {
                scripts.AddRange(g.GetComponents<MonoBehaviour>());
            }
            foreach (MonoBehaviour mb in scripts)
            {
                if (mb.m_OnEnableCalled)
                {
                    mb.m_OnEnableCalled = false;
                    Messages.Lifecycle(mb, "OnDisable");
                }
            }
            foreach (MonoBehaviour mb in scripts)
            {
                if (mb.m_Awoken)
                {
                    Messages.Lifecycle(mb, "OnDestroy");
                }
                Coroutine.Stop(mb, r => true);
                Invoker.Cancel(mb, null);
            }
            obj.m_Destroyed = true;
            if (obj is Component comp)
            {
                comp.gameObject.m_Components.Remove(comp);
            }
            foreach (GameObject g in objects)
            {
                g.m_Destroyed = true;
                g.m_Components.ForEach(c => c.m_Destroyed = true);
                s_Objects.Remove(g);
            }
            go?.transform.m_Parent?.m_Children.Remove(go.transform);
        }

        /// <summary>Quits as the player does: OnApplicationQuit to every script, PlayerPrefs saved.</summary>
        public static void Quit()
        {
            SendToAll("OnApplicationQuit");
            PlayerPrefs.Save();
            HasQuit = true;
        }

        /// <summary>Clears every object, scene, timer, input and in-memory state, and seeds Random, so a run starts fresh.</summary>
        public static void Reset(int seed)
        {
            foreach (GameObject go in s_Objects)
            {
                go.m_Destroyed = true;
                go.m_Components.ForEach(c => c.m_Destroyed = true);
            }
            s_Objects.Clear();
            s_Scenes.Clear();
            s_Loads.Clear();
            s_Destroys.Clear();
            s_Building = 0;
            ExecutionOrder.Clear();
            s_Time = s_Unscaled = s_Fixed = 0;
            PrefabMode = false;
            HasQuit = false;
            Coroutine.Reset();
            Invoker.Reset();
            Physics.Reset();
            QualitySettings.Reset();
            Shader.Reset();
            AudioListener.volume = 1f;
            AudioListener.pause = false;
            Time.Reset();
            Input.SetTouches();
            PlayerPrefs.s_Values = null;
            Resources.s_Loaded.Clear();
            UICamera.lastHit = default(RaycastHit);
            UICamera.lastHitGameObject = null;
            Random.InitState(seed);
        }
    }
}
