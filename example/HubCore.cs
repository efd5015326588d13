/*
 * Assembles the hub scene in code and returns a HubContext holding its camera, GUI and managers
 * object. Build fits the main camera with input, drag, fade and shake components, sets up the hub
 * camera target with its bear and child markers, then adds the GUI, the tutorial, language and
 * level managers and a looping music source. Pets runs last because it adds the PetManager to
 * hub.Managers. It also fills both animator controllers with their states before Pet builds the
 * prefabs whose models use them.
 */
using UnityEngine;
using static SceneKit;

/// <summary>
/// The hub's core: the main camera with its controllers, the GUI and its first groups, the
/// managers (tutorial, language, music, level) and the pets with their models' animator states.
/// </summary>
public static class HubCore
{
    public static HubContext Build()
    {
        var hub = new HubContext();

        hub.Camera = Obj("Main Camera");
        hub.Camera.tag = "MainCamera";
        Add<Camera>(hub.Camera);
        CameraTargetController cameraController = Add<CameraTargetController>(hub.Camera);
        Add<MobileInput>(hub.Camera);
        Add<DragRotation>(hub.Camera);
        Add<ScreenFade>(hub.Camera);
        Add<Shake>(hub.Camera);
        // The lambda captures cameraController, so the watched text stays null until the
        // controller has a current target and then reads "Camera at " plus that target's name.
        SceneKit.WatchValue(() => cameraController != null && cameraController.CurrentTarget != null ? "Camera at " + cameraController.CurrentTarget.name : null);

        CameraTarget hubTarget = hub.Target("HubTarget", new Vector3(0f, 3f, -8f), new Vector3(15f, 0f, 0f));
        // The two markers mirror each other about x = 0, four units apart at z = -3, and both get
        // 180 as their last argument.
        hubTarget.m_PlayerMarker = HubContext.Marker("BearHubMarker", new Vector3(-2f, 0f, -3f), 180f);
        hubTarget.m_SecondaryPlayerMarker = HubContext.Marker("ChildHubMarker", new Vector3(2f, 0f, -3f), 180f);
        // These fields are named by string, so renaming them in CameraTarget is not caught by the
        // compiler.
        Set(hubTarget, "m_MaxXAngle", 10f);
        Set(hubTarget, "m_MaxYAngle", 5f);

        hub.Gui = Add<GUIController>(Obj("GUI"));
        hub.Gui.m_StartGroupName = "CharacterChooser";
        hub.Group("Roaming");

        hub.Managers = Obj("GameManagers");
        Add<TutorialContext>(hub.Managers);

        LanguageSelector language = Add<LanguageSelector>(hub.Managers);
        // Each language uses its code for the key, the text postfix and the audio postfix alike,
        // so another language needs one more entry with all three set.
        language.m_LanguageKeys = new[]
        {
            new LanguageSelector.C_LanguageKey { Key = "en", LanguageCodePostfix = "en", AudioFilePostfix = "en" },
            new LanguageSelector.C_LanguageKey { Key = "fr", LanguageCodePostfix = "fr", AudioFilePostfix = "fr" },
            new LanguageSelector.C_LanguageKey { Key = "pt", LanguageCodePostfix = "pt", AudioFilePostfix = "pt" },
        };

        PlayerLevel level = Add<PlayerLevel>(hub.Managers);
        level.m_LevelDataFile = Resources.Load<TextAsset>("LevelData");
        level.m_StartLevel = 1;
        level.m_Listeners = new GameObject[0];

        GameObject music = Obj("Music");
        AudioSource musicSource = Add<AudioSource>(music);
        musicSource.clip = Clip("HubMusic", 120f);
        musicSource.loop = true;
        musicSource.playOnAwake = true;
        Add<SourceVolumeController>(music);

        Pets(hub);
        return hub;
    }

