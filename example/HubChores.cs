/*
 * Builds the three chores (bath, comb and bee-swatting) through the shared Chore helper. The
 * helper creates each chore's main object at a distant area, a hub object that opens its inspect
 * group, and the chore's GUI groups and buttons. Each chore then fills in its own stages, tools,
 * effects and sounds. Build registers each main object with the camera's MobileInput and adds the
 * award feed and happiness bar. It also gives the bear's controller the triggers and states that
 * the chores' animations name. Watches report step and stage completion, the bees, the honey face,
 * poses, awards, level and happiness.
 */
using System.Collections.Generic;
using UnityEngine;
using static SceneKit;

/// <summary>
/// The chores: each chore object in the hub (its inspect view and group with the use and back
/// buttons), its main object on a chore area with the camera target and the bear's marker, its
/// tools, effects and sounds, its GUI group with the tool widgets and the chore's back button; the
/// groups the chores share, the award feed, the happiness bar, and the bear's animator states that
/// the chores wait on. The run prints each step done, the bear's poses, the awards and happiness.
/// </summary>
public static class HubChores
{
    public static void Build(HubContext hub)
    {
        // The shared groups are created before any chore is built.
        hub.Group("PrepareTask");
        hub.Group("ActivityWaitOnPose");
        // The Bath, Comb and Swat builders each return their chore's main object, which becomes a
        // message receiver of the camera's MobileInput.
        foreach (GameObject receiver in new[] { Bath(hub), Comb(hub), Swat(hub) })
        {
            hub.Camera.GetComponent<MobileInput>().m_MessageReceivers.Add(receiver);
        }

        AwardFeed feed = Add<AwardFeed>(Obj("AwardFeed", hub.Gui.gameObject));
        feed.m_Label = Add<UILabel>(Obj("AwardLabel", feed.gameObject));
        // Multi-line award text is flattened into one line, joined with "; ".
        WatchValue(() => feed != null && !string.IsNullOrEmpty(feed.m_Label.text) ? "Awards: " + feed.m_Label.text.Replace("\n", "; ") : null);
        GameObject bar = Obj("HappinessBar", hub.Gui.gameObject);
        hub.GroupObjects("Roaming").Add(bar);
        UIFilledSprite fill = Add<UIFilledSprite>(bar);
        // The fill starts at 0, so the happiness watch stays silent until something raises it.
        fill.fillAmount = 0f;
        Add<UIProgressBarSprite>(bar).m_InfoType = InspectableObjectManager.eGameInfoDataType.Happiness;
        WatchValue(() => PlayerLevel.Instance != null ? "Level " + PlayerLevel.Instance.Level + ", XP " + PlayerLevel.Instance.XP + ", credit " + GameCredit.Instance.InGameCredit : null);
        // The invariant culture with "0.##" prints 0.5 as "0.5" and 0.333 as "0.33" whatever the
        // device locale.
        WatchValue(() => fill != null && fill.fillAmount > 0f ? "Happiness bar " + fill.fillAmount.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) : null);

