using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using static SceneKit;

/// <summary>
/// The rock pool: its hub object ("Minigame_RockPool", inspected from the game's own camera
/// target, looking down on the pool) and the game (PoolTreasureHuntMain with its settings and
/// world). The pool's art is prefabs that its content asset (src/Resources/RockPoolEnvironment)
/// names: two ground tiles with spawn points under cover, in the open and for any creature, the
/// creatures (starfish, crab, shrimp with a time bonus, eel, the rare octopus) and the paw token;
/// the magnifying glass. The game's GUI: the time label (its colour tween is the low-time
/// warning), the hover bar that follows the glass, the time bonus panel and the discovery
/// dialogue. The run prints the creature under the glass, the discovery line, the time bonus,
/// the low-time warning, the game's sounds and the tiles under the camera.
/// </summary>
public static class HubRockPool
{
    public const string kName = "Minigame_RockPool";
    static readonly Vector3 kPool = new Vector3(-60f, 0f, 60f);

    public static void Build(HubContext hub)
    {
        // The art that the content asset names.
        Ground("RockPool/Ground_Rocks", 1f);
        Ground("RockPool/Ground_Weed", -1f);
        Creature("Starfish", PoolTreasureGround.SpawnType.Any, 1, 0f);
        Creature("Crab", PoolTreasureGround.SpawnType.UnderCover, 2, 0f);
        Creature("Shrimp", PoolTreasureGround.SpawnType.InOpen, 1, 5f);
        Creature("Eel", PoolTreasureGround.SpawnType.UnderCover, 3, 0f);
        Creature("Octopus", PoolTreasureGround.SpawnType.Any, 10, 0f);

        GameObject go = Obj("RockPool");
        go.transform.position = kPool;
        PoolTreasureHuntSettings settings = Add<PoolTreasureHuntSettings>(go);
        Set(settings, "m_Environment", Resources.Load<PoolTreasureEnvironment>("RockPoolEnvironment"));
        Set(settings, "m_WorldMovementSpeed", 0.6f);
        Set(settings, "m_MinCollectablesToSpawn", 3);
        Set(settings, "m_MaxCollectablesToSpawn", 6);
        Set(settings, "m_PawCollectablePrefab", Creature("PawToken", PoolTreasureGround.SpawnType.Any, 5, 0f));
        Set(settings, "m_PawCollectableStartTime", (MinMaxCurve)8f);
        Set(settings, "m_PawCollectableSpawnInterval", (MinMaxCurve)8f);
        Set(settings, "m_SpawnRareCollectableTime", (MinMaxCurve)5f);
        AudioVariationAsset lowTime = HubContext.Sound("RockPoolLowTime", 1f);
        Set(lowTime, "m_Loop", true);
        Set(settings, "m_LowTimeAudioClip", lowTime);
        Set(settings, "m_TimeOutSfx", HubContext.Sound("RockPoolTimeOut", 1.5f));
        RunnerWorld world = Add<RunnerWorld>(go);
        world.m_WorldObject = Obj("RockPoolWorld", go, false);
        world.m_FogSettings = new FogController.FogSettings();

        CameraTarget target = hub.Target("RockPoolTarget", kPool + new Vector3(0f, 8f, 0f), new Vector3(90f, 0f, 0f));
        PoolTreasureHuntMain pool = Add<PoolTreasureHuntMain>(go);
        pool.m_GameCameraTarget = target;
        pool.m_Music = Clip("RockPoolMusic", 60f);
        Set(pool, "m_MagnifyingGlassPrefab", Prefab("MagnifyingGlass", g => Add<PoolMagnifyingGlass>(g)).GetComponent<PoolMagnifyingGlass>());
        HubMinigames.Groups groups = HubMinigames.Minigame(hub, pool, kName, new Vector3(4.5f, 0f, 13f), target);

        // The time left, and the warning that the label's looping tween shows.
        UILabel time = Add<UILabel>(Obj("RockPoolTimeLabel", groups.Game));
        Add<TweenReset>(time.gameObject);
        TweenColor warning = Add<TweenColor>(time.gameObject);
        warning.style = UITweener.Style.Loop;
        warning.to = Color.red;
        warning.enabled = false;
        Set(pool, "m_TimeProgressLabel", time);

        // The hover bar, two levels under the object that follows the glass.
        UIFollowTarget follow = Add<UIFollowTarget>(Obj("RockPoolGlassFollow", groups.Game));
        follow.enabled = false;
        UISprite bar = Add<UISprite>(Obj("RockPoolHoverFill", Obj("RockPoolHoverBar", follow.gameObject)));
        Set(pool, "m_ProgressBar", bar);

        // The time bonus panel: it shows its text, and hides when its tween has played.
        GameObject added = Obj("RockPoolTimeAddedPanel", groups.Game, false);
        Add<GameObjectActivation>(added);
        Add<OnEnableTweenReset>(added);
        TweenColor shown = Add<TweenColor>(added);
        shown.duration = 1.5f;
        shown.eventReceiver = added;
        shown.callWhenFinished = "Deactivate";
        UILabel addedLabel = Add<UILabel>(Obj("RockPoolTimeAddedLabel", added));
        Set(pool, "m_TimeAddedPanel", added);

        DialoguePlayer discovery = HubContext.Dialogue("RockPoolDiscovery", groups.Game);
        discovery.m_Portrait = Add<UISprite>(Obj("RockPoolDiscoveryPortrait", discovery.gameObject));
        discovery.gameObject.SetActive(false);
        Set(pool, "m_DiscoveryDialogue", discovery);

        FieldInfo treasure = typeof(TreasureHuntMain<PoolTreasureHuntSettings>).GetField("m_CurrentTreasure", BindingFlags.Instance | BindingFlags.NonPublic);
        WatchValue(() => !pool.IsActive ? null : treasure.GetValue(pool) is TreasureHuntCollectable t && t != null ? "Glass over " + t.name : "Glass over nothing");
        WatchValue(() => discovery.gameObject.activeInHierarchy ? "Discovery: " + discovery.m_Label.text + " (" + discovery.m_Portrait.spriteName + ")" : null);
        WatchValue(() => added.activeInHierarchy ? "Time bonus: " + addedLabel.text : null);
        WatchValue(() => warning.enabled ? "Low time warning" : null);
        FieldInfo sound = typeof(PoolTreasureHuntMain).GetField("m_LowTimeAudioSource", BindingFlags.Instance | BindingFlags.NonPublic);
        WatchValue(() => sound.GetValue(pool) is AudioSource s && s != null && s.isPlaying ? "Sound " + s.clip.name : null);
        FieldInfo grid = typeof(PoolTreasureHuntMain).GetField("m_GroundGrid", BindingFlags.Instance | BindingFlags.NonPublic);
        WatchValue(() => grid.GetValue(pool) is PoolTreasureGround[] g && g[1] != null && g[1].gameObject.activeInHierarchy
            ? "Pool tiles at " + g[0].transform.localPosition.x + ", " + g[1].transform.localPosition.x + ", " + g[2].transform.localPosition.x : null);
    }

