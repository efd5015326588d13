/*
 * Builds the splash scene under one Splash object that carries both SplashScreen and DownloadObb,
 * and wires each child screen into their fields. Every screen object is made through Obj with
 * false as its third argument and passed to Watch. The two splash entries each get a logo sprite,
 * a one-clip audio asset, 3 seconds of display and 1 of fade, and the screen is told to load the
 * hub scene next.
 */
using UnityEngine;
using static SceneKit;

/// <summary>
/// The first scene: the splash object (SplashScreen and DownloadObb), its two splash objects,
/// the loading bar, the error screen and the expansion-file download and loading screens.
/// </summary>
public static class SplashScene
{
    public const string kName = "Splash";

    public static void Build()
    {
        GameObject splash = Obj("Splash");
        SplashScreen screen = Add<SplashScreen>(splash);
        DownloadObb downloadObb = Add<DownloadObb>(splash);

        var objects = new SplashScreen.C_SplashObject[2];
        // For i = 0 and 1 the names come out as Splash1, SplashLogo1 and SplashSound1, then
        // Splash2, SplashLogo2 and SplashSound2.
        for (int i = 0; i < objects.Length; ++i)
        {
            GameObject shown = Watch(Obj("Splash" + (i + 1), splash, false));
            Add<UISprite>(Obj("Logo", shown)).spriteName = "SplashLogo" + (i + 1);
            var audio = ScriptableObject.CreateInstance<AudioVariationAsset>();
            Set(audio, "m_Clips", new[] { Clip("SplashSound" + (i + 1), 1.5f) });
            objects[i] = new SplashScreen.C_SplashObject { m_Object = shown, m_DisplayTime = 3f, m_AlphaTime = 1f, m_Audio = audio };
        }
        screen.m_Objects = objects;
        screen.m_LevelToLoad = HubScene.kName;

        GameObject loading = Watch(Obj("LoadingBar", splash, false));
        Set(screen, "m_LoadingSliderGameObject", loading);
        Set(screen, "m_LoadingSlider", Add<UISlider>(loading));

        screen.m_ErrorGUI = Watch(Obj("ErrorGUI", splash, false));
        screen.m_ErrorLabel = Add<UILabel>(Obj("ErrorLabel", screen.m_ErrorGUI));

        downloadObb.m_OBBDownloaderGUI = Watch(Obj("OBBDownloaderGUI", splash, false));
        UIButtonMessage button = Add<UIButtonMessage>(Obj("DownloadButton", downloadObb.m_OBBDownloaderGUI));
        // The button sends "OnClick" to the Splash object itself, where SplashScreen and
        // DownloadObb both sit.
        button.target = splash;
        button.functionName = "OnClick";

        downloadObb.m_OBBLoadingGUI = Watch(Obj("OBBLoadingGUI", splash, false));
        downloadObb.m_ProgressBar = Add<UISlider>(Obj("ProgressBar", downloadObb.m_OBBLoadingGUI));
        downloadObb.m_OBBLoadingCountLabel = Add<UILabel>(Obj("CountLabel", downloadObb.m_OBBLoadingGUI));
        downloadObb.m_OBBLoadingCountLabel.text = "1/2";
    }
}
