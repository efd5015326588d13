using UnityEngine;
using static SceneKit;

/// <summary>
/// The main scene that the splash loads (DownloadObb's m_MainSceneName). Each area adds its
/// builder call here.
/// </summary>
public static class HubScene
{
    public const string kName = "Puppy_Parlour_Main";

    public static void Build()
    {
        Add<UnloadUnusedAssetsOnStart>(Obj("UnloadUnusedAssetsOnStart"));
    }
}
