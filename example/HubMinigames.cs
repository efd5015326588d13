using UnityEngine;
using static SceneKit;

/// <summary>
/// The hub's minigames. Build makes what they share: the "JustLogo" group and the score panel
/// (GUIScorePanel: its labels come in one after another by their tweens, then the total is
/// tallied; the day bar) that every game-over group shows. Minigame() makes one minigame's hub
/// side for its game (a MiniGameMain component, disabled until played): the world object whose
/// MiniGameInfo a tap inspects, its panel ("Inspect" + name: title, description, high score, a
/// PlayButton to the game, a BackButton), and the groups the game switches between (name +
/// "Instructions", "Game" with a PauseButton, "Pause" with PauseBackButton, RestartButton and
/// QuitButton, "GameOver" with the score panel, RestartButton and QuitButton); swipes and drags
/// reach the game. A minigame's builder makes its game object and calls Minigame(), then adds
/// its own labels to the groups it gets back.
/// </summary>
public static class HubMinigames
{
    public const string kScorePanel = "ScorePanel";

    /// <summary>A minigame's hub record and the panels of its groups.</summary>
    public sealed class Groups
    {
        public MiniGameInfo Info;
        public GameObject Panel, Instructions, Game, Pause, GameOver;
    }

    public static void Build(HubContext hub)
    {
        hub.Group("JustLogo");

        GameObject panel = Obj(kScorePanel, hub.Gui.gameObject, false);
        GUIScorePanel score = Add<GUIScorePanel>(panel);
        Add<OnEnableTweenReset>(panel);
        Tween(panel, panel, "InPlace_AnimFinished");

        UILabel gameScore = Label("GameScoreLabel", panel, InspectableObjectManager.eGameInfoDataType.Score, "<score>", "GameOver_GameScore");
        Add<TweenReset>(gameScore.gameObject);
        Tween(gameScore.gameObject, panel, "GameScore_AnimFinished");
        GameObject multiplier = Obj("MultiplierLabel", panel, false);
        Add<UILabel>(multiplier);
        Add<OnEnableTweenReset>(multiplier);
        Tween(multiplier, panel, "Multiplier_AnimFinished");
        GameObject total = Obj("TotalScore", panel, false);
        UILabel totalLabel = Add<UILabel>(total);
        Add<OnEnableTweenReset>(total);
        Tween(total, panel, "TotalScore_AnimFinished");
        DayBarController dayBar = Add<DayBarController>(Obj("DayBar", panel));
        dayBar.m_HappinessBar = Add<UIFilledSprite>(dayBar.gameObject);

        Set(score, "m_GameScoreLabel", gameScore);
        Set(score, "m_ScoreMultiplier", multiplier.GetComponent<UILabel>());
        Set(score, "m_TotalScore", totalLabel);
        Set(score, "m_TotalScoreLabel", Add<UILabel>(Obj("TotalScoreLabel", panel)));
        Set(score, "m_DayBarController", dayBar);
        Set(score, "m_ScoreChangeSfx", HubContext.Sound("ScoreTick", 0.05f));
        // The tally's end: the total once the panel has counted.
        bool counted = false;
        WatchValue(() =>
        {
            counted = total.activeInHierarchy && (counted || score.enabled);
            return counted && !score.enabled ? "Score panel: " + totalLabel.text : null;
        });
    }

    /// <summary>The minigame's hub object at the position, inspected from the target, and its groups, set on the game.</summary>
    public static Groups Minigame(HubContext hub, MonoBehaviour game, string name, Vector3 position, CameraTarget inspectTarget)
    {
        var groups = new Groups();
        GameObject go = Obj(name);
        go.transform.position = position;
        Add<BoxCollider>(go).center = new Vector3(0f, 1f, 0f);
        groups.Info = Add<MiniGameInfo>(go);
        groups.Info.Objects.Add(new InspectableObjectInfo.ObjectData(Obj(name + "Model", go), 0, 1f));
        groups.Info.m_DenyInteractionAudioAsset = HubContext.Sound("DenySound");
        OTS_SetGUIGroupAndCameraTarget ots = Add<OTS_SetGUIGroupAndCameraTarget>(go);
        ots.m_GroupName = "Inspect" + name;
        ots.m_Target = inspectTarget;
        ots.m_AllowInteractionAudioAsset = HubContext.Sound("AllowSound");

        groups.Panel = hub.Group(ots.m_GroupName);
        Label(name + "TitleLabel", groups.Panel, InspectableObjectManager.eGameInfoDataType.Title);
        Label(name + "DescriptionLabel", groups.Panel, InspectableObjectManager.eGameInfoDataType.Description);
        Label(name + "HighScoreLabel", groups.Panel, InspectableObjectManager.eGameInfoDataType.HighScore, "<score>", "Minigame_HighScore");
        HubContext.Button("PlayButton", groups.Panel, game.gameObject);
        HubContext.Button("BackButton", groups.Panel, go);

        groups.Instructions = hub.Group(name + "Instructions");
        Label(name + "InstructionsLabel", groups.Instructions, InspectableObjectManager.eGameInfoDataType.Instructions);
        groups.Game = hub.Group(name + "Game");
        HubContext.Button("PauseButton", groups.Game, game.gameObject);
        groups.Pause = hub.Group(name + "Pause");
        HubContext.Button("PauseBackButton", groups.Pause, game.gameObject);
        HubContext.Button("RestartButton", groups.Pause, game.gameObject);
        HubContext.Button("QuitButton", groups.Pause, game.gameObject);
        groups.GameOver = hub.Group(name + "GameOver");
        hub.GroupObjects(name + "GameOver").Add(hub.Gui.transform.Find(kScorePanel).gameObject);
        HubContext.Button("RestartButton", groups.GameOver, game.gameObject);
        HubContext.Button("QuitButton", groups.GameOver, game.gameObject);

        Set(game, "m_GameInfo", groups.Info);
        Set(game, "m_ReturnCameraTarget", hub.Targets["HubTarget"]);
        Set(game, "m_InstructionsGUI", name + "Instructions");
        Set(game, "m_GameGUI", name + "Game");
        Set(game, "m_PauseGUI", name + "Pause");
        Set(game, "m_GameOverGUI", name + "GameOver");
        hub.Camera.GetComponent<MobileInput>().m_MessageReceivers.Add(game.gameObject);
        MiniGameInfo info = groups.Info;
        WatchValue(() => info.Score > 0 ? name + " score " + info.Score : null);
        return groups;
    }

    /// <summary>A label whose text the active info's value replaces (the tag in its localised text, or the whole text).</summary>
    public static UILabel Label(string name, GameObject parent, InspectableObjectManager.eGameInfoDataType type, string tag = "", string key = null)
    {
        UILabel label = Add<UILabel>(Obj(name, parent));
        ActiveInfoReplace replace = Add<ActiveInfoReplace>(label.gameObject);
        replace.Type = type;
        replace.Tag = tag;
        if (key != null)
        {
            Add<UILocalize>(label.gameObject).key = key;
        }
        return label;
    }

    /// <summary>A short tween that, when it has played, sends the message to the receiver; it waits to be started.</summary>
    static void Tween(GameObject go, GameObject receiver, string message)
    {
        TweenColor tween = Add<TweenColor>(go);
        tween.duration = 0.3f;
        tween.eventReceiver = receiver;
        tween.callWhenFinished = message;
        tween.enabled = false;
    }
}
