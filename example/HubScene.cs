using UnityEngine;
using static SceneKit;

/// <summary>
/// The main scene that the splash loads (DownloadObb's m_MainSceneName): the list of the hub's
/// area builders. HubCore makes the camera, GUI, managers and pets and hands the others a
/// HubContext; each area adds its own objects and its builder call here.
/// </summary>
public static class HubScene
{
    public const string kName = "Puppy_Parlour_Main";

    public static void Build()
    {
        Add<UnloadUnusedAssetsOnStart>(Obj("UnloadUnusedAssetsOnStart"));
        HubContext hub = HubCore.Build();
        HubChooser.Build(hub);
        HubNavigation.Build(hub);
        HubChores.Build(hub);
        HubTutorial.Build(hub);
        HubChallenges.Build(hub);
        HubSettings.Build(hub);
        HubMinigames.Build(hub);
        HubRunner.Build(hub);
        HubLeafGrab.Build(hub);
        HubRockPool.Build(hub);
        HubChase.Build(hub);
        HubDetail.Build(hub);
        HubBugHunt.Build(hub);
        HubShop.Build(hub);
        HubCloset.Build(hub);
    }
}
