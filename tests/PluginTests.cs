using RoR2;
using UnityEngine;
using Xunit;

public class PluginTests
{
    private const string NameToken = "VALDEVEL_SKIN_KATARINAMERCENARYSKIN_NAME";

    // Starts the plug-in on a new MercBody; the catalog must hold the model's skins.
    private static (GameObject model, SkinDef[] skins) Started(int rendererCount = 4)
    {
        var body = Host.MercBody(rendererCount);
        Host.Start(body);
        var model = body.GetComponent<ModelLocator>().modelTransform.gameObject;
        var skins = model.GetComponent<ModelSkinController>().skins;
        // An array can't grow, so adding a skin means a new array. This holds only if the same
        // array was also written back into BodyCatalog.skins.
        Assert.Same(skins, BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(body)]);
        return (model, skins);
    }

    [Fact]
    public void StartGivesTheBundledMaterialTheGameShader() =>
        Assert.Equal("Hopoo Games/Deferred/Standard", Started().skins[^1].rendererInfos[0].defaultMaterial.shader.name);

    [Fact]
    public void MercBodyGetsTheKatarinaSkin()
    {
        var (model, skins) = Started();
        var skin = skins[^1];
        // The model's own components come first and are not Renderers, then each child in order,
        // so index 3 is MercMesh3.
        var renderer = model.GetComponentsInChildren<Renderer>(true)[3];
        var info = Assert.Single(skin.rendererInfos);
        var mesh = Assert.Single(skin.meshReplacements);
        Assert.Equal(("KatarinaMercenarySkin", NameToken, "KatarinaMercenarySkinIcon", model, skins[0]),
            (skin.name, skin.nameToken, skin.icon.name, skin.rootObject, Assert.Single(skin.baseSkins)));
        Assert.Equal(("marKatarinaMercenary", renderer, "mesh_body.004", renderer),
            (info.defaultMaterial.name, info.renderer, mesh.mesh.name, mesh.renderer));
        // Summing the lengths checks that all three are empty arrays; a null one would throw
        // instead.
        Assert.Equal(0, skin.gameObjectActivations.Length + skin.minionSkinReplacements.Length + skin.projectileGhostReplacements.Length);
    }

    [Fact]
    public void BodyWithTooFewRenderersGetsNoSkinAndALoggedReason()
    {
        var log = new StringWriter();
        Console.SetOut(log);
        // With three renderers, only the default skin remains.
        Assert.Single(Started(3).skins);
        Assert.Contains("Failed to add \"KatarinaMercenarySkin\" skin to \"MercBody\"", log.ToString());
        Assert.Contains("Field causing issue: Renderer Infos", log.ToString());
    }

    [Fact]
    public void SkinNameIsRussianOnlyInRussian()
    {
        Started();
        // "ru" and "RU" both give Russian, so the language name is matched case-insensitively;
        // "en" and "de" give the English name.
        Assert.Equal(new[] { "Katarina", "Katarina", "Катарина", "Катарина" },
            Array.ConvertAll(new[] { "en", "de", "ru", "RU" }, name => Host.LoadLanguage(name).GetLocalizedStringByToken(NameToken)));
    }
}
