/*
 * Checks the pets' small effects in the hub after choosing Max: the fur pre-pass camera, footstep
 * effects and blinking. RenderProbe is attached to the pre-pass camera and records each fur
 * object's material and layer at the moment that camera renders. Comparing this with their state
 * between frames shows that the pre-pass swaps them in and back. The other tests drive effects by
 * sending the model's HideObject and ShowObject messages and stepping frames, with times read from
 * Time.time.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The pets' details: the fur pre-pass, footsteps, blinking.</summary>
public class HubDetailTests : TestGame
{
    /// <summary>
    /// From the start of the game to the hub with Max chosen.
    /// </summary>
    const string kRoaming = "wait 9\ntap MaxChooser(Clone)\nwait 8\n";

    static void Step(int frames) { for (int i = 0; i < frames; ++i) EngineHost.Step(); }

    /// <summary>Notes what the pre-pass camera renders: each fur object and the scarf with its material and layer.</summary>
    class RenderProbe : MonoBehaviour
    {
        public readonly List<string> Seen = new List<string>();

        /// <summary>
        /// Called before each render of the camera it sits on, adding three entries per render; two
        /// fur layers give six entries in one frame.
        /// </summary>
        void OnPreRender()
        {
            foreach (string name in new[] { "BigBear_Fur", "Max_Fur", "Bear_Scarf_Mesh" })
            {
                GameObject go = GameObject.Find(name);
                Seen.Add(name + " " + go.GetComponent<Renderer>().sharedMaterial.name + " " + LayerMask.LayerToName(go.layer));
            }
        }
    }

    [Fact]
    public void TheFurPrePassRendersEachFurLayerByDepthAndHandsBackItsAlphaTextureUntilItsManagerGoes()
    {
        Run(kRoaming + "quit\n");
        RenderProbe probe = GameObject.Find("FurCamera").AddComponent<RenderProbe>();
        Step(1);

        // The bear's layer renders first (made first, when it was alone), each fur object drawn for its layer only, the scarf masking.
        Assert.Equal(new[]
        {
            "BigBear_Fur FurAlphaPrePass FurPrePass", "Max_Fur Max_Fur Default", "Bear_Scarf_Mesh FurMask FurPrePass",
            "BigBear_Fur BigBear_Fur Default", "Max_Fur FurAlphaPrePass FurPrePass", "Bear_Scarf_Mesh FurMask FurPrePass",
        }, probe.Seen);
        // The furs are sorted by depth along the camera's forward axis, nearest first.
        Transform camera = Camera.main.transform;
        var furs = new List<Renderer> { GameObject.Find("BigBear_Fur").GetComponent<Renderer>(), GameObject.Find("Max_Fur").GetComponent<Renderer>() };
        furs.Sort((a, b) => Vector3.Dot(a.transform.position - camera.position, camera.forward).CompareTo(Vector3.Dot(b.transform.position - camera.position, camera.forward)));
        // The two depths must differ, or the order and the depth indexes checked below would not
        // be fixed.
        Assert.NotEqual(Vector3.Dot(furs[0].transform.position - camera.position, camera.forward), Vector3.Dot(furs[1].transform.position - camera.position, camera.forward), 2);

        // Back to their own materials and layers: the nearer has the higher depth index, each its own layer's alpha texture.
        Material near = furs[0].sharedMaterial, far = furs[1].sharedMaterial;
        Assert.Equal(new[] { furs[0].name, furs[1].name }, new[] { near.name, far.name });
        Assert.True(furs.TrueForAll(f => f.gameObject.layer == 0) && GameObject.Find("Bear_Scarf_Mesh").GetComponent<Renderer>().sharedMaterial.name == "Default-Material");
        Assert.Equal(new[] { 1f, 0f }, new[] { near.GetFloat(FurShader.kDepthIndexName), far.GetFloat(FurShader.kDepthIndexName) });
        var nearAlpha = (RenderTexture)near.GetTexture(FurShader.kAlphaTextureName);
        Assert.NotSame(nearAlpha, far.GetTexture(FurShader.kAlphaTextureName));
        // Each alpha texture is half the screen's size in each direction.
        Assert.Equal(new[] { Screen.width / 2, Screen.height / 2 }, new[] { nearAlpha.width, nearAlpha.height });

        // The manager takes its hidden pre-pass camera's object with it.
        Object.Destroy(Camera.main.GetComponent<FurLayerManager>());
        // Destroy takes effect at the end of the frame, so a step is needed before the camera
        // object is gone.
        Step(1);
        Assert.Null(GameObject.Find("FurCamera"));
    }

    [Fact]
    public void AFootLandingPlaysTheSurfacesEffectOnceWithinTheCooldown()
    {
        // Reaching the treehouse puts a forest footstep in the log.
        string[] lines = Run(kRoaming + "tap Treehouse\nwait 8\nquit\n");
        Assert.True(Line(lines, "Camera at TreehouseTarget") < Line(lines, "Bear footstep on Forest at"));

        GameObject model = PetManager.MainPet.transform.GetChild(0).gameObject;
        Transform steps = model.transform.Find("Footsteps");
        // Changing the surface swaps the dust effect on the next frame.
        steps.GetComponent<CharacterFootstepController>().SetSurfaceType(EEnvironment.Meadow);
        Step(1);
        Assert.Null(steps.Find("ForestDust(Clone)"));
        ParticleSystem dust = steps.Find("MeadowDust(Clone)").GetComponent<ParticleSystem>();

        // Hiding and then showing a foot makes it land.
        model.SendMessage("HideObject", "LeftFoot");
        model.SendMessage("HideObject", "RightFoot");
        Step(4);
        model.SendMessage("ShowObject", "LeftFoot");
        Step(1);
        model.SendMessage("ShowObject", "RightFoot");
        Step(1);
        // The right foot, within the cooldown, leaves the effect where the left put it.
        Assert.True(Vector3.Distance(model.transform.Find("BigBear_Rig/BigBear_LeftFoot").position, dust.transform.position) < 1e-4f);

        // Four frames later the right foot lands again, now past the cooldown, and the effect
        // moves to it.
        model.SendMessage("HideObject", "RightFoot");
        Step(4);
        model.SendMessage("ShowObject", "RightFoot");
        Step(1);
        Assert.True(Vector3.Distance(model.transform.Find("BigBear_Rig/BigBear_RightFoot").position, dust.transform.position) < 1e-4f);
    }

    [Fact]
    public void TheEyesCloseAndOpenOnTheBlinkTimer()
    {
        Run(kRoaming + "quit\n");
        Material eyes = GameObject.Find("BigBear_Eyes").GetComponent<Renderer>().sharedMaterial;
        // Each change of the eye texture is noted with the game time at which it happened.
        var changes = new List<(string, float)>();
        for (int i = 0; i < 200; ++i)
        {
            string face = eyes.mainTexture.name;
            Step(1);
            if (eyes.mainTexture.name != face)
            {
                changes.Add((eyes.mainTexture.name, Time.time));
            }
        }

        Assert.Equal(new[] { "BigBear_EyesShut", "BigBear_EyesOpen", "BigBear_EyesShut", "BigBear_EyesOpen" }, changes.GetRange(0, 4).ConvertAll(c => c.Item1));
        // The eyes stay shut for 0.1 to 0.15 s, then stay open for 1.5 to 3.05 s before the next
        // blink.
        Assert.InRange(changes[1].Item2 - changes[0].Item2, 0.1f, 0.15f);
        Assert.InRange(changes[2].Item2 - changes[1].Item2, 1.5f, 3.05f);
    }
}
