using System.Collections.Generic;
using UnityEngine;
using static SceneKit;

/// <summary>
/// Settings and device services in the hub: the settings screen that a Roaming button opens
/// (volume sliders and their labels, the subtitles and reminders toggles, texts through the
/// game's localising components, a button shown only when signed in, a debug panel), the
/// reminders scheduled while the app is paused, the rate-the-game prompt, and the detail level
/// chosen from the device's values (with the atlas and the fur manager it adjusts).
/// </summary>
public static class HubSettings
{
    public static void Build(HubContext hub)
    {
        GameObject screen = Obj("SettingsScreen", hub.Gui.gameObject, false);
        Add<GameObjectActivation>(screen);
        Add<DisablePerPlatform>(screen).iPhone4 = true;
        hub.GroupObjects("Roaming").Add(HubContext.Button("SettingsButton", hub.Gui.gameObject, screen, "Toggle"));
        HubContext.Button("SettingsCloseButton", screen, screen, "Deactivate");

        UILabel title = Localised(Obj("SettingsTitle", screen), "Settings_Title");
        LanguageScale scale = Add<LanguageScale>(title.gameObject);
        scale.m_Scales = new[] { new LanguageScale.C_LanguageScaleInfo { m_LanguageKey = "fr", m_Scale = 0.8f } };

        Volume(screen, "Music", "Settings_Music", UserDataDistributor.eUserDataType.MusicVolume);
        Volume(screen, "Sounds", "Settings_Sounds", UserDataDistributor.eUserDataType.SFXVolume);
        Add<ToggleSubtitles>(Toggle(screen, "Subtitles").gameObject);
        Add<ToggleNotifications>(Toggle(screen, "Notifications").gameObject);

        GameObject achievements = Obj("AchievementsButton", screen);
        Set(Add<DisableByPlatform>(achievements), "m_RequiresSignedIn", true);
        GameObject debug = Obj("DebugPanel", screen);
        Add<OnlyInDebugBuild>(debug);
        HubContext.Button("GivePointsButton", debug, hub.Managers, "MESSAGE_GivePoints");

        NotificationsHandler notifications = Add<NotificationsHandler>(hub.Managers);
        notifications.m_NotificationEvents = new List<NotificationsHandler.C_NotificationEvent>
        {
            new NotificationsHandler.C_NotificationEvent { m_TimeType = NotificationsHandler.eNotificationTimeType.AddToCurrentDate, m_Day = 1, m_LocalizedMessageKey = "Notify_Missing" },
            new NotificationsHandler.C_NotificationEvent { m_TimeType = NotificationsHandler.eNotificationTimeType.AddToCurrentDate, m_Day = 3, m_LocalizedMessageKey = "Notify_Bath" },
        };

        RateGame(hub);
        Detail(hub);
    }

    static UILabel Localised(GameObject go, string key)
    {
        UILabel label = Add<UILabel>(go);
        Add<UILocalize>(go).key = key;
        return label;
    }

    /// <summary>A volume slider linked to its volume, and a label showing it.</summary>
    static void Volume(GameObject screen, string name, string key, UserDataDistributor.eUserDataType type)
    {
        UISlider slider = Add<UISlider>(Obj(name + "Slider", screen));
        Add<UserDataReplaceSlider>(slider.gameObject).Type = type;
        UILabel label = Localised(Obj(name + "Label", screen), key);
        UserDataReplace replace = Add<UserDataReplace>(label.gameObject);
        replace.Type = type;
        replace.Tag = UserDataDistributor.GetDefaultReplacementTagForType(type);
    }

    /// <summary>A two-state toggle (NAMEOff, NAMEOn) with its label, whose text is its key.</summary>
    static BS_Toggle Toggle(GameObject screen, string name)
    {
        GameObject label = Obj(name + "Label", screen);
        Add<UILabel>(label).text = "Settings_" + name;
        Add<LocaliseKeyReplace>(label);
        BS_Toggle toggle = Add<BS_Toggle>(Obj(name + "Toggle", screen));
        toggle.m_States = new[] { Obj(name + "Off", toggle.gameObject), Obj(name + "On", toggle.gameObject) };
        return toggle;
    }