    /// <summary>A ground tile prefab (12 by 8) with seven spawn points, each with the points it may swim to; mirrored along x when the sign is -1.</summary>
    static void Ground(string path, float sign)
    {
        GameObject prefab = Prefab(path.Substring(path.IndexOf('/') + 1), go =>
        {
            PoolTreasureGround ground = Add<PoolTreasureGround>(go);
            MeshRenderer floor = Add<MeshRenderer>(Obj("Floor", go));
            floor.localBounds = new Bounds(Vector3.zero, new Vector3(12f, 0.2f, 8f));
            Set(ground, "m_GroundChild", floor);
            var types = new[] { PoolTreasureGround.SpawnType.UnderCover, PoolTreasureGround.SpawnType.UnderCover, PoolTreasureGround.SpawnType.UnderCover,
                PoolTreasureGround.SpawnType.InOpen, PoolTreasureGround.SpawnType.InOpen, PoolTreasureGround.SpawnType.Any, PoolTreasureGround.SpawnType.Any };
            var places = new[] { new Vector3(-4f, 0f, 2.5f), new Vector3(1f, 0f, -2.5f), new Vector3(4.5f, 0f, 1.5f), new Vector3(-2f, 0f, -1f),
                new Vector3(2.5f, 0f, 1f), new Vector3(-4.5f, 0f, -2.5f), new Vector3(0f, 0f, 2.5f) };
            var runs = new[] { new[] { 6, 5, 3 }, new[] { 3, 4, 5 }, new[] { 4, 6, 1 }, new[] { 0, 1, 4 }, new[] { 2, 6, 3 }, new[] { 0, 3, 1 }, new[] { 0, 2, 4 } };
            var points = new PoolTreasureGround.ObjectSpawnPoint[places.Length];
            for (int i = 0; i < points.Length; ++i)
            {
                GameObject point = Obj("Spawn" + i + types[i], go);
                point.transform.localPosition = Vector3.Scale(places[i], new Vector3(sign, 1f, 1f));
                points[i] = new PoolTreasureGround.ObjectSpawnPoint { m_Transform = point.transform, m_SpawnType = types[i] };
            }
            for (int i = 0; i < points.Length; ++i)
            {
                points[i].m_RunPoints = System.Array.ConvertAll(runs[i], r => points[r].m_Transform);
            }
            Set(ground, "m_SpawnPoints", points);
        });
        EngineHost.RegisterResource(path, prefab);
    }

