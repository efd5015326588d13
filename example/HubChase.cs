/*
 * Builds the chase runner in two halves. On the hub side it names the footstep layer, adds the
 * camera boom and default shake, adds a stumble state to the child controller, and adds wearable
 * slots and footsteps inside each character choice's model prefab. The game itself sits at a
 * distant origin, where RunnerJigsawMain reads a RunnerJigsawSettings filled by Piece, Pickup,
 * Environment, Fog and VO, each of which builds one prefab or asset. Watches then reads the game's
 * private state through reflection to report it. The layer must be named before any Piece puts
 * ground on it, and the pieces must exist before Environment lists them.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using static SceneKit;

/// <summary>
/// The chase runner: its hub object ("Minigame_Chase", locked until its challenge is done) and,
/// away from the hub, the game (RunnerJigsawMain with its settings and world). Its track pieces are
/// prefabs with their paths, connections and ground on the "Footstep" layer: the start, the
/// forest's and the meadow's pieces, the transitions between the two, and the home end piece with
/// its door. The environments hold their pieces, hazards, ambience, fog, fog particles and voice
/// lines; the collectables are an acorn (score), honey (invincibility) and a stopwatch (time). The
/// chaser is a bear model with its scarf slot; the children's models get their wearable slots and
/// footsteps; the camera gets its boom and a default shake. The game's labels, mistake pips and
/// dialogue box show while it runs. The run prints the lanes, what is taken, the mistakes and
/// stumbles, the environments and their ambience, the camera's shake, the state of the run, the
/// door, the time run and the closing fade.
/// </summary>
public static class HubChase
{
    public const string kName = "Minigame_Chase";
    /// <summary>
    /// Every track piece's ground goes on layer 9, which Build names Footstep before making any
    /// piece.
    /// </summary>
    public const int kFootstepLayer = 9;

    public static void Build(HubContext hub)
    {
        LayerMask.SetLayerName(kFootstepLayer, "Footstep");
        Add<CameraBoom>(hub.Camera);
        // The shake's x curve rises to 0.3, swings to -0.3 and settles back to 0 over 0.3 seconds.
        hub.Camera.GetComponent<Shake>().m_DefaultShake.m_XCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.1f, 0.3f), new Keyframe(0.2f, -0.3f), new Keyframe(0.3f, 0f));
        // Stumble lasts 0.8 seconds, is entered on the Stumble parameter and returns to Walk;
        // Watches checks for this same state name.
        hub.ChildController.AddState("Stumble", 0.8f).When("Stumble").Then("Walk");
        foreach (CharacterChooser.CharacterChoice choice in hub.Managers.GetComponent<CharacterChooser>().m_Choices)
        {
            // The model prefab itself is edited rather than a scene copy, so every runner spawned
            // from this choice carries the slots.
            GameObject model = choice.m_CharacterPrefab.GetComponent<Pet>().m_ModelPrefab;
            // InPrefab runs the lambda immediately, so the captured choice and model are still the
            // current iteration's.
            InPrefab(() =>
            {
                Add<SkinnedMeshRenderer>(Obj(choice.m_Name + "_Hat_Mesh", model));
                Add<SkinnedMeshRenderer>(Obj(choice.m_Name + "_Accessories_Mesh", model));
                Footsteps(model);
            });
        }

        GameObject go = Obj("Chase");
        // Placing the game at x -100 keeps its track and objects apart from the hub around the
        // origin.
        go.transform.position = new Vector3(-100f, 0f, 0f);
        RunnerJigsawSettings settings = Add<RunnerJigsawSettings>(go);
        RunnerWorld world = Add<RunnerWorld>(Obj("ChaseWorld", go));
        // The track root is created inactive.
        world.m_WorldObject = Obj("ChaseTrack", world.gameObject, false);
        world.m_FogSettings = new FogController.FogSettings();
        RunnerJigsawMain chase = Add<RunnerJigsawMain>(go);

        // The pattern files run Easy then Hard, and each counts as finished after one pattern.
        Set(settings, "m_Patterns", new PatternDifficultyCollection { m_Collection = new[]
        {
            new PatternDifficultyInfo { m_FileName = "ChasePatterns/Easy", m_PatternsToComplete = 1 },
            new PatternDifficultyInfo { m_FileName = "ChasePatterns/Hard", m_PatternsToComplete = 1 },
        } });
        Set(settings, "m_CollectableSpacing", 5f);
        Set(settings, "m_AllowableMistakeCount", 3);
        Set(settings, "m_SwipeAudio", HubContext.Sound("Swipe", 0.2f));
        // Both flags are set, so the environment changes on its 10-second timer and also after a
        // mistake.
        Set(settings, "m_EnvironmentChangeConditionals", RunnerJigsawSettings.EEnvironmentChangeConditional.Timer | RunnerJigsawSettings.EEnvironmentChangeConditional.OnMistake);
        Set(settings, "m_TimePerEnvironment", 10f);
        Set(settings, "m_TimeTillMaxSpeed", 60f);
        // The speed multiplier rises linearly from 1 to 1.5 across the curve's 0 to 1 range; the
        // 60 seconds to maximum speed are set on the line above.
        Set(settings, "m_SpeedMultiplierCurve", AnimationCurve.Linear(0f, 1f, 1f, 1.5f));
        // The negative distance places the chaser behind its target.
        Set(settings, "m_ChaserDistanceFromTarget", -6f);
        Set(settings, "m_CameraBoomSettings", new CameraBoom.Settings { m_Height = 2.5f, m_DistanceFromTarget = 7f, m_CameraRotationSpeed = 180f, m_TargetOffset = Vector3.up });
        Set(settings, "m_RushHomeTime", 40f);
        Set(settings, "m_OnGameEndedAudio", HubContext.Sound("HomeSafe"));
        settings.m_StumbleAudio = HubContext.Sound("Stumble", 0.5f);
        settings.m_ChaserObstacleCrashAudio = HubContext.Sound("BearCrash", 0.5f);
        settings.m_StartVO = VO("VO_RunHome");
        settings.m_StartFriendlyVO = VO("VO_ComeOn");
        settings.m_MyFriendVO = VO("VO_MyFriend");
        // Each scoring pickup enables one modifier and sets its value: the acorn gives 10 points,
        // honey gives 5 seconds of invincibility, and the stopwatch alters time by -3.
        settings.m_CollectableData = new[]
        {
            new RunnerJigsawSettings.C_CollectableData { m_Collectable = Pickup("Acorn", ECollectableType.Special_2, "m_ScoreModifier", "m_Points", 10) },
            new RunnerJigsawSettings.C_CollectableData { m_Collectable = Pickup("Honey", ECollectableType.Special_3, "m_InvincibilityModifier", "m_Duration", 5f) },
            new RunnerJigsawSettings.C_CollectableData { m_Collectable = Pickup("Stopwatch", ECollectableType.Special_4, "m_TimeModifier", "m_TimeAlteration", -3f) },
        };

        // The track: a straight start, each environment's pieces and hazards, the transitions.
        Set(settings, "m_StartingPiece", Piece<RunnerJigsawPiece>("StartPiece", new Vector3(0f, 0f, 20f)));
        // The bend's end at (3, 0, 20) moves the path 3 units sideways over 20 units ahead; every
        // other piece ends straight ahead at (0, 0, 20).
        var forest = new[] { Piece<RunnerJigsawPiece>("ForestStraight", new Vector3(0f, 0f, 20f)), Piece<RunnerJigsawPiece>("ForestBend", new Vector3(3f, 0f, 20f)) };
        var meadow = new[] { Piece<RunnerJigsawPiece>("MeadowStraight", new Vector3(0f, 0f, 20f)) };
        // One ambience asset is made per environment type, so a type's regular environment and the
        // transition leaving it share the same asset.
        var ambience = new Dictionary<EEnvironment, EnvironmentAmbience>();
        foreach (EEnvironment type in new[] { EEnvironment.Forest, EEnvironment.Meadow })
        {
            ambience[type] = HubContext.Asset<EnvironmentAmbience>(type + "Ambience");
            // The ambience sound is set to loop, and Set returns its target, so the looping sound
            // is what m_Ambience receives.
            ambience[type].m_Ambience = Set(HubContext.Sound(type + "Ambience", 10f), "m_Loop", true);
        }
        // The hazards are Special_1 pickups with no modifier; the transitions have none. A
        // transition takes its source type's ambience, so ForestToMeadow, built with type Forest,
        // uses the forest ambience.
        Set(settings, "m_Environments", new[]
        {
            Environment(ambience, EEnvironment.Forest, false, EEnvironment.Forest, forest, Pickup("Log", ECollectableType.Special_1, null, null, null)),
            Environment(ambience, EEnvironment.Meadow, false, EEnvironment.Meadow, meadow, Pickup("Puddle", ECollectableType.Special_1, null, null, null)),
            Environment(ambience, EEnvironment.Forest, true, EEnvironment.Meadow, new[] { Piece<RunnerJigsawPiece>("ForestToMeadow", new Vector3(0f, 0f, 20f)) }),
            Environment(ambience, EEnvironment.Meadow, true, EEnvironment.Forest, new[] { Piece<RunnerJigsawPiece>("MeadowToForest", new Vector3(0f, 0f, 20f)) }),
        });
        // There is one fog entry per environment type, each with its own particle object under the
        // game root.
        settings.m_FogSettings = new List<RunnerJigsawSettings.C_EnvironmentFog> { Fog(EEnvironment.Forest, "ForestLeaves", new Color(0.4f, 0.6f, 0.4f), go), Fog(EEnvironment.Meadow, "MeadowPollen", new Color(1f, 0.95f, 0.7f), go) };

        // Home: the chaser stops halfway, the door slams shut as the child runs in.
        Set(settings, "m_EndPiece", Piece<RunnerJigsawEndPiece>("HomeEndPiece", new Vector3(0f, 0f, 20f), end =>
        {
            // Over 4 seconds, the camera curve goes from 0.3 to 0.6 and the height curve goes from
            // 3 to 2.
            end.m_CameraAnimation = AnimationCurve.Linear(0f, 0.3f, 4f, 0.6f);
            end.m_CameraHeightAnimation = AnimationCurve.Linear(0f, 3f, 4f, 2f);
            // The bear's end point at 0.5 comes before the door slam at 0.7, so the chaser has
            // stopped before the door shuts.
            Set(end, "m_BearEndPoint", 0.5f);
            Set(end, "m_DoorSlamPoint", 0.7f);
            Set(end, "m_DoorSlamShake", new Shake.C_ShakeInfo { m_YCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.1f, 0.4f), new Keyframe(0.3f, 0f)) });
            Set(end, "m_DoorSlamAudio", HubContext.Sound("DoorSlam", 0.5f));
            GameObject door = Obj("HomeDoor", end.gameObject);
            // The door stands 18 units into the piece, short of the end connection at 20.
            door.transform.localPosition = new Vector3(0f, 0f, 18f);
            Animation doorAnimation = Add<Animation>(door);
            // The clip lasts 0.5 seconds, plays once, and is added under the same name it was
            // created with.
            doorAnimation.clip = AnimationClip.Create("Door_Slam", 0.5f, WrapMode.Once);
            doorAnimation.AddClip(doorAnimation.clip, "Door_Slam");
            Set(end, "m_DoorAnimation", doorAnimation);
        }));

        // The runners: the child's model comes from the chosen pet; the bear chases in its scarf.
        Set(chase, "m_PlayerPrefab", Prefab("ChaseChild", c => Add<Animator>(c).runtimeAnimatorController = hub.ChildController).transform);
        Set(chase, "m_ChaserPrefab", Prefab("ChaseBear", c =>
        {
            Add<Animator>(c).runtimeAnimatorController = hub.BearController;
            // The scarf slot is nested under BigBear, at the path BigBear/Bear_Scarf_Mesh.
            Add<SkinnedMeshRenderer>(Obj("Bear_Scarf_Mesh", Obj("BigBear", c)));
            Footsteps(c);
        }).transform);

        CameraTarget inspect = hub.Target("ChaseTarget", new Vector3(3f, 2f, -1f), new Vector3(10f, 0f, 0f));
        // The hub object stands at (3, 0, 4) and is viewed through the inspect target placed at
        // (3, 2, -1).
        HubMinigames.Groups groups = HubMinigames.Minigame(hub, chase, kName, new Vector3(3f, 0f, 4f), inspect);
        // This sets the chase interaction type as the hub object's locked challenge type.
        groups.Info.GetComponent<OTS_SetGUIGroupAndCameraTarget>().m_LockedChallengeType = ChallengeManager.InteractionType.Chase;
        // Transform.Find returns null when no child has that name, so the ChallengeLockedPanel
        // must already exist under the GUI before this runs.
        HubContext.Button("BackButton", hub.Gui.transform.Find("ChallengeLockedPanel").gameObject, groups.Info.gameObject);
        chase.m_Music = Clip("ChaseMusic", 60f);
        // A run home ends the day: the children are chosen again.
        Set(chase, "m_ReturnCameraTarget", hub.Targets["ChooserTarget"]);
        // Ending on the CharacterChooser GUI with the chooser camera target sends the player back
        // to the character choice.
        chase.m_ReturnGUI = "CharacterChooser";
        Set(chase, "m_TimePlayedTracker", Resources.Load<TrackingInfo>("Trackers/ChaseTimePlayed"));
        Set(chase, "m_RushHomeCompleteTracker", Resources.Load<TrackingInfo>("Trackers/RushHomeComplete"));

        // The game's labels (also at game over), its mistake pips with the lock that invincibility
        // shows, the multiplier and the dialogue box.
        GameObject labels = Obj("ChaseLabels", hub.Gui.gameObject);
        // The labels belong to both the game group and the game-over group, so the time and best
        // time stay visible once the run ends.
        hub.GroupObjects(kName + "Game").Add(labels);
        hub.GroupObjects(kName + "GameOver").Add(labels);
        UILabel timeLabel = Add<UILabel>(Obj("ChaseTimeLabel", labels));
        Set(chase, "_timeLabel", timeLabel);
        Set(chase, "_bestTimeLabel", Add<UILabel>(Obj("ChaseBestTimeLabel", labels)));
        PipBarPanel pips = Add<PipBarPanel>(Obj("ChaseMistakePips", groups.Game));
        // Three pips of each kind, matching the three allowable mistakes set in the settings.
        var active = new GameObject[3];
        var inactive = new GameObject[3];
        for (int i = 0; i < 3; ++i)
        {
            active[i] = Obj("MistakePip" + i, pips.gameObject);
            inactive[i] = Obj("EmptyPip" + i, pips.gameObject);
        }
        Set(pips, "m_ActivePips", active);
        Set(pips, "m_InactivePips", inactive);
        // The one lock object serves as both the pip bar's locked marker and the game's pip lock,
        // and it is watched.
        GameObject pipLock = Watch(Obj("ChasePipLock", pips.gameObject));
        Set(pips, "m_LockedPipGameObject", pipLock.transform);
        Set(chase, "m_MistakeSlider", pips);
        Set(chase, "m_PipLockGameObject", pipLock);
        Set(chase, "m_PipLockTimeRemaining", Add<UILabel>(Obj("ChasePipLockLabel", pipLock)));
        // The multiplier panel is created inactive.
        GameObject multiplier = Obj("ChaseMultiplier", groups.Game, false);
        Add<UILabel>(Obj("ChaseMultiplierLabel", multiplier));
        Set(chase, "m_MultiplierPanel", multiplier);
        DialoguePlayer dialogue = HubContext.Dialogue("ChaseDialogue", groups.Game);
        dialogue.m_Portrait = Add<UISprite>(Obj("ChaseDialoguePortrait", dialogue.gameObject));
        // The box is deactivated after setup; the dialogue watch reports only while it is active
        // in the hierarchy.
        dialogue.gameObject.SetActive(false);
        Set(chase, "m_DialogBox", dialogue);

        // The Shake passed here is the camera's, the same component whose default shake was set at
        // the start of Build.
        Watches(go, chase, groups, timeLabel, dialogue, hub.Camera.GetComponent<Shake>());
    }

    /// <summary>What the run prints of the chase.</summary>
    static void Watches(GameObject go, RunnerJigsawMain chase, HubMinigames.Groups groups, UILabel timeLabel, DialoguePlayer dialogue, Shake shake)
    {
        // Private instance fields are read through reflection. m_Runner is looked up on the
        // generic base type because GetField does not return private fields declared in a base
        // class.
        const BindingFlags kPrivate = BindingFlags.Instance | BindingFlags.NonPublic;
        FieldInfo runnerField = typeof(RunnerMiniGameBase<RunnerJigsawSettings, RunnerCharacter>).GetField("m_Runner", kPrivate);
        FieldInfo stateField = typeof(RunnerJigsawMain).GetField("m_GameState", kPrivate);
        FieldInfo environmentField = typeof(RunnerJigsawMain).GetField("m_CurrentEnvironment", kPrivate);
        // Returns null outside the game or before a runner exists; while the runner is switching
        // lanes, it adds the animator's Direction float.
        WatchValue(() =>
        {
            var runner = (RunnerCharacter)runnerField.GetValue(chase);
            return !chase.IsActive || runner == null ? null : runner.switchingLanes
                ? "Chase switching to lane " + chase.runnerLane + ", Direction " + runner.animator.GetFloat("Direction")
                : "Chase runs in lane " + chase.runnerLane;
        });
        // The mistake count is reported for as long as the game is active, including when it is 0.
        WatchValue(() => chase.IsActive ? "Chase mistakes " + chase.mistakeCount : null);
        WatchValue(() => chase.isInvincible ? "Chase invincible" : null);
        WatchValue(() => chase.IsActive ? "Chase state " + stateField.GetValue(chase) : null);
        // The environment is reported only once the game holds one; the field is read twice, once
        // for the null test and once for the cast.
        WatchValue(() => chase.IsActive && environmentField.GetValue(chase) != null ? "Chase environment " + ((RunnerJigsawSettings.EnvironmentInfo)environmentField.GetValue(chase)).type : null);
        WatchValue(() => dialogue.gameObject.activeInHierarchy ? "Chase dialogue: " + dialogue.m_Label.text : null);
        // The set remembers collected pickups so each one is reported once per collection. A
        // pickup seen uncollected again is removed from the set and can be reported anew, and
        // hazards (Special_1) are skipped.
        var taken = new HashSet<RunnerJigsawCollectable>();
        WatchValue(() =>
        {
            string took = null;
            // FindObjectsOfType scans the whole scene on every evaluation and returns only active
            // objects.
            foreach (RunnerJigsawCollectable c in UnityEngine.Object.FindObjectsOfType<RunnerJigsawCollectable>())
            {
                if (!c.collected)
                {
                    taken.Remove(c);
                }
                else if (c.type != ECollectableType.Special_1 && taken.Add(c))
                {
                    // Names in one pass join into one line; for example, an acorn and then honey
                    // give "Chase took Acorn, Honey" once the "(Clone)" suffixes are stripped.
                    took = (took == null ? "Chase took " : took + ", ") + c.name.Replace("(Clone)", "");
                }
            }
            return took;
        });
        WatchValue(() =>
        {
            var worn = new List<string>();
            // Every runner under the game root is checked, and slots with no shared mesh are
            // skipped, so only worn items are listed.
            foreach (RunnerCharacter c in go.GetComponentsInChildren<RunnerCharacter>())
            {
                foreach (SkinnedMeshRenderer r in c.GetComponentsInChildren<SkinnedMeshRenderer>())
                {
                    if (r.sharedMesh != null)
                    {
                        worn.Add(c.name.Replace("(Clone)", "") + " wears " + r.sharedMesh.name);
                    }
                }
            }
            return worn.Count > 0 ? string.Join(", ", worn) : null;
        });
        WatchValue(() =>
        {
            // Only the first stumbling runner is reported, judged by the state on animator layer
            // 0.
            foreach (RunnerCharacter c in go.GetComponentsInChildren<RunnerCharacter>())
            {
                if (c.animator.GetCurrentAnimatorStateInfo(0).IsName("Stumble"))
                {
                    return c.name.Replace("(Clone)", "") + " stumbles";
                }
            }
            return null;
        });
        WatchValue(() =>
        {
            // GameObject.Find returns null while no active HomeDoor exists, and the watch then
            // reports nothing.
            GameObject door = GameObject.Find("HomeDoor");
            return door != null && door.GetComponent<Animation>().isPlaying ? "Home door shuts" : null;
        });
        WatchValue(() =>
        {
            GameObject sounds = GameObject.Find("NGUITools Sound");
            var ambience = new List<string>();
            // Looping, playing sources on the NGUITools Sound object count as ambience; outside
            // the game an empty array is iterated, so nothing is listed.
            foreach (AudioSource source in sounds != null && chase.IsActive ? sounds.GetComponents<AudioSource>() : new AudioSource[0])
            {
                if (source.loop && source.isPlaying)
                {
                    ambience.Add(source.clip.name);
                }
            }
            return ambience.Count > 0 ? "Chase ambience " + string.Join(", ", ambience) : null;
        });
        FieldInfo playing = typeof(Shake).GetField("m_bPlaying", kPrivate);
        // The shake's private playing flag is read on every evaluation.
        WatchValue(() => (bool)playing.GetValue(shake) ? "Camera shakes" : null);
        ScreenFade fade = shake.GetComponent<ScreenFade>();
        FieldInfo fadeState = typeof(ScreenFade).GetField("m_FadeState", kPrivate);
        // The closing flag latches. It turns on when a fade runs during the game and stays on
        // after the game ends until the fade state returns to None, so the closing fade is
        // followed to its end. A fade that starts outside the game is never reported.
        bool closing = false;
        WatchValue(() =>
        {
            object state = fadeState.GetValue(fade);
            closing = (ScreenFade.eFadeState)state != ScreenFade.eFadeState.None && (closing || chase.IsActive);
            return closing ? "Screen fade " + state : null;
        });
        // This is reported once the game-over group is active, pairing the label's time with the
        // info object's best time formatted by LucidStaticUtils.
        WatchValue(() => groups.GameOver.activeInHierarchy ? "Chase time " + timeLabel.text + ", best " + LucidStaticUtils.FormatTimeToString(groups.Info.BestTimePlayed) : null);
    }

    /// <summary>Adds to prefabs outside the scene.</summary>
    public static void InPrefab(Action build)
    {
        // The previous mode is saved and restored in finally, so nested calls keep the outer mode
        // and an exception in build still restores it.
        bool prefabMode = EngineHost.PrefabMode;
        EngineHost.PrefabMode = true;
        try
        {
            build();
        }
        finally
        {
            EngineHost.PrefabMode = prefabMode;
        }
    }

    /// <summary>A model's footsteps on the forest and the meadow (on its "Footsteps" object).</summary>
    public static void Footsteps(GameObject model)
    {
        // There is one effect per surface; for example, Forest gets the ForestDust particle
        // prefab, 3 particles per step and the ForestStep sound.
        var effects = new List<FootstepEffect>();
        foreach (EEnvironment surface in new[] { EEnvironment.Forest, EEnvironment.Meadow })
        {
            effects.Add(new FootstepEffect
            {
                Environment = surface,
                ParticlesPrefab = Prefab(surface + "Dust", p => Add<ParticleSystem>(p)).GetComponent<ParticleSystem>(),
                ParticleEmitCount = 3,
                Sfx = HubContext.Sound(surface + "Step", 0.2f),
            });
        }
        // The controller lives on a child named Footsteps under the model, not on the model
        // itself.
        Set(Add<CharacterFootstepController>(Obj("Footsteps", model)), "m_SurfaceEffects", effects.ToArray());
    }

    /// <summary>A track piece whose path runs ahead from its start to its end connection (bending to the end's x), with its ground (a
    /// path raised a little above the world).</summary>
    static T Piece<T>(string name, Vector3 end, Action<T> build = null) where T : RunnerJigsawPiece
    {
        return Prefab(name, go =>
        {
            T piece = Add<T>(go);
            Set(piece, "m_StartConnection", Obj("Start", go).transform);
            Transform endConnection = Obj("End", go).transform;
            endConnection.localPosition = end;
            Set(piece, "m_EndConnection", endConnection);
            var curve = new Bezier2D();
            // The control points sit at one third and two thirds of the length. For an end at (3,
            // 0, 20) they are (0, 0, 6.67) and (3, 0, 13.33), so the path leaves straight ahead
            // and arrives heading straight ahead.
            curve.SetPoints(Vector3.zero, new Vector3(0f, 0f, end.z / 3f), new Vector3(end.x, 0f, end.z * 2f / 3f), end);
            Set(piece, "m_Curve", curve);
            GameObject ground = Obj("Ground", go);
            ground.layer = kFootstepLayer;
            // The ground is centred between the start and end and lowered 0.3. For an end at (3,
            // 0, 20), the centre is (1.5, -0.3, 10) and the size is (13, 1, 20): 5 spare units
            // each side, with the box top at y 0.2.
            var centre = new Vector3(end.x / 2f, -0.3f, end.z / 2f);
            var size = new Vector3(Mathf.Abs(end.x) + 10f, 1f, end.z);
            BoxCollider box = Add<BoxCollider>(ground);
            box.center = centre;
            box.size = size;
            // The renderer's bounds match the collider box exactly.
            Add<MeshRenderer>(ground).localBounds = new Bounds(centre, size);
            // The caller's extra setup runs last, after the connections, curve and ground are in
            // place.
            build?.Invoke(piece);
        }).GetComponent<T>();
    }

    /// <summary>A collectable prefab of the type; its one enabled modifier's field takes the value (none for a hazard).</summary>
    static RunnerJigsawCollectable Pickup(string name, ECollectableType type, string modifier, string field, object value)
    {
        return Prefab(name, go =>
        {
            RunnerJigsawCollectable c = Add<RunnerJigsawCollectable>(go);
            Set(c, "m_CollectableType", type);
            Set(c, "m_RendersToToggle", new Renderer[] { Add<MeshRenderer>(go) });
            Set(c, "m_DisableFxOnKill", new Renderer[0]);
            Set(c, "m_SpawnParticleSystemInfo", new ParticleSystemInfo());
            Set(c, "m_IdleParticleSystemInfo", new ParticleSystemInfo());
            Set(c, "m_CollectedParticleSystemInfo", new ParticleSystemInfo());
            Set(c, "m_OnCollectedEvent", new UnityEvent());
            Set(c, "m_OnResetEvent", new UnityEvent());
            // All three modifiers are assigned to every pickup so none is left unset; only the
            // named modifier is then enabled.
            var modifiers = new Dictionary<string, MinigameCollectable.Modifier>
            {
                { "m_ScoreModifier", new MinigameCollectable.ScoreModifier() },
                { "m_InvincibilityModifier", new MinigameCollectable.InvincibilityModifier() },
                { "m_TimeModifier", new MinigameCollectable.TimeModifier() },
            };
            foreach (KeyValuePair<string, MinigameCollectable.Modifier> m in modifiers)
            {
                Set(c, m.Key, m.Value);
            }
            if (modifier != null)
            {
                // Set returns its target, so the enabled modifier then receives the value in the
                // named field. The modifier name must be one of the three dictionary keys, and a
                // null name leaves all three disabled.
                Set(Set(modifiers[modifier], "m_Enabled", true), field, value);
            }
            // The collect sound is named after the pickup, for example AcornSound.
            Set(c, "m_OnCollectClips", HubContext.Sound(name + "Sound", 0.3f));
        }).GetComponent<RunnerJigsawCollectable>();
    }

    /// <summary>An environment of the pieces and hazards, with the ambience of its type (a transition's fades out as the
    /// next environment's fades in) and the voice line as the camera reaches it.</summary>
    static RunnerJigsawSettings.EnvironmentInfo Environment(Dictionary<EEnvironment, EnvironmentAmbience> ambience, EEnvironment type, bool transition, EEnvironment to, RunnerJigsawPiece[] pieces, params PoolComponent[] hazards)
    {
        // A regular environment is named by its type (Forest) and a transition by both ends
        // (ForestToMeadow); this name picks the asset and, for regular environments, the voice
        // line VO_Forest.
        string name = transition ? type + "To" + to : type.ToString();
        RunnerEnvironment environment = HubContext.Asset<RunnerEnvironment>(name);
        Set(environment, "m_LaneSegments", pieces);
        // The environment's own collectable list is empty; the hazards go into the dodge obstacles
        // instead.
        Set(environment, "m_Collectables", new PoolComponent[0]);
        Set(environment, "m_DodgeObstacles", hazards);
        // The dictionary indexer throws if the type has no ambience, so both types must have been
        // filled in Build.
        Set(environment, "m_AudioAmbience", ambience[type]);
        // Transitions carry no voice line.
        var info = new RunnerJigsawSettings.EnvironmentInfo { m_TransitionVO = transition ? null : VO("VO_" + name) };
        Set(info, "m_Type", type);
        Set(info, "m_IsTransition", transition);
        Set(info, "m_TransitionType", to);
        Set(info, "m_Environment", environment);
        return info;
    }

    /// <summary>
    /// Each fog blends in over 2 seconds at intensity 0.5, starting at 20 and spanning 60; its
    /// particle object starts inactive and is watched.
    /// </summary>
    static RunnerJigsawSettings.C_EnvironmentFog Fog(EEnvironment type, string particles, Color colour, GameObject parent)
    {
        return new RunnerJigsawSettings.C_EnvironmentFog
        {
            m_Environment = type,
            m_FogSettings = new FogController.FogSettings { m_Colour = colour, m_Intensity = 0.5f, m_Start = 20f, m_Distance = 60f },
            m_BlendTime = 2f,
            m_ParticleSystem = Add<ParticleSystem>(Watch(Obj(particles, parent, false))),
        };
    }

    /// <summary>A voice line in each child's voice.</summary>
    static C_VOGroup VO(string name)
    {
        CharacterAudioOptionAsset line = HubContext.Asset<CharacterAudioOptionAsset>(name);
        // The sounds list the first child and then the second, the same order as HubChooser's
        // names and their m_CharacterAudioIdx values.
        Set(line, "m_Characters", new[] { HubContext.Sound(name + "_Max", 1.5f), HubContext.Sound(name + "_Rosie", 1.5f) });
        return new C_VOGroup { m_Lines = new[] { line } };
    }
}