    /// <summary>The rate-the-game prompt: its panel, the store's name and icon for the platform, rate and later buttons.</summary>
    static void RateGame(HubContext hub)
    {
        GameObject rate = Obj("RateGame", hub.Gui.gameObject);
        RateGameGUI gui = Add<RateGameGUI>(rate);
        GameObject panel = Watch(Obj("RatePanel", rate, false));
        Set(gui, "m_GuiObject", panel);
        Set(gui, "m_ShowAfterXMinutes", 1f);
        Set(gui, "m_RateGameTracker", Resources.Load<TrackingInfo>("Trackers/RatedGame"));
        Localised(Obj("RatePromptLabel", panel), "Rate_Prompt");
        UIPlatformSwitcher store = Add<UIPlatformSwitcher>(Obj("RateStore", panel));
        Set(store, "m_Sprite", Add<UISprite>(Obj("RateStoreIcon", store.gameObject)));
        Set(store, "m_Label", Add<UILabel>(Obj("RateStoreLabel", store.gameObject)));
        Set(store, "m_AndroidSpriteName", "Icon_GooglePlay");
        Set(store, "m_iosSpriteName", "Icon_AppStore");
        Set(store, "m_AndroidLabelKey", "Rate_Store_Android");
        Set(store, "m_IosLabelKey", "Rate_Store_iOS");
        HubContext.Button("RateButton", panel, rate, "MESSAGE_ShowRateApp");
        HubContext.Button("RateLaterButton", panel, rate, "MESSAGE_Close");
    }

    /// <summary>The detail adjuster with its three Android settings and rules (low memory or an old
    /// model: low; a newer GPU: high; else mid), the hub's atlas and the camera's fur manager.</summary>
    static void Detail(HubContext hub)
    {
        Add<FurLayerManager>(hub.Camera);
        GameObject atlas = Obj("HubAtlas", hub.Gui.gameObject);
        Add<UIAtlas>(atlas).spriteMaterial = new Material((Shader)null) { name = "HubAtlas", mainTexture = new Texture2D(1, 1) { name = "HubAtlas" } };
        EngineHost.RegisterResource("HubAtlas_Low", new Texture2D(1, 1) { name = "HubAtlas_Low" });

        DetailAdjuster detail = Add<DetailAdjuster>(Obj("DetailAdjuster"));
        detail.AndroidDefault = DetailAdjuster.eAndroidLevel.Mid;
        detail.AndroidLow = new DetailAdjuster.DetailSetting
        {
            m_QualitySetting = 1, m_OverrideResolution = true, m_ResolutionOverrideX = 0.5f, m_ResolutionOverrideY = 0.5f,
            m_OverrideAtlases = true, m_AtlasOverrides = new List<DetailAdjuster.AtlasTextureOverride> { new DetailAdjuster.AtlasTextureOverride { m_Atlas = atlas, m_ReplacementTextureName = "HubAtlas_Low" } },
            m_OverrideFurManager = true, m_FurMaxLayers = 1, m_FurAlphaTextureScale = 0.25f, m_FurUsesNegativeRendering = false,
        };
        detail.AndroidMid = new DetailAdjuster.DetailSetting { m_QualitySetting = 3, m_OverrideFurManager = true, m_FurMaxLayers = 2, m_FurAlphaTextureScale = 0.5f };
        detail.AndroidHigh = new DetailAdjuster.DetailSetting { m_QualitySetting = 5, m_OverrideFurManager = true, m_FurMaxLayers = 4 };
        detail.AndroidLowRules.Add(new DetailAdjuster.AndroidRule { RuleType = DetailAdjuster.eRuleType.intRule, SystemSetting = DetailAdjuster.eSystemSetting.systemMemorySize, Comparison = DetailAdjuster.eIntComparison.Smaller, Limit = 1024 });
        detail.AndroidLowRules.Add(new DetailAdjuster.AndroidRule { RuleType = DetailAdjuster.eRuleType.stringRule, SystemSetting = DetailAdjuster.eSystemSetting.deviceModel, Names = "GT-I9100, GT-S5830" });
        detail.AndroidHighRules.Add(new DetailAdjuster.AndroidRule { RuleType = DetailAdjuster.eRuleType.stringRule, SystemSetting = DetailAdjuster.eSystemSetting.graphicsDeviceName, Names = "Adreno (TM) 5, Adreno (TM) 6, Mali-G" });
    }
}
