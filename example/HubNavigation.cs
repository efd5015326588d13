using System.Collections.Generic;
using UnityEngine;
using static SceneKit;

/// <summary>
/// Moving round the hub: the hub's neighbour views for swipes, the inspectable objects with their
/// camera targets, the pets' paths and markers and their GUI groups (title, description and level
/// labels bound to the active info, a back button), a challenge-locked object, an object the
/// tutorial refuses, the map, world collectables, startled wildlife and touch feedback.
/// </summary>
public static class HubNavigation
{
    public static void Build(HubContext hub)
    {
        CameraTarget hubTarget = hub.Targets["HubTarget"];
        CameraTarget pond = hub.Target("PondTarget", new Vector3(-8f, 3f, -6f), new Vector3(15f, 30f, 0f));
        CameraTarget meadow = hub.Target("MeadowTarget", new Vector3(8f, 3f, -6f), new Vector3(15f, -30f, 0f));
        Set(hubTarget, "m_LeftNeighbour", pond);
        Set(hubTarget, "m_RightNeighbour", meadow);
        Set(pond, "m_RightNeighbour", hubTarget);
        Set(meadow, "m_LeftNeighbour", hubTarget);

        hub.Gui.gameObject.AddComponent<UIRoot>();
        GameObject mapButton = Add<MapMain>(Obj("MapButton", hub.Gui.gameObject)).gameObject;
        hub.GroupObjects("Roaming").Add(mapButton);
        hub.Group("MapScreen");
        hub.GroupObjects("MapScreen").Add(mapButton);

        // The treehouse: the bear walks its path there, startling the butterflies on the way.
        CameraTarget treehouseTarget = hub.Target("TreehouseTarget", new Vector3(-3f, 2f, -1f), new Vector3(10f, 0f, 0f));
        treehouseTarget.m_ScreenFade = new ScreenFade.ScreenFadeParams(0.3f, 0.3f, 0.1f, Color.white);
        treehouseTarget.m_PlayerMarker = HubContext.Marker("TreehouseBearMarker", new Vector3(-3f, 0f, 2f));
        treehouseTarget.m_SecondaryPlayerMarker = HubContext.Marker("TreehouseChildMarker", new Vector3(-1.5f, 0f, 1f));
        BezierSpline path = Add<BezierSpline>(Obj("TreehouseBearPath"));
        path.m_Points = new[] { new Vector3(-2f, 0f, -3f), new Vector3(-2f, 0f, -1f), new Vector3(-2.5f, 0f, 0.5f), new Vector3(-3f, 0f, 2f) };
        treehouseTarget.m_BearLeftMovementSpline = path;
        InspectableObjectInfo treehouse = Inspectable(hub, "Treehouse", new Vector3(-3f, 0f, 4f), treehouseTarget);
        treehouse.Objects = new List<InspectableObjectInfo.ObjectData>
        {
            new InspectableObjectInfo.ObjectData(Obj("Treehouse_Small", treehouse.gameObject), 0, 1f),
            new InspectableObjectInfo.ObjectData(Obj("Treehouse_Big", treehouse.gameObject), 100, 1.5f),
        };

        GameObject butterflies = Obj("Butterflies");
        butterflies.transform.position = new Vector3(-2.5f, 0.5f, 0f);
        Add<SphereCollider>(butterflies);
        TouchableWorldParticle wildlife = Add<TouchableWorldParticle>(butterflies);
        wildlife.m_IdleParticles = Add<ParticleSystem>(Obj("ButterfliesResting", butterflies));
        wildlife.m_TouchedParticles = Add<ParticleSystem>(Obj("ButterfliesFlying", butterflies));
        wildlife.m_IdleParticles.Play();
        wildlife.m_TouchedAudio = HubContext.Sound("ButterfliesSound");
        MessageTriggerString startle = Add<MessageTriggerString>(Obj("StartleVolume"));
        startle.transform.position = new Vector3(-2f, 0.5f, 0f);
        Add<BoxCollider>(startle.gameObject).isTrigger = true;
        startle.m_Receiver = Add<StartleThings>(Obj("Wildlife")).gameObject;
        startle.m_Message = "Startle";
        startle.m_RequiresBear = true;
        startle.m_AllowedInTutorial = true;

        // The group of a challenge-locked object (the chase house, HubChase, until its challenge unlocks it).
        ChallengeManager challenges = Add<ChallengeManager>(hub.Managers);
        challenges.m_ChallengeGUI = "ChallengeLocked";
        challenges.m_ChallengeAudio = HubContext.Sound("ChallengeSound");
        GameObject locked = hub.Group("ChallengeLocked");
        Bound(Obj("LockedTitleLabel", locked), InspectableObjectManager.eGameInfoDataType.LockedTitle);
        Bound(Obj("LockedDescriptionLabel", locked), InspectableObjectManager.eGameInfoDataType.LockedDescription);

        // The cave, which the tutorial keeps shut at first.
        InspectableObjectInfo cave = Inspectable(hub, "Chore_Cave", new Vector3(0f, 0f, 9f), hub.Target("CaveTarget", new Vector3(0f, 2f, 5f), new Vector3(10f, 0f, 0f)));
        cave.GetComponent<OTS_SetGUIGroupAndCameraTarget>().m_GroupName = "LocationCave";
        cave.GetComponent<OTS_SetGUIGroupAndCameraTarget>().m_InteractionName = "Chore_Cave";
        hub.Managers.GetComponent<TutorialContext>().m_DisabledInspections.Add("LocationCave");

        TrackingInfo acorns = Resources.Load<TrackingInfo>("Trackers/AcornsCollected");
        for (int i = 1; i <= 2; ++i)
        {
            GameObject acorn = Obj("Acorn" + i);
            acorn.transform.position = new Vector3(i == 1 ? -1f : 1f, 0f, 2f);
            Add<SphereCollider>(acorn).center = new Vector3(0f, 0.3f, 0f);
            TrackedWorldCollectable collectable = Add<TrackedWorldCollectable>(acorn);
            Set(collectable, "m_Action", acorns);
            Set(collectable, "m_HideOnCollection", new Renderer[] { Add<MeshRenderer>(acorn) });
            Set(Add<DisableWhenCollected>(acorn), "m_Info", acorns);
            Set(acorn.GetComponent<DisableWhenCollected>(), "m_TargetCount", 2);
        }

        TouchGUIEffect touchEffect = Add<TouchGUIEffect>(Obj("TouchEffects", hub.Gui.gameObject));
        touchEffect.m_WorldInputScript = hub.Camera.GetComponent<MobileInput>();
        touchEffect.m_EffectRoot = touchEffect.gameObject;
        touchEffect.m_EffectPrefab = Prefab("TouchEffect", go => Add<UISprite>(go).spriteName = "TouchRing");
        touchEffect.m_Trigger = TouchPhase.Began;
        touchEffect.m_EffectLifeTime = 0.5f;
    }

