// The host's part: what the game and BepInEx do, on the stand-ins in stubs/.
using KatarinaSkin;
using RoR2;
using UnityEngine;

public static class Host
{
    /// <summary>
    /// Builds a body whose ModelLocator points at a separate model object. The model holds a skin
    /// controller with one default skin and rendererCount child renderers. The tests' skin binds
    /// the fourth renderer, so a count of 3 leaves it without one.
    /// </summary>
    public static GameObject MercBody(int rendererCount = 4)
    {
        var body = new GameObject("MercBody");
        var model = new GameObject("mdlMerc");
        body.AddComponent<ModelLocator>().modelTransform = model.transform;
        var defaultSkin = ScriptableObject.CreateInstance<SkinDef>();
        defaultSkin.name = "skinMercDefault";
        model.AddComponent<ModelSkinController>().skins = new[] { defaultSkin };
        for (var i = 0; i < rendererCount; i++)
            new GameObject("MercMesh" + i) { transform = { parent = model.transform } }.AddComponent<Renderer>();
        return body;
    }

    /// <summary>
    /// The order matters: the catalog holds the body before the plug-in's Awake and Start run
    /// inside AddComponent, and MakeAvailable comes last, so anything queued with CallWhenAvailable
    /// sees the body.
    /// </summary>
    public static void Start(GameObject body)
    {
        BodyCatalog.SetBodyPrefabs(new[] { body });
        new GameObject("BepInEx_Manager").AddComponent<KatarinaSkinPlugin>();
        BodyCatalog.availability.MakeAvailable();
    }

    /// <summary>
    /// Each call makes a new Language with no strings of its own, so a token stays untranslated
    /// unless a hook on LoadStrings sets it.
    /// </summary>
    public static Language LoadLanguage(string name)
    {
        var language = new Language(name);
        language.LoadStrings();
        return language;
    }

    public static void Main(string[] languageNames)
    {
        var body = MercBody();
        Start(body);
        foreach (var name in languageNames)
            Console.WriteLine(name + ": " + LoadLanguage(name).GetLocalizedStringByToken("VALDEVEL_SKIN_KATARINAMERCENARYSKIN_NAME"));
        // The list pattern matches only a rendererInfos array of exactly one entry, for example
        // the added skin. The default skin has no array, so only its name is printed.
        foreach (var skin in BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(body)])
            Console.WriteLine(skin.rendererInfos is [var info]
                ? $"{skin.name}: {info.defaultMaterial.name} ({info.defaultMaterial.shader.name}), {skin.meshReplacements[0].mesh.name}"
                : skin.name);
    }
}