        // The one-shot poses' parameters are triggers of the bear's controller asset: setting one
        // plays its pose once, and a later chore plays it again.
        RuntimeAnimatorController bear = hub.BearController;
        foreach (string trigger in new[] { "NeedWash", "GoodChore", "BadChore", "CombChore_Bad" })
        {
            bear.AddTrigger(trigger);
        }
        // Each stand pose needs both its chore trigger and StandOnHind to be entered, and returns
        // to StandIdle.
        bear.AddState("StandGoodChore", 2f, false, typeof(AnimStateBehaviourStandGoodChoreState)).When("GoodChore").And("StandOnHind").Then("StandIdle");
        bear.AddState("StandBadChore", 2f, false, typeof(AnimStateBehaviourStandBadChoreState)).When("BadChore").And("StandOnHind").Then("StandIdle");
        bear.AddState("StandIdle", 1f, false, typeof(AnimStateBehaviourStandIdle));
        bear.AddState("NeedWash", 2f, false, typeof(AnimStateBehaviourNeedWashState)).When("NeedWash").Then("Sit");
        bear.AddState("GoodChore", 2f, false, typeof(AnimStateBehaviourGoodChoreState)).When("GoodChore").Then("BearShake");
        // The bad chore growls at its start and shakes the camera from 0.3 to 1.5 seconds into its
        // 2-second state.
        bear.AddState("BadChore", 2f, false, typeof(AnimStateBehaviourBadChoreState)).When("BadChore").Then("BearShake")
            .Event(0f, "PlaySound", HubContext.Sound("BearGrowl", 1.5f)).Event(0.3f, "CameraShakeStart", 0).Event(1.5f, "CameraShakeStop", 0);
        bear.AddState("BearShake", 1.5f, false, typeof(AnimStateBehaviourBearShakeState));
        bear.AddState("CombChore_Bad", 2f, false, typeof(AnimStateBehaviourCombChoreBad)).When("CombChore_Bad");
        bear.AddState("StandHindIdle", 1f, true, typeof(AnimStateBehaviourStandHindIdle)).When("StandOnHind");
        // These looping states match the bath steps' animation names and the good comb, and each
        // is entered on a parameter of the same name.
        foreach (string loop in new[] { "Shower", "Lather", "Rinse", "CombChore_Good" })
        {
            bear.AddState(loop, 1f, true).When(loop);
        }
        // Poses are tested in this order, and the first one the current state matches is reported.
        string[] poses = { "NeedWash", "GoodChore", "BadChore", "BearShake", "CombChore_Bad", "Sit", "StandHindIdle", "StandGoodChore", "StandBadChore", "StandIdle" };
        WatchValue(() =>
        {
            // Without a main pet there is no animator to read, so nothing is reported.
            if (!PetManager.HasMainPet)
            {
                return null;
            }
            AnimatorStateInfo state = PetManager.MainPet.GetAnimator.GetCurrentAnimatorStateInfo(0);
            string pose = System.Array.Find(poses, p => state.IsName(p));
            return pose != null ? "Bear pose " + pose : null;
        });
    }

    /// <summary>The bath: shower, lather and rinse tools in turn, scrubbed over the bear at the bath.</summary>
    static GameObject Bath(HubContext hub)
    {
        // The bath's hub object stands at (-5.5, 0, 1) and its chore area at x -14.
        BathingChoreMain bath = Chore<BathingChoreMain>(hub, "Bath", new Vector3(-5.5f, 0f, 1f), new Vector3(-14f, 0f, 0f), "ChoreBathing", ChallengeManager.InteractionType.Bathe);
        bath.m_ActivityType = PlayerStats.EActivityType.Bathing;
        bath.m_Awards.Add(new C_AwardInfo.C_AwardDef { m_Type = C_AwardInfo.EAwardType.Medium });
        bath.m_CompletionTrackingInfo = Tracker("BathingDone");
        // NeedWash is one of the triggers added in Build; its state moves on to Sit.
        bath.m_PrepareAnimation = "NeedWash";
        // The activation volume sits on the bear's marker, and the shake-water particles are
        // parented to it.
        bath.m_ActivationVolume = Volume("BathVolume", bath.m_ChoreCameraTarget.m_PlayerMarker);
        bath.m_ToolLookAtTrans = bath.m_ChoreCameraTarget.m_PlayerMarker.transform;
        bath.m_ShakeWaterParticles = Add<ParticleSystem>(Obj("ShakeWater", bath.m_ActivationVolume.gameObject));
        // The particles play once for 1.5 seconds, the length of the BearShake state.
        bath.m_ShakeWaterParticles.loop = false;
        bath.m_ShakeWaterParticles.duration = 1.5f;
        // The first object of the ChoreBathing group holds the step tool widgets.
        GameObject panel = hub.GroupObjects("ChoreBathing")[0];
        foreach (BathingChoreMain.BathingStateData step in new[] { bath.m_ShowerData, bath.m_LatherData, bath.m_RinseData })
        {
            // Each step is named after its type. A step whose type prints as Shower gets the
            // Shower animation, the ShowerTool widget, the ShowerHead tool and ShowerSpray
            // particles.
            string name = step.Type.ToString();
            step.m_Animation = name;
            step.m_ActiveTime = 2f;
            step.m_ToolUIAddress = name + "Tool";
            // The tool widgets are created inactive.
            Obj(step.m_ToolUIAddress, panel, false);
            step.m_ToolPrefab = Prefab(name + "Head", go => Add<ParticleTrigger>(go).m_ParticleSystem = Add<ParticleSystem>(Obj(name + "Spray", go)));
            step.m_ToolCreatedPrefab = Effect(name + "Appear");
            step.m_ToolDestroyedPrefab = Effect(name + "Vanish");
            step.m_ToolCreatedSound = HubContext.Sound(name + "AppearSound");
            step.m_ToolDestroyedSound = HubContext.Sound(name + "VanishSound");
            step.m_ActiveSound = HubContext.Sound(name + "Sound", 2f);
            // The closure captures this iteration's step and name, so each step reports its own
            // completion.
            WatchValue(() => bath != null && step.Complete ? "Bath step " + name + " done" : null);
        }
        return bath.gameObject;
    }

    /// <summary>The combing: sitting, standing and sitting stages, each with its camera and mistake camera,
    /// combed by slow downward strokes over the bear; fast strokes make the bear throw a tantrum.</summary>
    static GameObject Comb(HubContext hub)
    {
        BrushingChoreMain comb = Chore<BrushingChoreMain>(hub, "Comb", new Vector3(5.5f, 0f, 1f), new Vector3(14f, 0f, 0f), "ChoreBrushing", ChallengeManager.InteractionType.Comb);
        comb.m_ActivityType = PlayerStats.EActivityType.Brushing;
        comb.m_Awards.Add(new C_AwardInfo.C_AwardDef { m_Type = C_AwardInfo.EAwardType.Small });
        comb.m_Awards.Add(new C_AwardInfo.C_AwardDef { m_Type = C_AwardInfo.EAwardType.Small });
        comb.m_CompletionTrackingInfo = Tracker("BrushingDone");
        // The stage cameras are offsets from the bear marker's world position, which Chore has
        // already placed at the area.
        Vector3 bear = comb.m_ChoreCameraTarget.m_PlayerMarker.transform.position;
        comb.m_ActivationVolume = Volume("CombVolume", comb.m_ChoreCameraTarget.m_PlayerMarker);
        // There are three stages in order: sitting with the camera 1.2 up, standing at 1.6, and
        // sitting again for the back at 1. Each mistake camera is 1 higher and 6 back instead of
        // 2.5; for example, the standing stage views from 1.6 up and 2.5 back, and its mistake
        // view from 2.6 up and 6 back.
        foreach ((PetController.eAnimFlag pose, float height, string name) in new[] { (PetController.eAnimFlag.Sit, 1.2f, "Sit"), (PetController.eAnimFlag.Stand, 1.6f, "Stand"), (PetController.eAnimFlag.Sit, 1f, "Back") })
        {
            comb.m_ActiveStages.Add(new BrushingChoreMain.ActiveStage
            {
                m_ActiveAnimation = pose,
                m_MinBrushingDistance = 0.15f,
                m_CameraTarget = hub.Target("Comb" + name + "Target", bear + new Vector3(0f, height, -2.5f), new Vector3(8f, 0f, 0f)),
                m_MistakeCameraTarget = hub.Target("Comb" + name + "MistakeTarget", bear + new Vector3(0f, height + 1f, -6f), new Vector3(10f, 0f, 0f)),
                m_ToolDepth = 2f,
                m_ToolScale = 0.2f,
                m_OnSuccessVO = Voice("CombStageDone"),
            });
        }
        Set(comb, "m_MistakeShakeReset", new Shake.C_ShakeInfo { m_XCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 0.1f), new Keyframe(1f, 0f)) });
        comb.m_UIToolName = "CombTool";
        // Unlike the bath's widgets, the comb widget is created active.
        Obj(comb.m_UIToolName, hub.GroupObjects("ChoreBrushing")[0]);
        comb.m_ToolPrefab = Prefab("Comb", go => Add<MeshRenderer>(go));
        comb.m_ToolCreatedPrefab = Effect("CombAppear");
        comb.m_ToolDestroyedPrefab = Effect("CombVanish");
        comb.m_ToolCreatedSound = HubContext.Sound("CombAppearSound");
        comb.m_ToolDestroyedSound = HubContext.Sound("CombVanishSound");
        comb.m_BrushingSound = HubContext.Sound("CombingSound", 2f);
        comb.m_OnStartCharacterVO = Voice("CombStart");
        comb.m_OnBadChoreCharacterVO = Voice("CombTantrum");
        // m_CurrentStage is private and is read through reflection.
        System.Reflection.FieldInfo stage = typeof(BrushingChoreMain).GetField("m_CurrentStage", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        // The watch reports only after the stage index passes 0, printing the current index.
        WatchValue(() => comb != null && (int)stage.GetValue(comb) > 0 ? "Comb stage " + stage.GetValue(comb) + " done" : null);
        return comb.gameObject;
    }

    /// <summary>The bee-swatting: the swatter dropped on the bear starts it, the bees' swarm sits on one
    /// of the bear's bones after another (the first, then the rest shuffled), and drags over it swat
    /// it; the bear stands with honey on its face until the bees are gone.</summary>
    static GameObject Swat(HubContext hub)
    {
        // The swat's hub object stands at (2.5, 0, 6) and its chore area at z -24.
        SwattingChoreMain swat = Chore<SwattingChoreMain>(hub, "Swat", new Vector3(2.5f, 0f, 6f), new Vector3(0f, 0f, -24f), "ChoreSwatting", ChallengeManager.InteractionType.BeeSwat);
        swat.m_ActivityType = PlayerStats.EActivityType.Swatting;
        swat.m_Awards.Add(new C_AwardInfo.C_AwardDef { m_Type = C_AwardInfo.EAwardType.Large });
        swat.m_CompletionTrackingInfo = Tracker("SwattingDone");
        CameraTargetMarker marker = swat.m_ChoreCameraTarget.m_PlayerMarker;
        // The close target sits 1.3 up and 2.5 back from the bear's marker.
        swat.m_PostPrepareCameraTarget = hub.Target("SwatCloseTarget", marker.transform.position + new Vector3(0f, 1.3f, -2.5f), new Vector3(5f, 0f, 0f));
        swat.m_ActivationVolume = Volume("SwatVolume", marker);
        // GameObject.Find depends on Chore having just created the active Chore_Swat object, so
        // this line must follow the Chore call.
        HubContext.Button("ChoreBackButton", hub.Group("PrepSwattingChore"), GameObject.Find("Chore_Swat"));
        GameObject swatter = Obj("Swatter");
        swatter.transform.position = marker.transform.position + new Vector3(1.2f, 0.6f, -1.2f);
        Add<BoxCollider>(swatter).size = new Vector3(0.3f, 0.6f, 0.1f);
        // Dragging the swatter is tested against the chore's activation volume and notifies the
        // chore's main object.
        swat.m_ActivationObject = Add<DragableObject>(swatter);
        swat.m_ActivationObject.m_ActivationVolume = swat.m_ActivationVolume;
        swat.m_ActivationObject.m_ObjectToNotify = swat.gameObject;
        foreach (string bone in new[] { "BigBear_Head", "BigBear_Back", "BigBear_Bottom" })
        {
            // Substring(8) drops the 8-character "BigBear_" prefix, so BigBear_Head plays
            // BeesHead. Each bone becomes both an attachment and a step of the active sequence, in
            // the same order.
            swat.m_BoneAttachments.Add(new ChoreObjectMain.BoneAttachment { m_Name = bone, m_Radius = 0.35f, m_ScreenSpaceOffset = Vector3.zero, m_Animation = "Bees" + bone.Substring(8) });
            swat.m_ActiveAreaSequence.Add(new SwattingChoreMain.ActiveArea { m_AttachmentName = bone, m_Time = 0.3f });
        }
        swat.m_AngryBees = Prefab("AngryBees", go =>
        {
            ParticleSystem.EmissionModule emission = Add<ParticleSystem>(go).emission;
            // The swarm emits at a constant rate of 30, the figure the bees watch prints.
            emission.rate = 30f;
            Add<ParticleEmitCountModifier>(go);
        }).GetComponent<ParticleSystem>();
        swat.m_SwattedBees = Effect("SwattedBees");
        swat.m_OnStartParticleSystem = Effect("BeesArrive");
        swat.m_AngryBeeExitPoint = Obj("BeeExit");
        // The exit point is 0.9 to the side and 1 up from the bear's marker.
        swat.m_AngryBeeExitPoint.transform.position = marker.transform.position + new Vector3(0.9f, 1f, 0f);
        swat.m_UIToolName = "SwatTool";
        Obj(swat.m_UIToolName, hub.GroupObjects("ChoreSwatting")[0]);
        swat.m_ToolPrefab = Prefab("FlySwatter", go =>
        {
            InspectableObjectInfo tool = Add<InspectableObjectInfo>(go);
            tool.Objects.Add(new InspectableObjectInfo.ObjectData(Obj("FlySwatterHead", go), 0, 1f));
        });
        swat.m_ToolInUsePrefab = Effect("SwatBurst");
        // The swat burst plays once, for 0.2 seconds.
        swat.m_ToolInUsePrefab.loop = false;
        swat.m_ToolInUsePrefab.duration = 0.2f;
        swat.m_ToolCreatedPrefab = Effect("SwatterAppear");
        swat.m_ToolDestroyedPrefab = Effect("SwatterVanish");
        swat.m_ToolCreatedSound = HubContext.Sound("SwatterAppearSound");
        swat.m_ToolDestroyedSound = HubContext.Sound("SwatterVanishSound");
        swat.m_BrushingSound = HubContext.Sound("SwattingSound", 2f);
        swat.m_BearStartAudio = HubContext.Sound("BearBuzzedSound");
        swat.m_BearCompleteAudio = HubContext.Sound("BearRelievedSound");
        swat.m_BearQuitAudio = HubContext.Sound("BearGrumbleSound");
        swat.m_OnBearStandCharacterVO = Voice("SwatStand");
        // The prefab registered under Honey_01 has a child carrying a mesh of the same name.
        EngineHost.RegisterResource("Honey_01", Prefab("Honey_01", go => Add<SkinnedMeshRenderer>(Obj("Honey", go)).sharedMesh = new Mesh { name = "Honey_01" }));

        System.Reflection.BindingFlags own = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
        System.Reflection.FieldInfo area = typeof(SwattingChoreMain).GetField("m_ActiveArea", own);
        System.Reflection.FieldInfo areas = typeof(SwattingChoreMain).GetField("m_ActiveAreaSequenceInstance", own);
        System.Reflection.FieldInfo swarm = typeof(SwattingChoreMain).GetField("m_AngryBessInstance", own);
        WatchValue(() =>
        {
            // Returns null before the sequence exists or while the current area's attachment is
            // unresolved. An index at the end means every area is done; for example, with three
            // areas, index 3 reports "Bees all swatted".
            var sequence = swat != null ? (List<SwattingChoreMain.ActiveArea>)areas.GetValue(swat) : null;
            int at = swat != null ? (int)area.GetValue(swat) : 0;
            if (sequence == null || sequence.Count == 0 || (at < sequence.Count && sequence[at].Attachment == null))
            {
                return null;
            }
            var bees = (ParticleSystem)swarm.GetValue(swat);
            return at < sequence.Count ? "Bees on " + sequence[at].Attachment.m_Name + (bees != null ? " (" + bees.emission.rate.constant + " bees)" : "") : "Bees all swatted";
        });
        // The flag latches, so "Honey face off" is reported only after the honey has been seen on.
        bool honeyShown = false;
        WatchValue(() =>
        {
            // The honey slot is found by its path under the main pet's model.
            Transform honey = PetManager.HasMainPet ? PetManager.MainPet.transform.Find("BearModel(Clone)/BigBear/Honey_Mesh") : null;
            bool on = honey != null && honey.GetComponent<SkinnedMeshRenderer>().sharedMesh != null;
            honeyShown |= on;
            return on ? "Honey face on" : honeyShown ? "Honey face off" : null;
        });
        return swat.gameObject;
    }

    /// <summary>A voice line asset: one sound for each child.</summary>
    static CharacterAudioOptionAsset Voice(string name)
    {
        CharacterAudioOptionAsset voice = HubContext.Asset<CharacterAudioOptionAsset>(name);
        Set(voice, "m_Characters", new[] { HubContext.Sound(name + "Max"), HubContext.Sound(name + "Rosie") });
        return voice;
    }

    /// <summary>A chore of the given main type: the chore object in the hub with its inspect target and
    /// group (title, use and back buttons), the main object with its chore target over the bear's
    /// marker at the area, the return to the hub and the chore's own GUI group with its back button.</summary>
    static T Chore<T>(HubContext hub, string name, Vector3 position, Vector3 area, string choreGroup, ChallengeManager.InteractionType type) where T : ChoreObjectMain
    {
        // The main object is created at the root and moved to the chore area, apart from the hub
        // object.
        T main = Add<T>(Obj(name + "Chore", null));
        main.transform.position = area;
        main.m_ChoreGUI = choreGroup;
        main.m_MinPoints = 0.1f;
        main.m_Music = Clip(name + "Music", 60f);
        // The chore camera sits 1.2 up and 3 back from the area; the bear's marker stands at the
        // area itself, turned 180 degrees.
        main.m_ChoreCameraTarget = hub.Target(name + "ChoreTarget", area + new Vector3(0f, 1.2f, -3f), new Vector3(5f, 0f, 0f));
        main.m_ChoreCameraTarget.m_PlayerMarker = HubContext.Marker(name + "BearMarker", area, 180f);
        main.m_ReturnCameraTarget = hub.Targets["HubTarget"];

        // The hub object's name, "Chore_" plus the chore name, is also its interaction name and
        // the name Swat looks up.
        GameObject go = Obj("Chore_" + name);
        go.transform.position = position;
        Add<BoxCollider>(go).center = new Vector3(0f, 0.5f, 0f);
        ChoreObjectInfo info = Add<ChoreObjectInfo>(go);
        info.m_ChoreMain = main;
        OTS_SetGUIGroupAndCameraTarget ots = Add<OTS_SetGUIGroupAndCameraTarget>(go);
        ots.m_GroupName = "Inspect" + name;
        ots.m_InteractionName = "Chore_" + name;
        ots.m_LockedChallengeType = type;
        // The inspect camera sits 2 up and 5 back from the hub object, with its player marker 1 to
        // the side and 1 back.
        ots.m_Target = hub.Target(name + "Target", position + new Vector3(0f, 2f, -5f), new Vector3(12f, 0f, 0f));
        ots.m_Target.m_PlayerMarker = HubContext.Marker(name + "InspectMarker", position + new Vector3(1f, 0f, -1f), 180f);
        ots.m_AllowInteractionAudioAsset = HubContext.Sound("AllowSound");

        GameObject inspect = hub.Group(ots.m_GroupName);
        // The title's text comes from a localization key built from the name, for example
        // BathChoreTitle.
        Add<UILocalize>(Add<UILabel>(Obj(name + "ChoreTitleLabel", inspect)).gameObject).key = name + "ChoreTitle";
        HubContext.Button("UseButton", inspect, go);
        HubContext.Button("BackButton", inspect, go);
        // The use, back and chore back buttons all target the hub object.
        HubContext.Button("ChoreBackButton", hub.Group(choreGroup), go);
        return main;
    }

    /// <summary>A box over the bear at its marker, that the chore's drags are tested against.</summary>
    static Collider Volume(string name, CameraTargetMarker marker)
    {
        GameObject go = Obj(name);
        go.transform.position = marker.transform.position;
        BoxCollider box = Add<BoxCollider>(go);
        box.center = new Vector3(0f, 0.8f, 0f);
        // The box is centred 0.8 up and 1.6 tall, so it spans from the marker's ground to 1.6
        // above it and 0.6 to each side.
        box.size = new Vector3(1.2f, 1.6f, 1.2f);
        return box;
    }

    static ParticleSystem Effect(string name)
    {
        // Each effect prefab carries a mesh renderer alongside its particle system, and the
        // particle system is returned.
        return Prefab(name, go => { Add<MeshRenderer>(go); Add<ParticleSystem>(go); }).GetComponent<ParticleSystem>();
    }

    static TrackingInfo Tracker(string key)
    {
        // Resources.Load returns null when nothing is found at Trackers/ plus the key.
        return Resources.Load<TrackingInfo>("Trackers/" + key);
    }
}
