using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using static SceneKit;

/// <summary>
/// The pets' details: their fur in the camera's alpha pre-pass (the bear's and each child's at its
/// own layer index and height, the bear's scarf masking it), their blinking eyes, their feet (a
/// trigger under each foot bone that the walk clip's events show as the foot lands, meeting the
/// footstep controller's ground box under the model, on the layer that only feet meet; the chase's
/// bear has them too), the bear's clip events (its shake's sound and the camera's shake), and the
/// camera's sway. The run prints the pets' footsteps and the fur objects in the pre-pass.
/// </summary>
public static class HubDetail
{
    public const int kFootContactLayer = 10;
    public const int kFurPrePassLayer = 11;

    public static void Build(HubContext hub)
    {
        LayerMask.SetLayerName(kFootContactLayer, "FootContact");
        LayerMask.SetLayerName(kFurPrePassLayer, FurShader.kPrePassLayerName);
        for (int layer = 0; layer < 32; ++layer)
        {
            if (layer != kFootContactLayer)
            {
                Physics.IgnoreLayerCollision(kFootContactLayer, layer);
            }
        }

        Sway sway = Add<Sway>(hub.Camera);
        sway.m_XAxis.m_Extent = 0.03f;
        sway.m_XAxis.m_Speed = 0.5f;
        sway.m_YAxis.m_Extent = 0.02f;
        sway.m_YAxis.m_Speed = 0.7f;
        sway.m_ZAxis.m_Extent = 0f;

        var prePass = new Material((Shader)null) { name = "FurAlphaPrePass" };
        GameObject contact = Prefab("FootContact", go =>
        {
            go.layer = kFootContactLayer;
            SphereCollider foot = Add<SphereCollider>(go);
            foot.radius = 0.1f;
            foot.isTrigger = true;
        });

        GameObject bear = hub.Managers.GetComponent<PetManager>().m_MainPetPrefab.GetComponent<Pet>().m_ModelPrefab;
        HubChase.InPrefab(() =>
        {
            HubChase.Footsteps(bear);
            Model(bear, "BigBear", 0, 1f, prePass, contact);
            Add<NegativeFurShader>(bear.transform.Find("BigBear/Bear_Scarf_Mesh").gameObject).m_MaskMaterial = new Material((Shader)null) { name = "FurMask" };
            Add<AnimationEventListener>(bear);
        });
        foreach (CharacterChooser.CharacterChoice choice in hub.Managers.GetComponent<CharacterChooser>().m_Choices)
        {
            GameObject model = choice.m_CharacterPrefab.GetComponent<Pet>().m_ModelPrefab;
            HubChase.InPrefab(() => Model(model, choice.m_Name, 1, 0.5f, prePass, contact));
        }
        // The chase's bear runs the same walk clip.
        FieldInfo chaser = typeof(RunnerJigsawMain).GetField("m_ChaserPrefab", BindingFlags.Instance | BindingFlags.NonPublic);
        HubChase.InPrefab(() => Feet(((Transform)chaser.GetValue(GameObject.Find("Chase").GetComponent<RunnerJigsawMain>())).gameObject, "BigBear", contact));

        Watches();
    }

    /// <summary>A pet model's fur, eyes and feet.</summary>
    static void Model(GameObject model, string name, int furIndex, float height, Material prePass, GameObject contact)
    {
        GameObject fur = Obj(name + "_Fur", model);
        fur.transform.localPosition = new Vector3(0f, height, 0f);
        Add<SkinnedMeshRenderer>(fur).sharedMaterials = new[] { new Material((Shader)null) { name = name + "_Fur" } };
        FurShader shader = Add<FurShader>(fur);
        shader.m_LayerIndex = furIndex;
        shader.m_PrePassMaterial = prePass;

        GameObject eyes = Obj(name + "_Eyes", model);
        Add<SkinnedMeshRenderer>(eyes).sharedMaterials = new[] { new Material((Shader)null) { name = name + "_Eyes" } };
        CharacterTextureBlink blink = Add<CharacterTextureBlink>(eyes);
        Set(blink, "m_NormalFace", new Texture2D(1, 1) { name = name + "_EyesOpen" });
        Set(blink, "m_BlinkFace", new Texture2D(1, 1) { name = name + "_EyesShut" });
        Feet(model, name, contact);
    }

    /// <summary>A model's feet, and the footstep trigger on its footstep controller's object.</summary>
    static void Feet(GameObject model, string name, GameObject contact)
    {
        Transform rig = model.transform.Find(name + "_Rig") ?? Obj(name + "_Rig", model).transform;
        foreach ((string foot, float x) in new[] { ("LeftFoot", -0.15f), ("RightFoot", 0.15f) })
        {
            GameObject bone = Obj(name + "_" + foot, rig.gameObject);
            bone.transform.localPosition = new Vector3(x, 0.05f, 0.2f);
            AnimationEventBoneAttachment attachment = Add<AnimationEventBoneAttachment>(model);
            Set(attachment, "m_EventName", foot);
            Set(attachment, "m_PrefabToSpawn", contact);
            Set(attachment, "m_BoneAttachment", bone.transform);
        }

        GameObject steps = model.transform.Find("Footsteps").gameObject;
        steps.layer = kFootContactLayer;
        BoxCollider ground = Add<BoxCollider>(steps);
        ground.center = new Vector3(0f, -0.05f, 0.2f);
        ground.size = new Vector3(1f, 0.1f, 1f);
    }

    /// <summary>Each pet's footstep as it lands (its surface and where its particles are), and the fur objects that the pre-pass
    /// handed an alpha texture, with their layers.</summary>
    static void Watches()
    {
        const BindingFlags kPrivate = BindingFlags.Instance | BindingFlags.NonPublic;
        FieldInfo cooldown = typeof(CharacterFootstepController).GetField("m_Cooldown", kPrivate);
        FieldInfo surface = typeof(CharacterFootstepController).GetField("m_CurrentSurface", kPrivate);
        FieldInfo emitter = typeof(CharacterFootstepController).GetField("m_ParticleTransform", kPrivate);
        foreach (bool main in new[] { true, false })
        {
            string shown = null;
            WatchValue(() =>
            {
                Pet pet = main ? (PetManager.HasMainPet ? PetManager.MainPet : null) : (PetManager.HasSecondaryPet ? PetManager.SecondaryPet : null);
                CharacterFootstepController steps = pet != null ? pet.GetComponentInChildren<CharacterFootstepController>() : null;
                if (steps == null || (float)cooldown.GetValue(steps) <= 0f)
                {
                    return shown = null;
                }
                Vector3 at = ((Transform)emitter.GetValue(steps)).position;
                return shown ?? (shown = pet.m_PetName + " footstep on " + ((FootstepEffect)surface.GetValue(steps)).Environment + " at "
                    + at.x.ToString("0.00", CultureInfo.InvariantCulture) + ", " + at.z.ToString("0.00", CultureInfo.InvariantCulture));
            });
        }
        WatchValue(() =>
        {
            var furs = new List<FurShader>(Object.FindObjectsOfType<FurShader>());
            furs.RemoveAll(f => !(f.GetComponent<Renderer>().sharedMaterial.GetTexture(FurShader.kAlphaTextureName) is RenderTexture));
            furs.Sort((a, b) => a.Index.GetIndex().CompareTo(b.Index.GetIndex()));
            return furs.Count == 0 ? null : "Fur pre-pass: " + string.Join(", ", furs.ConvertAll(f => f.name + " in layer " + f.Index.GetIndex()));
        });
    }
}
