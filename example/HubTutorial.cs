using System.Collections.Generic;
using UnityEngine;
using static SceneKit;

/// <summary>
/// The tutorial from the welcome to finding the bear: the welcome line's voice, its press (which
/// also plays the navigation hints' pop-up panels), the refusal of the shut cave, the cave's
/// camera targets (the view of it, the bear inside, the way out home), the cave music's
/// trigger volume, the scarf to drop on the bear, the tutorial's GUI groups and dialogues, the
/// child's trigger volumes and a help line. The run prints each tutorial state and whether the bear
/// wears the scarf.
/// </summary>
public static class HubTutorial
{
    public static void Build(HubContext hub)
    {
        TutorialContext tutorial = hub.Managers.GetComponent<TutorialContext>();
        tutorial.m_BearFoundGUIGroup = "Roaming";
        tutorial.m_CaveIntroMusic = Clip("CaveMusic", 60f);
        hub.Group("Empty");
        Add<UILocalize>(Add<UILabel>(Obj("CaveHintLabel", hub.Group("TutorialCaveFound"))).gameObject).key = "Tut_CaveFound";
        Add<UILocalize>(Add<UILabel>(Obj("ScarfHintLabel", hub.Group("GiveBearScarf"))).gameObject).key = "Tut_GiveScarf";
        GameObject popUps = hub.GroupObjects("PopUpTakeOver")[0];

        // The welcome line is voiced and pressed away; the press also plays the navigation hints.
        DialoguePlayer welcome = tutorial.m_WelcomeTutorialSequence.m_DialoguePopUps[0].m_UIElement;
        Voiced(welcome, hub);
        PopUpPanelSequence hints = Add<PopUpPanelSequence>(Obj("NavigationHints", hub.Gui.gameObject));
        hints.m_GUIGroup = "PopUpTakeOver";
        hints.m_GUIGroupOnFinish = "Roaming";
        foreach (string item in new[] { "SwipeHint", "TapHint" })
        {
            PopUpPanel panel = Add<PopUpPanel>(Watch(Obj(item, popUps, false)));
            Add<UISprite>(panel.gameObject).spriteName = item;
            panel.m_Duration = 1.5f;
            hints.m_Items.Add(panel);
        }
        UIButtonMessage press = Add<UIButtonMessage>(welcome.gameObject);
        press.target = hints.gameObject;
        press.functionName = "OnClick";

        // The cave, shut until the bear is happy: a tap on it is refused with a line.
        DialoguePlayer hint = Voiced(HubContext.Dialogue("TutorialHintDialogue", hub.Gui.gameObject), hub);
        hint.gameObject.SetActive(false);
        tutorial.m_DialoguePopUps.Add(new TutorialContext.DialoguePopUp { m_Type = TutorialContext.ETutorialDialogueEvent.CaveLocked, m_InteractionName = "Chore_Cave", m_UIElement = hint, m_Dialogue = Line("CaveLockedDialogue", "Tut_Find0Paws", 3f) });

        // Its targets: the view the tutorial turns to, the cave (where the bear's arrival reveals it;
        // its group, once the bear is found, has a way back) and the way out that leads home.
        tutorial.m_CaveCameraTarget = hub.Target("CaveViewTarget", new Vector3(0f, 3f, 1f), new Vector3(12f, 0f, 0f));
        CameraTarget reveal = hub.Targets["CaveTarget"];
        reveal.transform.position = new Vector3(0f, 1.4f, 10f);
        reveal.transform.rotation = Quaternion.Euler(8f, 0f, 0f);
        reveal.m_PlayerMarker = HubContext.Marker("CaveBearMarker", new Vector3(0f, 0f, 13f), 180f);
        reveal.m_TransitionCompleteReceiver = hub.Managers;
        reveal.m_TransitionCompleteMessage = "TriggerBearReveal";
        HubContext.Button("BackButton", hub.Group("LocationCave"), GameObject.Find("Chore_Cave"));
        CameraTarget way = tutorial.m_InCaveCameraTarget = hub.Target("InCaveTarget", new Vector3(0f, 1.5f, 15f), new Vector3(5f, 180f, 0f));
        way.m_PlayerMarker = HubContext.Marker("CaveExitMarker", new Vector3(0f, 0f, 13.2f), 180f);
        way.m_ScreenFade = new ScreenFade.ScreenFadeParams(0.5f, 0.5f, 0.3f, Color.black);
        way.m_TransitionTo = hub.Targets["HubTarget"];

        // The cave's music plays while the bear is in it, until the bear is found.
        GameObject cave = Obj("CaveMusicVolume");
        cave.transform.position = new Vector3(0f, 1f, 13.5f);
        BoxCollider volume = Add<BoxCollider>(cave);
        volume.isTrigger = true;
        volume.size = new Vector3(3f, 2f, 2f);
        MessageTriggerString enter = Add<MessageTriggerString>(cave);
        enter.m_Receiver = hub.Managers;
        enter.m_Message = "PlayCaveMusic";
        enter.m_RequiresBear = enter.m_RequiresTutorial = true;
        MessageTriggerString exit = Add<MessageTriggerString>(cave);
        exit.m_Receiver = hub.Managers;
        exit.m_Message = "StopCaveMusic";
        exit.m_RequiresBear = exit.m_AllowedInTutorial = exit.m_OnExit = true;
        exit.m_OnEnter = false;

        // The scarf, shown once the bear is revealed, to drop on the bear.
        GameObject scarf = Obj("Scarf");
        scarf.transform.position = new Vector3(0.7f, 0.4f, 12f);
        Add<BoxCollider>(scarf).size = new Vector3(0.4f, 0.2f, 0.4f);
        tutorial.m_ScarfObject = Add<DragableObject>(scarf);
        tutorial.m_ScarfObject.m_ObjectToNotify = hub.Managers;
        GameObject bearVolume = Obj("CaveBearVolume");
        bearVolume.transform.position = reveal.m_PlayerMarker.transform.position;
        BoxCollider bear = Add<BoxCollider>(bearVolume);
        bear.center = new Vector3(0f, 0.8f, 0f);
        bear.size = new Vector3(1.2f, 1.6f, 1.2f);
        tutorial.m_ScarfObject.m_ActivationVolume = bear;
        tutorial.m_BackpackObject = Obj("Backpack");
        tutorial.m_BackpackObject.transform.position = new Vector3(-1f, 0f, 12.5f);

        DialoguePlayer cavePopUp = Voiced(HubContext.Dialogue("CaveDialogue", popUps), hub);
        tutorial.m_BearRevealSequence = Sequence(cavePopUp, Line("BearRevealDialogue", "Tut_BearReveal", 3f));
        tutorial.m_GiveBearScarfSequence = Sequence(cavePopUp, Line("BearFoundDialogue", "Tut_BearFound", 0f));

        // The child's volumes by the treehouse, once the bear is found: it slows down and gets excited.
        GameObject path = Obj("TreehousePathVolume");
        path.transform.position = new Vector3(-1.5f, 0.5f, 1f);
        BoxCollider pathBox = Add<BoxCollider>(path);
        pathBox.isTrigger = true;
        MessageTriggerFloat slow = Add<MessageTriggerFloat>(path);
        slow.m_Receiver = hub.Managers;
        slow.m_Message = "ChildSetSpeedModifier";
        slow.m_Parameter = 0.5f;
        slow.m_RequiresChild = true;
        MessageTriggerAnimationParameter excited = Add<MessageTriggerAnimationParameter>(path);
        excited.m_Receiver = hub.Managers;
        excited.m_Message = "ChildSetAnimationParameter";
        Set(excited, "m_Parameter", new PetManager.AnimationParameterFloat { m_Name = "Excited", m_Value = 1f });
        excited.m_RequiresChild = true;
        WatchValue(() => PetManager.HasSecondaryPet && PetManager.SecondaryPet.Controller.SpeedModifer != 1f ? "Child speed " + PetManager.SecondaryPet.Controller.SpeedModifer + ", excited " + PetManager.SecondaryPet.GetAnimator.GetFloat("Excited") : null);

        // A help line in the hub, played by its button.
        DialoguePlayer help = HubContext.Dialogue("HelpDialogue", hub.Gui.gameObject);
        help.gameObject.SetActive(false);
        PlayDialogue helpLine = Add<PlayDialogue>(Obj("Help", hub.Gui.gameObject));
        Set(helpLine, "m_Asset", Line("HelpDialogue", "Tut_Help", 3f));
        Set(helpLine, "m_DialoguePlayer", help);
        hub.GroupObjects("Roaming").Add(HubContext.Button("HelpButton", hub.Gui.gameObject, helpLine.gameObject, "PushDialogue"));

        WatchValue(() => tutorial != null ? "Tutorial state " + tutorial.State : null);
        WatchValue(() =>
        {
            Transform scarfMesh = PetManager.HasMainPet ? PetManager.MainPet.transform.Find("BearModel(Clone)/BigBear/Bear_Scarf_Mesh") : null;
            return scarfMesh != null && scarfMesh.GetComponent<SkinnedMeshRenderer>().sharedMesh != null ? "Bear wears the scarf" : null;
        });
    }

    /// <summary>A dialogue box with a voice, whose press or end the tutorial hears.</summary>
    static DialoguePlayer Voiced(DialoguePlayer player, HubContext hub)
    {
        player.m_OnStopReceiver = hub.Managers;
        player.m_VoiceSource = Add<AudioSource>(player.gameObject);
        return player;
    }

    static DialoguePlayerAsset Line(string name, string key, float duration)
    {
        DialoguePlayerAsset line = HubContext.Asset<DialoguePlayerAsset>(name);
        line.m_DialogueKey = key;
        line.m_Duration = duration;
        return line;
    }

    static TutorialContext.DialoguePopUpSequence Sequence(DialoguePlayer player, DialoguePlayerAsset line)
    {
        return new TutorialContext.DialoguePopUpSequence
        {
            m_DialoguePopUps = new List<TutorialContext.DialoguePopUp> { new TutorialContext.DialoguePopUp { m_UIElement = player, m_Dialogue = line } },
        };
    }
}
