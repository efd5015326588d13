using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using static SceneKit;

/// <summary>
/// The orbit runner: its hub object ("Minigame_Runner") and, away from the hub, the game
/// (RunnerMain with its settings, the pet, the turning world and particles), its camera target
/// and the bear model whose legacy animation holds the intro, run, jump, land, lean and crash
/// clips; the collectables are prefabs (reward, high reward, obstacles to dodge and to jump). The
/// game's labels (time, best time, high score) show in the game and at game over. The run prints
/// the clip the bear plays and the white fade; the game's own log prints the pattern rows.
/// </summary>
public static class HubRunner
{
    public const string kName = "Minigame_Runner";

    public static void Build(HubContext hub)
    {
        GameObject go = Obj("Runner");
        go.transform.position = new Vector3(40f, 0f, 0f);
        RunnerSettings settings = Add<RunnerSettings>(go);
        Add<ParticleSystem>(Obj("RunnerParticles", go));
        RunnerPet pet = Add<RunnerPet>(Obj("RunnerPet", go));
        Add<ParticleSystem>(Obj("RunnerCrashParticles", pet.gameObject));
        RunnerWorld world = Add<RunnerWorld>(Obj("RunnerWorld", go));
        world.m_WorldObject = Obj("RunnerDrum", world.gameObject, false);
        world.m_FogSettings = new FogController.FogSettings();
        Add<CameraShake>(go);
        RunnerMain runner = Add<RunnerMain>(go);
        runner.enabled = false;

        settings.m_XMLFileName = "RunnerPatterns";
        settings.m_StartSpeed = 30f;
        settings.m_SpeedIncreaseMax = 10f;
        settings.m_SpeedIncreaseCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        settings.m_StartSpawnDensity = 1f;
        settings.m_SpawnDensityIncreaseMax = 1f;
        settings.m_SpawnDensityCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        settings.m_SwitchLaneAudioClip = Clip("SwitchLane", 0.2f);
        settings.m_JumpAudioClip = Clip("Jump", 0.3f);
        settings.m_CollectablePrefab = Prefab("RunnerCollectable", c => Add<RunnerCollectable>(c)).GetComponent<RunnerCollectable>();
        settings.m_RewardPrefab = Collectable("Acorn");
        settings.m_RewardCollectables = new List<GameObject> { settings.m_RewardPrefab };
        settings.m_HighRewardCollectables = new List<GameObject> { Collectable("Honey") };
        settings.m_DodgeObstacles = new List<GameObject> { Collectable("Rock") };
        settings.m_JumpObstacles = new List<GameObject> { Collectable("Log") };

        // The bear model, its clips as the missing art holds them.
        GameObject model = Obj("RunnerBear", go);
        Animation animation = Add<Animation>(model);
        Obj("Bear_Head", model);
        pet.m_PetPrefab = model;
        pet.m_IntroAnim = AnimClip(animation, "Bear_Intro", 4f, WrapMode.Once);
        pet.m_CanterRunAnim = AnimClip(animation, "Bear_Run", 0.6f, WrapMode.Loop);
        pet.m_CanterJumpAnim = AnimClip(animation, "Bear_Jump", 0.5f, WrapMode.Loop);
        pet.m_CanterJumpLandAnim = AnimClip(animation, "Bear_Land", 0.5f, WrapMode.Once);
        pet.m_CanterLeanLeftAnim = AnimClip(animation, "Bear_LeanLeft", 0.6f, WrapMode.Loop);
        pet.m_CanterLeanRightAnim = AnimClip(animation, "Bear_LeanRight", 0.6f, WrapMode.Loop);
        pet.m_CrashAnims = new List<AnimationClip> { AnimClip(animation, "Bear_Crash", 1.5f, WrapMode.Once) };
        pet.m_LeanCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f));
        pet.m_JumpTiltCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 0.3f), new Keyframe(1f, 0f));
        pet.m_PetParticlesBoneName = "Bear_Head";
        pet.m_FootStepSound = Clip("Footstep", 0.2f);
        pet.m_LandJumpSound = Clip("Land", 0.3f);

        runner.m_Music = Clip("RunnerMusic", 60f);
        runner.m_FadeStartAudio = Clip("Whoosh", 1f);
        runner.m_MainCameraTarget = hub.Target("RunnerTarget", new Vector3(40f, 8f, -20f), new Vector3(20f, 0f, 0f));
        CameraTarget inspect = hub.Target("RunnerInspectTarget", new Vector3(7f, 2f, 3f), new Vector3(10f, 0f, 0f));
        HubMinigames.Groups groups = HubMinigames.Minigame(hub, runner, kName, new Vector3(7f, 0f, 8f), inspect);

        // The game's labels, shown while running and at game over.
        GameObject labels = Obj("RunnerLabels", hub.Gui.gameObject);
        hub.GroupObjects(kName + "Game").Add(labels);
        hub.GroupObjects(kName + "GameOver").Add(labels);
        runner.m_TimeLabel = Add<UILabel>(Obj("RunnerTimeLabel", labels));
        runner.m_BestTimeLabel = Add<UILabel>(Obj("RunnerBestTimeLabel", labels));
        runner.m_HighScoreLabel = Add<UILabel>(Obj("RunnerHighScoreLabel", labels));
        runner.m_HighScoreMarker = Obj("RunnerNewHighScore", labels, false);

        WatchValue(() => Playing(animation, model.name, pet));
        FieldInfo fade = typeof(RunnerMain).GetField("m_FadeState", BindingFlags.Instance | BindingFlags.NonPublic);
        bool faded = false;
        WatchValue(() =>
        {
            var state = (RunnerMain.eFadeState)fade.GetValue(runner);
            faded |= state != RunnerMain.eFadeState.None;
            return faded ? "White fade " + state : null;
        });
        CustomLog.Instance.m_LogEnabled = true;
    }

    /// <summary>A collectable prefab with its settings; hidden when collected, with a sound.</summary>
    static GameObject Collectable(string name)
    {
        return Prefab(name, c =>
        {
            Add<MeshRenderer>(c);
            RunnerCollectableSettings s = Add<RunnerCollectableSettings>(c);
            s.m_OnCollectedHideMesh = true;
            s.m_OnCollectedAudioClip = Clip(name + "Sound", 0.3f);
        });
    }

    static AnimationClip AnimClip(Animation animation, string name, float length, WrapMode wrap)
    {
        AnimationClip clip = AnimationClip.Create(name, length, wrap);
        animation.AddClip(clip, name);
        return clip;
    }

    /// <summary>"RunnerBear plays X": the clip on top (a crash, a landing, a jump, the intro, the run).</summary>
    static string Playing(Animation animation, string model, RunnerPet pet)
    {
        foreach (AnimationClip clip in new[] { pet.m_CrashAnims[0], pet.m_CanterJumpLandAnim, pet.m_CanterJumpAnim, pet.m_IntroAnim, pet.m_CanterRunAnim })
        {
            if (animation.IsPlaying(clip.name))
            {
                return model + " plays " + clip.name;
            }
        }
        return null;
    }
}
