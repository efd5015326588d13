/*
 * Builds the character choice the hub opens on. The camera starts on a chooser target. A chooser
 * animator controller with idle, look-around, wave and exit-door states drives each chooser model.
 * CharacterChooser receives one choice per child, with its marker, chooser prefab, pet prefab,
 * select sound and tracker. The chooser dialogue goes in its GUI group, and a welcome tutorial
 * with one popup goes on the Managers' TutorialContext.
 */
using System.Collections.Generic;
using UnityEngine;
using static SceneKit;

/// <summary>
/// The character choice the hub opens on: the children to choose from at their markers, each
/// chooser model with the animator states the chooser looks up, the chooser's dialogue, its camera
/// targets, and the welcome tutorial that follows the choice.
/// </summary>
public static class HubChooser
{
    public static void Build(HubContext hub)
    {
        CameraTarget chooserTarget = hub.Target("ChooserTarget", new Vector3(0f, 1.5f, 14f), Vector3.zero);
        // The camera starts on the chooser view rather than the hub view.
        hub.Camera.GetComponent<CameraTargetController>().m_StartTarget = chooserTarget;
        CameraTarget hubTarget = hub.Targets["HubTarget"];
        // The hub target's fade parameters are filled in but disabled.
        hubTarget.m_ScreenFade = new ScreenFade.ScreenFadeParams(0.5f, 0.5f, 0.2f, Color.white) { m_Enable = false };

        var chooserController = new RuntimeAnimatorController { name = "ChooserController" };
        chooserController.AddState("Idle", 1f, true);
        chooserController.AddState("Idle_LookAround", 2f).When("Idle_LookAround");
        chooserController.AddState("Wave", 1.5f, true).When("AI_Wave");
        // The exit-door state has AnimStateBehaviourTurnExitDoor attached and is entered on the
        // TurnExitDoor parameter.
        chooserController.AddState("TurnExitDoor", 2f, true, typeof(AnimStateBehaviourTurnExitDoor)).When("TurnExitDoor");

        CharacterChooser chooser = Add<CharacterChooser>(hub.Managers);
        chooser.m_CameraTarget = hubTarget;
        chooser.m_IdleAnimTimeMin = 3f;
        chooser.m_IdleAnimTimeMax = 5f;
        string[] names = { "Max", "Rosie" };
        for (int i = 0; i < names.Length; ++i)
        {
            string name = names[i];
            // The tracker is loaded from the child's name, for example Trackers/Chose followed by
            // the name.
            TrackingInfo tracker = Resources.Load<TrackingInfo>("Trackers/Chose" + name);
            chooser.m_Choices.Add(new CharacterChooser.CharacterChoice
            {
                m_Name = name,
                m_Position = HubContext.Marker(name + "ChooserMarker", new Vector3(i == 0 ? -1.5f : 1.5f, 0f, 20f), 180f),
                m_ChooserPrefab = Prefab(name + "Chooser", go =>
                {
                    Add<Animator>(go).runtimeAnimatorController = chooserController;
                    Add<BoxCollider>(go).center = new Vector3(0f, 1f, 0f);
                    // Idle_LookAround is the only ambient animation, the same state the controller
                    // enters on that parameter.
                    Add<AmbientInteraction>(go).m_Animations = new[] { "Idle_LookAround" };
                }),
                m_CharacterPrefab = HubCore.Pet(name, hub.ChildController),
                m_OnSelectAudioAsset = HubContext.Sound("Select" + name),
                m_CharacterAudioIdx = i,
                m_Tracker = tracker,
            });
        }

        GameObject chooserPanel = hub.Group("CharacterChooser");
        chooser.m_DialoguePlayer = HubContext.Dialogue("ChooserDialogue", chooserPanel);
        chooser.m_Dialogue = HubContext.Asset<DialoguePlayerAsset>("ChooserDialogue");
        chooser.m_Dialogue.m_DialogueKey = "Chooser_Pick";

        // The TutorialContext must already be on the Managers object, or the next assignment
        // fails.
        TutorialContext tutorial = hub.Managers.GetComponent<TutorialContext>();
        GameObject popUpPanel = hub.Group("PopUpTakeOver");
        var welcome = HubContext.Asset<DialoguePlayerAsset>("WelcomeDialogue");
        welcome.m_DialogueKey = "Tut_Welcome";
        welcome.m_Duration = 4f;
        tutorial.m_WelcomeTutorialSequence = new TutorialContext.DialoguePopUpSequence
        {
            m_DialoguePopUps = new List<TutorialContext.DialoguePopUp>
            {
                new TutorialContext.DialoguePopUp { m_Type = TutorialContext.ETutorialDialogueEvent.Welcome, m_UIElement = HubContext.Dialogue("TutorialDialogue", popUpPanel), m_Dialogue = welcome },
            },
        };
    }
}
