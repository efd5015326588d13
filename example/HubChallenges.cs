/*
 * Builds the hub's challenge features. It adds the player stats to the singleton container and
 * builds a toaster whose background fades in and out. It also builds a challenges screen that
 * starts hidden, is toggled by a Roaming-group button and is closed by its own button. A
 * celebration object passes the friends challenge's completion on to a particle trigger. Each
 * watch returns null when there is nothing to report, so text appears only for a showing toast,
 * non-zero credit or unlock keys that are set.
 */
using System.Collections.Generic;
using UnityEngine;
using static SceneKit;

/// <summary>
/// The challenges in the hub: the player's stats on the scene's singleton container (they start
/// the challenges' tracking), the toaster, the challenges screen that a Roaming button opens (one
/// row a visible challenge, the overall completion), and the celebration when the friends
/// challenge completes. The run prints each toast, the credit and the unlock keys set.
/// </summary>
public static class HubChallenges
{
    public static void Build(HubContext hub)
    {
        Add<PlayerStats>(Obj("SingletonContainer"));

        ChallengeToaster toaster = Add<ChallengeToaster>(Obj("ChallengeToaster", hub.Gui.gameObject));
        UISprite background = Add<UISprite>(Obj("ToasterBackground", toaster.gameObject));
        // The show tween takes the white background from alpha 0 to 1 and the hide tween takes it
        // from 1 back to 0, each over the 0.3 seconds that Fade gives.
        Set(toaster, "m_ShowTweens", new UITweener[] { Fade(background, new Color(1f, 1f, 1f, 0f), Color.white) });
        Set(toaster, "m_HideTweens", new UITweener[] { Fade(background, Color.white, new Color(1f, 1f, 1f, 0f)) });
        UILabel title = Add<UILabel>(Obj("ToasterTitleLabel", toaster.gameObject));
        UILabel name = Add<UILabel>(Obj("ToasterChallengeLabel", toaster.gameObject));
        Set(toaster, "m_ToasterTitleLabel", title);
        Set(toaster, "m_ChallengeTitleLabel", name);
        Set(toaster, "m_ChallengeSprite", Add<UISprite>(Obj("ToasterIcon", toaster.gameObject)));
        Set(toaster, "m_OnToasterSfx", HubContext.Sound("ToasterSound"));
        // The watch outlives Build, so it checks the toaster for null first; both label texts are
        // read only while the toaster is showing.
        WatchValue(() => toaster != null && toaster.isShowing ? "Toast: " + title.text + " " + name.text : null);

        // The false argument creates the screen inactive, so it stays hidden until the Roaming
        // button toggles its activation component.
        GameObject screen = Obj("ChallengesScreen", hub.Gui.gameObject, false);
        Add<GameObjectActivation>(screen);
        ActionsPanel panel = Add<ActionsPanel>(screen);
        GameObject scroll = Obj("ChallengesPanel", screen);
        Add<UIPanel>(scroll);
        Set(panel, "m_DraggablePanel", Add<UIDraggablePanel>(scroll));
        UITable table = Add<UITable>(Obj("ChallengesTable", scroll));
        // With one column the table stacks the challenge rows vertically, one row per line.
        table.columns = 1;
        Set(panel, "m_Table", table);
        // Rows are built by Row into a prefab, and the panel receives that prefab's
        // ActionsPanelItem component.
        Set(panel, "m_ItemPrefab", Prefab("ChallengeRow", Row).GetComponent<ActionsPanelItem>());
        GameObject completion = Obj("ChallengesCompletion", screen);
        Add<UILabel>(completion);
        Set(Add<ChallengeCompletionLabel>(completion), "m_Rate", 0.5f);
        HubContext.Button("ChallengesCloseButton", screen, screen, "Deactivate");
        hub.GroupObjects("Roaming").Add(HubContext.Button("ChallengesButton", hub.Gui.gameObject, screen, "Toggle"));

        GameObject celebration = Obj("Celebration");
        ParticleTrigger particles = Add<ParticleTrigger>(celebration);
        particles.m_ParticleSystem = Add<ParticleSystem>(celebration);
        OnChallengeCompletion relay = Add<OnChallengeCompletion>(celebration);
        // FindByKey runs now, at build time, so the challenge with this key must already be loaded
        // in GameChallenges.
        Set(relay, "m_Challenge", GameChallenges.instance.FindByKey("Chall_Friends"));
        Set(relay, "m_Message", ParticleTrigger.ACTIVMSG);

        WatchValue(() => GameCredit.Instance.InGameCredit != 0 ? "Credit " + GameCredit.Instance.InGameCredit : null);
        // The key list is collected once, here; a challenge whose reward array is null contributes
        // an empty array instead of failing AddRange.
        var unlocks = new List<string>();
        foreach (ChallengeObject challenge in GameChallenges.instance.m_Actions)
        {
            unlocks.AddRange(challenge.m_UnlockKeyRewards ?? new string[0]);
        }
        // A key counts as unlocked when its PlayerPrefs integer is 1, with unset keys defaulting
        // to 0; for example, keys A and B with only B set print "Unlocked B".
        WatchValue(() => unlocks.Exists(k => PlayerPrefs.GetInt(k, 0) == 1) ? "Unlocked " + string.Join(", ", unlocks.FindAll(k => PlayerPrefs.GetInt(k, 0) == 1)) : null);
    }

    static TweenColor Fade(UIWidget widget, Color from, Color to)
    {
        // The tween sits on the widget's own object so that it drives that widget's colour.
        TweenColor tween = Add<TweenColor>(widget.gameObject);
        tween.from = from;
        tween.to = to;
        tween.duration = 0.3f;
        return tween;
    }

    /// <summary>A row of the challenges screen: name, progress text and bar, icon, complete mark, reward.</summary>
    static void Row(GameObject go)
    {
        ActionsPanelItem item = Add<ActionsPanelItem>(go);
        Add<UIDragPanelContents>(go);
        Set(item, "m_ItemName", Add<UILabel>(Obj("Name", go)));
        Set(item, "m_ItemProgressLabel", Add<UILabel>(Obj("Progress", go)));
        Set(item, "m_ItemSprite", Add<UISprite>(Obj("Icon", go)));
        Set(item, "m_ProgressBar", Add<UISprite>(Obj("ProgressBar", go)));
        Set(item, "m_CompleteSpriteGo", Obj("Complete", go));
        // The reward label is nested one level deeper, inside its own Reward object.
        Set(item, "m_CurrencyRewardLabel", Add<UILabel>(Obj("RewardLabel", Obj("Reward", go))));
    }
}