    /// <summary>An inspectable world object with its target, group "Inspect&lt;name&gt;" (its labels bound to
    /// the active info, a back button) and the allow and deny sounds.</summary>
    static InspectableObjectInfo Inspectable(HubContext hub, string name, Vector3 position, CameraTarget target)
    {
        GameObject go = Obj(name);
        go.transform.position = position;
        Add<BoxCollider>(go).center = new Vector3(0f, 1f, 0f);
        InspectableObjectInfo info = Add<InspectableObjectInfo>(go);
        info.m_DenyInteractionAudioAsset = HubContext.Sound("DenySound");
        OTS_SetGUIGroupAndCameraTarget ots = Add<OTS_SetGUIGroupAndCameraTarget>(go);
        ots.m_GroupName = "Inspect" + name;
        ots.m_Target = target;
        ots.m_AllowInteractionAudioAsset = HubContext.Sound("AllowSound");

        GameObject panel = hub.Group(ots.m_GroupName);
        Bound(Obj(name + "TitleLabel", panel), InspectableObjectManager.eGameInfoDataType.Title);
        Bound(Obj(name + "DescriptionLabel", panel), InspectableObjectManager.eGameInfoDataType.Description);
        Add<UILocalize>(Bound(Obj(name + "LevelLabel", panel), InspectableObjectManager.eGameInfoDataType.Level, "<level>").gameObject).key = "Inspect_Level";
        HubContext.Button("BackButton", panel, go);
        return info;
    }

    /// <summary>A label whose text the active info's value of the type replaces (the tag in it, or the whole text).</summary>
    static UILabel Bound(GameObject go, InspectableObjectManager.eGameInfoDataType type, string tag = "")
    {
        UILabel label = Add<UILabel>(go);
        ActiveInfoReplace replace = Add<ActiveInfoReplace>(go);
        replace.Type = type;
        replace.Tag = tag;
        return label;
    }
}