    /// <summary>A creature prefab ("RockPool/NAME"): its collider, the spawn point type it needs, its points and time bonus, its tracker (key RockPool_NAME).</summary>
    static PoolTreasureCollectable Creature(string name, PoolTreasureGround.SpawnType type, int points, float time)
    {
        GameObject prefab = Prefab(name, go =>
        {
            MeshRenderer renderer = Add<MeshRenderer>(go);
            Add<SphereCollider>(go).radius = 1f;
            PoolTreasureCollectable creature = Add<PoolTreasureCollectable>(go);
            Set(creature, "m_SpawnType", type);
            TrackingInfo info = HubContext.Asset<TrackingInfo>("RockPool_" + name);
            info.m_Key = info.name;
            info.m_SpriteName = "RP_" + name;
            Set(creature, "m_Action", info);
            Set(creature, "m_ScoreModifier", Set(Set(new MinigameCollectable.ScoreModifier(), "m_Enabled", true), "m_Points", points));
            Set(creature, "m_InvincibilityModifier", new MinigameCollectable.InvincibilityModifier());
            Set(creature, "m_TimeModifier", Set(Set(new MinigameCollectable.TimeModifier(), "m_Enabled", time != 0f), "m_TimeAlteration", time));
            Set(creature, "m_RendersToToggle", new Renderer[] { renderer });
            Set(creature, "m_DisableFxOnKill", new Renderer[0]);
            Set(creature, "m_SpawnParticleSystemInfo", new ParticleSystemInfo());
            Set(creature, "m_IdleParticleSystemInfo", new ParticleSystemInfo());
            Set(creature, "m_CollectedParticleSystemInfo", new ParticleSystemInfo());
            Set(creature, "m_OnCollectedEvent", new UnityEvent());
            Set(creature, "m_OnResetEvent", new UnityEvent());
            Set(creature, "m_OnCollectClips", HubContext.Sound(name + "Found", 0.5f));
        });
        EngineHost.RegisterResource("RockPool/" + name, prefab);
        return prefab.GetComponent<PoolTreasureCollectable>();
    }
}