    /// <summary>The bear and the two children: prefabs of a Pet with its controller and a model prefab
    /// with the animator; the states the game's code looks up come first.</summary>
    static void Pets(HubContext hub)
    {
        foreach (RuntimeAnimatorController controller in new[] { hub.BearController, hub.ChildController })
        {
            controller.AddState("Idle", 1f, true);
            // Walk carries the condition Speed greater than 0.1, and its events show LeftFoot from
            // 0.2 to 0.4 and RightFoot from 0.7 to 0.9, so each foot is shown for 0.2.
            controller.AddState("Walk", 1f, true).When("Speed", AnimatorConditionMode.Greater, 0.1f)
                .Event(0.2f, "ShowObject", "LeftFoot").Event(0.4f, "HideObject", "LeftFoot").Event(0.7f, "ShowObject", "RightFoot").Event(0.9f, "HideObject", "RightFoot");
            controller.AddState("Sit", 1f, true, typeof(AnimStateBehaviourSitIdle)).When("Sit");
            controller.AddState("Wave", 1.5f, true).When("Wave");
            // This name is the same string Pet gives AmbientInteraction.m_Animations.
            controller.AddState("Idle_LookAround", 2f).When("Idle_LookAround");
        }

        PetManager petManager = Add<PetManager>(hub.Managers);
        petManager.m_SpawnMarker = HubContext.Marker("PetSpawn", new Vector3(0f, 0f, -3f)).gameObject;
        petManager.m_MainPetPrefab = Pet("Bear", hub.BearController, model =>
        {
            // The X curve swings from 0 to 0.05 at a quarter, to -0.05 at three quarters and back
            // to 0 at 1, and m_Looping is set to repeat it.
            var shake = new Shake.C_ShakeInfo { m_Looping = true, m_XCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.25f, 0.05f), new Keyframe(0.75f, -0.05f), new Keyframe(1f, 0f)) };
            Set(Add<CameraShakeEvent>(model), "m_Shake", new System.Collections.Generic.List<Shake.C_ShakeInfo> { shake });
            GameObject body = Obj("BigBear", model);
            Add<SkinnedMeshRenderer>(Obj("Bear_Scarf_Mesh", body));
            Add<SkinnedMeshRenderer>(Obj("Honey_Mesh", body));
            GameObject rig = Obj("BigBear_Rig", model);
            foreach ((string bone, Vector3 at) in new[] { ("BigBear_Head", new Vector3(0f, 1.45f, 0.15f)), ("BigBear_Belly", new Vector3(0f, 0.8f, 0.35f)), ("BigBear_Back", new Vector3(0f, 1.1f, -0.3f)), ("BigBear_Bottom", new Vector3(0f, 0.35f, -0.1f)) })
            {
                Add<SphereCollider>(Obj(bone, rig)).radius = 0.15f;
                // Find looks the child up by name among the rig's direct children, so the bone
                // names must stay distinct for each position to land on its own collider.
                rig.transform.Find(bone).localPosition = at;
            }
        });
        EngineHost.RegisterResource("Scarf_01", Prefab("Scarf_01", go => Add<SkinnedMeshRenderer>(Obj("Scarf", go)).sharedMesh = new Mesh { name = "Scarf_01" }));
    }

    /// <summary>A pet prefab named after its pet, with a model of that animator controller and its idles.</summary>
    public static GameObject Pet(string name, RuntimeAnimatorController animatorController, System.Action<GameObject> buildModel = null)
    {
        return Prefab(name, go =>
        {
            Pet pet = Add<Pet>(go);
            pet.m_PetName = name;
            PetControllerControlledMotion controller = Add<PetControllerControlledMotion>(go);
            controller.m_Acceleration = 1f;
            controller.m_Deceleration = 4f;
            controller.m_GroundSpeed = 1.5f;
            Add<CapsuleCollider>(go).center = new Vector3(0f, 1f, 0f);
            // For "Bear" the model prefab is named "BearModel".
            pet.m_ModelPrefab = Prefab(name + "Model", model =>
            {
                Add<Animator>(model).runtimeAnimatorController = animatorController;
                Add<AmbientInteraction>(model).m_Animations = new[] { "Idle_LookAround" };
                // When buildModel is left at its default of null, the model gets only the Animator
                // and AmbientInteraction from Pet.
                buildModel?.Invoke(model);
            });
        });
    }
}
