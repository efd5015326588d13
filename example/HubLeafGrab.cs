using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using static SceneKit;

/// <summary>
/// Leaf grab: its hub object ("Minigame_LeafGrab") and, away from the hub, the game
/// (ClickCollectBasicWorld with its settings and RunnerWorld, the turning tree), the camera boom's
/// settings for the game and its start and game targets, the leaf prefabs of each collectable type
/// (on the "Leaves" layer that the game's taps ray cast on), and the time bar with its low-time
/// warning in the game's group. The child plays ScaredWalk while the leaves fall and Happy at the
/// end. The run prints the bonus leaves falling, each leaf collected with the score and the time
/// left, the bar's sprite (frozen, gold rush), the low-time warning and sound, the time out and its
/// sound, and the trackers.
/// </summary>
public static class HubLeafGrab
{
    public const string kName = "Minigame_LeafGrab";
    public const int kLeafLayer = 12;

    public static void Build(HubContext hub)
    {
        LayerMask.SetLayerName(kLeafLayer, "Leaves");
        if (hub.Camera.GetComponent<CameraBoom>() == null)
        {
            Add<CameraBoom>(hub.Camera);
        }
        hub.ChildController.AddState("ScaredWalk", 1f, true).When("ScaredWalk");
        hub.ChildController.AddState("Happy", 1f, true).When("Happy");

        GameObject go = Obj("LeafGrab");
        go.transform.position = new Vector3(-60f, 0f, 0f);
        ClickCollectBasicSettings settings = Add<ClickCollectBasicSettings>(go);
        RunnerWorld world = Add<RunnerWorld>(go);
        world.m_WorldObject = Obj("LeafGrabTree", go);
        world.m_FogSettings = new FogController.FogSettings();
        ClickCollectBasicWorld game = Add<ClickCollectBasicWorld>(go);

        // The boom holds the camera in front of the child (at the settings' spawn point), facing the tree.
        GameObject boomTarget = Obj("LeafGrabBoomTarget", go);
        boomTarget.transform.localPosition = settings.characterSpawnPoint;
        boomTarget.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
        Set(settings, "m_CameraBoomSettings", new CameraBoom.Settings
        {
            m_Target = boomTarget.transform, m_Height = 3f, m_DistanceFromTarget = 10f, m_TargetOffset = new Vector3(0f, 3f, 0f),
            m_CameraMovementSpeed = 0f, m_CameraRotationSpeed = 0f,
        });
        Set(settings, "m_ClickableLayers", (LayerMask)(1 << kLeafLayer));
        Set(settings, "m_DifficultyCurveRatio", AnimationCurve.Linear(0f, 0.3f, 1f, 1f));
        Set(settings, "m_BadPickupShake", new Shake.C_ShakeInfo { m_XCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 0.1f), new Keyframe(1f, 0f)) });
        Set(settings, "m_LowTimeAudioSfx", HubContext.Sound("LowTimeTick"));
        Set(settings.lowTimeAudioSfx, "m_Loop", true);
        Set(settings, "m_TimeOutSfx", HubContext.Sound("TimeOut", 1.5f));
        Set(settings, "m_PawCollectableSpawnTime", new MinMaxCurve { m_Mode = MinMaxCurve.EMode.RandomBetweenTwoConstants, m_ConstantMin = 3f, m_ConstantMax = 5f });

        TrackingInfo leaves = Tracker("LeafGrab_Leaves"), paw = Tracker("LeafGrab_Paw");
        settings.m_CollectableData = new ClickCollectCollectablesInfo
        {
            m_BasicCollectable = Leaf("BasicLeaf", ECollectableType.None, 1, 0f, leaves),
            m_BadCollectable = Leaf("BadLeaf", ECollectableType.Special_1, 0, -3f),
            m_TimeBonusCollectable = Leaf("TimeLeaf", ECollectableType.Special_2, 1, 2f),
            m_SlowingCollectable = Leaf("FreezeLeaf", ECollectableType.Special_3, 1, 0f),
            m_LifeSaverCollectable = Leaf("GoldAcorn", ECollectableType.Special_4, 1, 4f),
            m_ChanceForTimeBonus = 0.25f,
            m_EnableTimeBonusAfter = 4f,
            m_EnableSpecialsAfter = 4f,
            m_PointsBetweenSpecials = 2,
        };
        Set(settings, "m_PawCollectable", Leaf("PawLeaf", ECollectableType.Special_5, 0, 0f, paw, true));

        game.m_Music = Clip("LeafGrabMusic", 60f);
        game.m_GameCameraTarget = hub.Target("LeafGrabTarget", boomTarget.transform.position + new Vector3(0f, 3f, 10f), new Vector3(0f, 180f, 0f));
        Set(game, "m_StartCameraTarget", hub.Target("LeafGrabStartTarget", new Vector3(-60f, 12f, 20f), new Vector3(30f, 180f, 0f)));
        Set(game, "m_LeafMeAloneChallenge", Tracker("LeafMeAlone"));
        Set(game, "m_NewLeafChallenge", Tracker("NewLeaf"));
        Set(game, "m_TimeSpentChallenge", Tracker("LeafGrab_TimeSpent"));
        CameraTarget inspect = hub.Target("LeafGrabInspectTarget", new Vector3(-7f, 2f, 6f), new Vector3(10f, 0f, 0f));
        HubMinigames.Groups groups = HubMinigames.Minigame(hub, game, kName, new Vector3(-7f, 0f, 11f), inspect);

        // The time bar and the low-time warning, in the game's group.
        UISprite bar = Add<UISprite>(Obj("LeafGrabTimeBar", groups.Game));
        Set(game, "m_TimeProgressBar", bar);
        Set(game, "m_AnimationOnBarChange", Tween(bar.gameObject, 0.5f));
        TweenColor lowTime = Tween(Add<UISprite>(Obj("LeafGrabLowTimeWarning", groups.Game)).gameObject, 1f);
        Set(game, "m_AnimationOnLowTime", lowTime);

        Watch(game, bar, lowTime, leaves, paw);
    }

    static TrackingInfo Tracker(string key)
    {
        TrackingInfo info = HubContext.Asset<TrackingInfo>(key);
        info.m_Key = key;
        return info;
    }

    static TweenColor Tween(GameObject go, float duration)
    {
        TweenColor tween = Add<TweenColor>(go);
        tween.duration = duration;
        tween.to = Color.red;
        tween.enabled = false;
        return tween;
    }

    /// <summary>A leaf prefab: its collider on the leaves' layer, a billboard that faces the camera with a wobble, a mesh turned at random when it comes on, the rewards and tracker of its type and a burst when collected.</summary>
    static ClickCollectCollectable Leaf(string name, ECollectableType type, int points, float time, TrackingInfo tracker = null, bool force = false)
    {
        GameObject burst = Prefab(name + "Burst", p => Add<ParticleSystem>(p));
        return Prefab(name, go =>
        {
            go.layer = kLeafLayer;
            Add<SphereCollider>(go).radius = 0.5f;
            GameObject billboard = Obj(name + "Billboard", go);
            Set(Add<ClickCollectLeafBillboard>(billboard), "m_Type", BillboardComponent.BillboardSetting.FaceCamera);
            GameObject mesh = Obj(name + "Mesh", billboard);
            Renderer renderer = Add<MeshRenderer>(mesh);
            OnEnableRotation spin = Add<OnEnableRotation>(mesh);
            Set(spin, "m_EnableZRotation", true);
            Set(spin, "m_zRotation", new MinMaxCurve { m_Mode = MinMaxCurve.EMode.RandomBetweenTwoConstants, m_ConstantMax = 360f });

            ClickCollectCollectable leaf = Add<ClickCollectCollectable>(go);
            Set(leaf, "m_CollectableType", type);
            Set(leaf, "m_ScoreModifier", Set(Set(new MinigameCollectable.ScoreModifier(), "m_Enabled", points != 0), "m_Points", points));
            Set(leaf, "m_TimeModifier", Set(Set(new MinigameCollectable.TimeModifier(), "m_Enabled", time != 0f), "m_TimeAlteration", time));
            Set(leaf, "m_InvincibilityModifier", new MinigameCollectable.InvincibilityModifier());
            Set(leaf, "m_Action", tracker);
            Set(leaf, "m_ForceDataUpdate", force);
            Set(leaf, "m_FallingSpeed", new MinMaxCurve { m_Mode = MinMaxCurve.EMode.RandomBetweenTwoConstants, m_ConstantMin = 0.8f, m_ConstantMax = 1.2f });
            Set(leaf, "m_RendersToToggle", new[] { renderer });
            Set(leaf, "m_DisableFxOnKill", new Renderer[0]);
            Set(leaf, "m_SpawnParticleSystemInfo", new ParticleSystemInfo());
            Set(leaf, "m_IdleParticleSystemInfo", new ParticleSystemInfo());
            Set(leaf, "m_CollectedParticleSystemInfo", new ParticleSystemInfo { m_ParticleSystemPrefab = burst.GetComponent<ParticleSystem>() });
            Set(leaf, "m_OnCollectedEvent", new UnityEvent());
            Set(leaf, "m_OnResetEvent", new UnityEvent());
        }).GetComponent<ClickCollectCollectable>();
    }

    /// <summary>What the run prints of the game (read from its fields, as a debugger would).</summary>
    static void Watch(ClickCollectBasicWorld game, UISprite bar, TweenColor lowTime, TrackingInfo leaves, TrackingInfo paw)
    {
        const BindingFlags kPrivate = BindingFlags.Instance | BindingFlags.NonPublic;
        FieldInfo timeLeft = typeof(ClickCollectBasicWorld).GetField("m_TimeRemaining", kPrivate);
        FieldInfo lowSource = typeof(ClickCollectBasicWorld).GetField("m_LowTimeAudioSource", kPrivate);
        FieldInfo falling = typeof(ClickCollectBasicWorld).GetField("m_Collectables", kPrivate);
        FieldInfo running = typeof(MiniGameMain<ClickCollectBasicSettings>).GetField("m_bGameRunning", kPrivate);
        float TimeLeft() => (float)timeLeft.GetValue(game);

        // The bonus leaves in play, so that they can be tapped by name.
        WatchValue(() =>
        {
            var bonus = new SortedSet<string>();
            foreach (ClickCollectCollectable leaf in (LinkedList<ClickCollectCollectable>)falling.GetValue(game))
            {
                if (leaf.type != ECollectableType.None && leaf.type != ECollectableType.Special_1 && !leaf.collected)
                {
                    bonus.Add(leaf.name);
                }
            }
            return bonus.Count > 0 ? "Falling: " + string.Join(", ", bonus) : null;
        });
        // Each leaf collected (the game's count of each leaf prefab goes up), with the score and the time left after it.
        FieldInfo perLeaf = typeof(ClickCollectMain<ClickCollectBasicSettings>).GetField("m_PerCollectableScore", kPrivate);
        ClickCollectCollectablesInfo data = game.GetComponent<ClickCollectBasicSettings>().m_CollectableData;
        var names = new Dictionary<int, string>();
        foreach (ClickCollectCollectable prefab in new[] { data.m_BasicCollectable, data.m_BadCollectable, data.m_TimeBonusCollectable, data.m_SlowingCollectable, data.m_LifeSaverCollectable, game.GetComponent<ClickCollectBasicSettings>().pawCollectablePrefab })
        {
            names[prefab.GetInstanceID()] = prefab.name;
        }
        var seen = new Dictionary<int, int>();
        int collected = 0;
        string last = null;
        WatchValue(() =>
        {
            var counts = (Dictionary<int, int>)perLeaf.GetValue(game);
            if (counts == null || counts.Count == 0)
            {
                seen.Clear();
                return last;
            }
            foreach (KeyValuePair<int, int> count in counts)
            {
                seen.TryGetValue(count.Key, out int before);
                if (count.Value > before)
                {
                    seen[count.Key] = count.Value;
                    last = "Collected " + names[count.Key] + " (" + ++collected + "): score " + game.GetScore() + ", time left " + TimeLeft().ToString("0.0");
                }
            }
            return last;
        });
        WatchValue(() => (bool)running.GetValue(game) || TimeLeft() > 0f ? "Time bar " + bar.spriteName : null);
        WatchValue(() => lowTime.enabled ? "Low time warning shows" : null);
        FieldInfo character = typeof(ClickCollectBasicWorld).GetField("m_Character", kPrivate);
        WatchValue(() =>
        {
            MinigameCharacter child = (MinigameCharacter)character.GetValue(game);
            AnimatorStateInfo state = child != null && child.animator.enabled ? child.animator.GetCurrentAnimatorStateInfo(0) : new AnimatorStateInfo();
            return state.IsName("ScaredWalk") ? child.name + " plays ScaredWalk" : state.IsName("Happy") ? child.name + " plays Happy" : null;
        });
        WatchValue(() =>
        {
            AudioSource source = (AudioSource)lowSource.GetValue(game);
            return source != null && source.isPlaying ? "Low time sound playing" : null;
        });
        WatchValue(() =>
        {
            GameObject sounds = GameObject.Find("NGUITools Sound");
            return (bool)running.GetValue(game) && TimeLeft() <= 0f ? "Time out: time-out sound " + (sounds != null && sounds.GetComponent<AudioSource>().isPlaying ? "playing" : "stopped") : null;
        });
        WatchValue(() => PlayerStats.Instance.GetTrackedData(paw).value > 0 ? "Paw tracker " + PlayerStats.Instance.GetTrackedData(paw).value : null);
        WatchValue(() => PlayerStats.Instance.GetTrackedData(leaves).value > 0 ? "Leaves tracker " + PlayerStats.Instance.GetTrackedData(leaves).value : null);
    }
}
