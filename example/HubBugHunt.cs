/*
 * Builds the bug hunt's game object away from the hub. Its settings are filled with prefabs made
 * in code, and its bug posts and list rewards are registered as resources before the task asset is
 * loaded. Build then wires the clock, task panels and time-added panel under the game's GUI group,
 * activates the object once all of that is set, and hands those interface pieces to Watches.
 * Watches registers text readers that CommandRunner's Frame calls after each step; a reader's text
 * is printed only when it changes and is not null.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using static SceneKit;

/// <summary>
/// The bug hunt: its hub object ("Minigame_BugHunt", inspected from the game's own view) and,
/// away from the hub, the game (GrassyFieldMain with its settings and world): the ground tiles
/// with their flowers, the net that follows the finger on the grass, the bug posts of each kind
/// (ladybird, beetle, snail, each with its tracker and a point) and the bear token, the list
/// rewards and the shopping-list asset (src/Resources/BugHuntTasks.json) that names them; in the
/// game's group, the clock label with its low-time colour, the task panels and the time-added
/// panel. The run prints the list's panels, each post as it comes and is collected, the game's
/// state with its clock and score, and the pet's walk.
/// </summary>
public static class HubBugHunt
{
    public const string kName = "Minigame_BugHunt";

    static readonly string[] s_Bugs = { "Ladybird", "Beetle", "Snail" };

    public static void Build(HubContext hub)
    {
        // The pet watch at the end checks layer 0 for a state of this same name, so the two
        // strings must stay equal.
        hub.ChildController.AddState("BugHuntWalk", 1f, true).When("BugHuntWalk");

        GameObject go = Obj("BugHunt", null, false);
        // At x -200 the field sits apart from the hub; the camera target below, at x -193, is 7
        // units to the right of it.
        go.transform.position = new Vector3(-200f, 0f, 0f);
        GrassyFieldSettings settings = Add<GrassyFieldSettings>(go);
        RunnerWorld world = Add<RunnerWorld>(go);
        world.m_WorldObject = Obj("BugHuntField", go, false);
        world.m_FogSettings = new FogController.FogSettings();
        GrassyFieldMain game = Add<GrassyFieldMain>(go);

        foreach (string bug in s_Bugs)
        {
            // This registers BugHunt/Ladybird, BugHunt/Beetle and BugHunt/Snail, each a post worth
            // 1 point.
            EngineHost.RegisterResource("BugHunt/" + bug, Post(bug, 1));
        }
        // The rewards are worth 10, 20 and 30 points and add 0, 10 and 15 seconds to the clock.
        EngineHost.RegisterResource("BugHunt/EasyReward", Reward("EasyReward", 10, 0f));
        EngineHost.RegisterResource("BugHunt/MediumReward", Reward("MediumReward", 20, 10f));
        EngineHost.RegisterResource("BugHunt/HardReward", Reward("HardReward", 30, 15f));
        Set(settings, "m_TaskData", Resources.Load<CollectablesTaskData>("BugHuntTasks"));

        // The flower is a post with a renderer to toggle but no collider or tracker.
        GameObject flower = Prefab("Flower", f => Set(Loaded(Add<ScratchCollectScratchPost>(f)), "m_RendersToToggle", new Renderer[] { Add<MeshRenderer>(f) }));
        Set(settings, "m_GroundPrefab", Ground("GrassyGround", flower));
        Set(settings, "m_BackGroundPrefab", Ground("GrassyBackdrop", null));
        Set(settings, "m_GrassTouchParticlesPrefab", Prefab("BugNet", n =>
        {
            GrassyFieldStick stick = Add<GrassyFieldStick>(n);
            Set(stick, "m_GrassParticles", new ParticleSystemInfo { m_ParticleSystemPrefab = Particles("NetGrassParticles"), m_Reparent = true });
            Set(stick, "m_StickVisual", Obj("BugNetVisual", n).transform);
        }).GetComponent<GrassyFieldStick>());
        Set(settings, "m_CharacterGrassParticles", new ParticleSystemInfo { m_ParticleSystemPrefab = Particles("PetGrassParticles"), m_Reparent = true });
        // The bear token is built like a bug post but is worth 5 points; its start time and
        // cooldown are constant curves of 20 and 15 seconds.
        Set(settings, "m_BearCollectablePrefab", Post("BearToken", 5));
        Set(settings, "m_BearCollectableStartTime", (MinMaxCurve)20f);
        Set(settings, "m_BearCollectableCooldown", (MinMaxCurve)15f);
        Set(settings, "m_TaskCompleteSfx", HubContext.Sound("TaskComplete"));
        Set(settings, "m_LowTimeBoundarySfx", HubContext.Sound("LowTime", 5f));
        Set(settings, "m_TimeOutSfx", HubContext.Sound("TimeOut"));

        game.m_Music = Clip("BugHuntMusic", 60f);
        game.m_GameCameraTarget = hub.Target("BugHuntTarget", new Vector3(-193f, 6f, -14f), new Vector3(25f, 0f, 0f));
        HubMinigames.Groups groups = HubMinigames.Minigame(hub, game, kName, new Vector3(-5f, 0f, 12f), game.m_GameCameraTarget);

        // The game's own interface: the clock, the list's panels, the time added and the net.
        UILabel clock = Add<UILabel>(Obj("BugHuntTimeLabel", groups.Game));
        // This tween starts disabled and is handed to the game as m_OnLowTimeColorTween. The clock
        // watch reports whether it is enabled, which is when it ping-pongs toward red with a 0.5
        // second duration.
        TweenColor lowTime = Add<TweenColor>(clock.gameObject);
        lowTime.to = Color.red;
        lowTime.style = UITweener.Style.PingPong;
        lowTime.duration = 0.5f;
        lowTime.enabled = false;
        Set(game, "m_TimeUILabel", clock);
        Set(game, "m_OnLowTimeColorTween", lowTime);
        MiniGameTaskPanelManager panels = Add<MiniGameTaskPanelManager>(Obj("BugHuntTaskPanels", groups.Game));
        Set(panels, "m_PanelPrefab", Prefab("BugHuntTaskPanel", TaskPanel).GetComponent<MiniGameTaskPanel>());
        Set(game, "m_TaskPanelManager", panels);
        // The state watch adds this panel's label text only while the state is WaitingForTask and
        // the panel is active in the hierarchy.
        GameObject added = Obj("BugHuntTimeAddedPanel", groups.Game, false);
        UILabel addedLabel = Add<UILabel>(Obj("BugHuntTimeAddedLabel", added));
        Set(game, "m_TimeAddedPanel", added);
        Set(game, "m_NetFollowTarget", Add<UIFollowTarget>(Obj("BugHuntNet", groups.Game)));
        // The object is activated only after every field above has been set.
        go.SetActive(true);

        // Watches reads the clock, panels and time-added objects built above, so it runs after
        // they exist.
        Watches(game, panels, clock, added, addedLabel);
    }

    /// <summary>A bug post: rubbed on its collider until collected, worth its points, counted by its tracker.</summary>
    static ScratchCollectScratchPost Post(string name, int points)
    {
        return Prefab(name, p =>
        {
            ScratchCollectScratchPost post = Loaded(Add<ScratchCollectScratchPost>(p));
            // The 0.6 sphere gives the post a collider. CommandRunner's Touchable needs that
            // collider enabled and on screen before a tap by name can land on the post.
            Add<SphereCollider>(p).radius = 0.6f;
            TrackingInfo tracker = HubContext.Asset<TrackingInfo>(name);
            // For Ladybird, the tracker asset is named Ladybird, with key BugHuntLadybird and
            // sprite Icon_Ladybird.
            tracker.m_Key = "BugHunt" + name;
            tracker.m_SpriteName = "Icon_" + name;
            Set(post, "m_Action", tracker);
            Set(post, "m_ScratchLength", 1f);
            Set(post, "m_RendersToToggle", new Renderer[] { Add<MeshRenderer>(p) });
            Set(post, "m_ScoreModifier", Modifier(new MinigameCollectable.ScoreModifier(), "m_Points", points));
            Set(post, "m_OnCollectClips", HubContext.Sound(name + "Caught", 0.5f));
        }).GetComponent<ScratchCollectScratchPost>();
    }

    /// <summary>A list's reward: its points and the seconds it adds to the clock.</summary>
    static GameObject Reward(string name, int points, float seconds)
    {
        return Prefab(name, r =>
        {
            MinigameCollectable reward = Loaded(Add<MinigameCollectable>(r));
            Set(reward, "m_ScoreModifier", Modifier(new MinigameCollectable.ScoreModifier(), "m_Points", points));
            // The time modifier is enabled only for positive seconds, so EasyReward, at 0, carries
            // it switched off.
            Set(reward, "m_TimeModifier", Modifier(new MinigameCollectable.TimeModifier(), "m_TimeAlteration", seconds, seconds > 0f));
        });
    }

    static T Modifier<T>(T modifier, string field, object value, bool enabled = true) where T : MinigameCollectable.Modifier
    {
        // Set hands back its object, so the calls chain: the named field is set, then m_Enabled,
        // and the same modifier is returned.
        return Set(Set(Loaded(modifier), field, value), "m_Enabled", enabled);
    }

    /// <summary>A ground tile 8 wide and 6 deep, with two flower points when it has flowers.</summary>
    static GrassyFieldGround Ground(string name, GameObject flower)
    {
        return Prefab(name, g =>
        {
            GrassyFieldGround ground = Loaded(Add<GrassyFieldGround>(g));
            MeshRenderer renderer = Add<MeshRenderer>(g);
            // Bounds of 8 by 0.2 by 6 give the tile its width, thickness and depth.
            renderer.localBounds = new Bounds(Vector3.zero, new Vector3(8f, 0.2f, 6f));
            Set(ground, "m_GroundRenderer", renderer);
            if (flower != null)
            {
                // Only tiles given a flower get flower prefabs and points; the backdrop passes
                // null and has neither.
                Set(ground, "m_FlowerPrefabs", new[] { flower.GetComponent<PoolComponent>() });
                GameObject a = Obj("FlowerPoint1", g), b = Obj("FlowerPoint2", g);
                // The two points sit 4 apart across the tile and 2 apart in depth, mirrored
                // through its centre.
                a.transform.localPosition = new Vector3(-2f, 0f, 1f);
                b.transform.localPosition = new Vector3(2f, 0f, -1f);
                Set(ground, "m_FlowerPoints", new[] { a.transform, b.transform });
            }
        }).GetComponent<GrassyFieldGround>();
    }

    static ParticleSystem Particles(string name) { return Prefab(name, p => Add<ParticleSystem>(p)).GetComponent<ParticleSystem>(); }

    /// <summary>A task panel: its icon, count label (popping when it changes) and completed mark, coming in by its tween.</summary>
    static void TaskPanel(GameObject p)
    {
        MiniGameTaskPanel panel = Add<MiniGameTaskPanel>(p);
        Add<UISprite>(p);
        Add<TweenReset>(p);
        TweenColor comeIn = Add<TweenColor>(p);
        comeIn.from = new Color(1f, 1f, 1f, 0f);
        comeIn.duration = 0.5f;
        comeIn.enabled = false;
        // The shopping-list watch looks up the children TaskIcon and TaskCount by name, so
        // renaming them here breaks it.
        Set(panel, "m_IconSprite", Add<UISprite>(Obj("TaskIcon", p)));
        UILabel count = Add<UILabel>(Obj("TaskCount", p));
        Add<TweenReset>(count.gameObject);
        Add<TweenColor>(count.gameObject).enabled = false;
        Set(panel, "m_Label", count);
        // The completed mark starts inactive. The list watch ignores it and reads the count
        // label's own active state instead, printing done when that label is off.
        Set(panel, "m_CompletedSprite", Add<UISprite>(Obj("TaskDone", p, false)));
    }

    /// <summary>What the run prints: the list, the posts as they come and are collected, the state with its clock and score, the pet.</summary>
    static void Watches(GrassyFieldMain game, MiniGameTaskPanelManager panels, UILabel clock, GameObject added, UILabel addedLabel)
    {
        WatchValue(() =>
        {
            var shown = new List<string>();
            foreach (MiniGameTaskPanel panel in panels.GetComponentsInChildren<MiniGameTaskPanel>())
            {
                UISprite icon = panel.transform.Find("TaskIcon").GetComponent<UISprite>();
                GameObject count = panel.transform.Find("TaskCount").gameObject;
                // For example, a panel with icon Icon_Beetle and count label 2 adds "Icon_Beetle
                // 2". With no panels the reader returns null, and nothing is printed.
                shown.Add(icon.spriteName + " " + (count.activeSelf ? count.GetComponent<UILabel>().text : "done"));
            }
            return shown.Count > 0 ? "Shopping list: " + string.Join(", ", shown) : null;
        });

        var seen = new HashSet<ScratchCollectScratchPost>();
        var collected = new HashSet<ScratchCollectScratchPost>();
        int comes = 0, caught = 0;
        WatchValue(() =>
        {
            foreach (ScratchCollectScratchPost post in Object.FindObjectsOfType<ScratchCollectScratchPost>())
            {
                // Each call reports at most one new post and then returns. If two posts appear in
                // the same frame, the second is reported on the next frame, because its line
                // carries a new number. The null returned on quiet frames is stored but not
                // printed.
                if (post.info != null && seen.Add(post))
                {
                    comes++;
                    return "Bug post " + comes + " comes: " + post.name;
                }
            }
            return null;
        });
        WatchValue(() =>
        {
            foreach (ScratchCollectScratchPost post in Object.FindObjectsOfType<ScratchCollectScratchPost>())
            {
                // This follows the same pattern for collection: each post is counted once, and at
                // most one per frame.
                if (post.info != null && post.collected && collected.Add(post))
                {
                    caught++;
                    return "Bug post collected: " + post.name + " (" + caught + ")";
                }
            }
            return null;
        });

        const BindingFlags kPrivate = BindingFlags.Instance | BindingFlags.NonPublic;
        // If a name stops matching the game's field, GetField returns null and the reader throws
        // at GetValue.
        FieldInfo state = typeof(GrassyFieldMain).GetField("m_State", kPrivate);
        FieldInfo ending = typeof(GrassyFieldMain).GetField("m_GameEnding", kPrivate);
        // m_bGameRunning is private to the MiniGameMain<GrassyFieldSettings> base. GetField with
        // NonPublic does not find a base class's private fields through the derived type, so it is
        // looked up on the base.
        FieldInfo running = typeof(MiniGameMain<GrassyFieldSettings>).GetField("m_bGameRunning", kPrivate);
        string lastKey = null, line = null;
        WatchValue(() =>
        {
            if (!(bool)running.GetValue(game))
            {
                // Clearing lastKey while stopped makes a new run print its first state again, even
                // when state and score match the last run.
                return lastKey = null;
            }
            string now = (bool)ending.GetValue(game) ? "ends" : state.GetValue(game).ToString();
            // The key is state plus score, so clock ticks alone print nothing, and line is cached
            // so the same string comes back between changes. For example, a score going from 0 to
            // 10 in one state builds a new line with the clock text of that frame.
            if (now + game.GameInfo.Score != lastKey)
            {
                lastKey = now + game.GameInfo.Score;
                line = "Bug hunt " + now + (clock.text.Length > 0 ? ", clock " + clock.text : "") + ", score " + game.GameInfo.Score
                    + (now == "WaitingForTask" && added.activeInHierarchy ? ", time-added panel " + addedLabel.text : "");
            }
            return line;
        });
        FieldInfo lowSound = typeof(GrassyFieldMain).GetField("m_LowTimeAudioSource", kPrivate);
        TweenColor lowTime = clock.GetComponent<TweenColor>();
        WatchValue(() =>
        {
            AudioSource sound = (AudioSource)lowSound.GetValue(game);
            // This returns null while stopped. Otherwise a new line is printed whenever the
            // tween's enabled flag or the low-time sound's playing state flips.
            return !(bool)running.GetValue(game) ? null : "Bug hunt clock " + (lowTime.enabled ? "in its low-time colour" : "in its colour")
                + (sound != null && sound.isPlaying ? ", low-time sound playing" : "");
        });
        WatchValue(() =>
        {
            MinigameCharacter pet = game.GetComponentInChildren<MinigameCharacter>();
            // Layer 0's current state is compared with the BugHuntWalk state added in Build; a
            // missing pet or animator yields null.
            return pet != null && pet.animator != null ? pet.name + (pet.animator.GetCurrentAnimatorStateInfo(0).IsName("BugHuntWalk") ? " walks the grass" : " stands") : null;
        });
    }
}
