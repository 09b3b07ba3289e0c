/*
 * Adds a "Katarina" skin for the game's Mercenary character, using an asset bundle embedded in the
 * assembly. At startup Start loads the bundle, swaps the skin material's shader for the game's
 * deferred shader, hooks language loading to add the skin's display name, and schedules skin
 * creation for when the body catalog is ready. Skin creation builds a SkinDef from bundle assets,
 * appends it to the Mercenary model's skin list and writes that list back into the catalog. Each
 * field assignment runs through TryCatchThrow so a failure is logged with the name of the section
 * that failed.
 */
using BepInEx;
using UnityEngine;
using UnityEngine.Rendering;
using RoR2;
using MonoMod.RuntimeDetour.HookGen;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace KatarinaSkin
{
    [BepInPlugin("com.Valdevel.KatarinaSkin", "KatarinaSkin", "1.0.0")]
    public class KatarinaSkinPlugin : BaseUnityPlugin
    {
        /// <summary>
        /// Set at the start of Start, so InstanceLogger stays null until the plugin has started.
        /// </summary>
        internal static KatarinaSkinPlugin Instance { get; private set; }
        internal static BepInEx.Logging.ManualLogSource InstanceLogger => Instance?.Logger;

        /// <summary>
        /// Shared by the shader and skin code below, so it must be loaded before ReplaceShaders
        /// runs or the catalog callback fires.
        /// </summary>
        private static AssetBundle assetBundle;

        private void Start()
        {
            Instance = this;

            using (Stream manifestResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("KatarinaSkin.valdevelkatarinaskin"))
            {
                assetBundle = AssetBundle.LoadFromStream(manifestResourceStream);
            }

            // Skin creation is deferred because it needs BodyCatalog to find the Mercenary prefab
            // and its index.
            BodyCatalog.availability.CallWhenAvailable(BodyCatalogInit);

            // Hooking `RoR2.Language.LoadStrings` is perfect for modders that
            // want to update their language strings just as the game did so
            HookEndpointManager.Add(
                typeof(Language).GetMethod("LoadStrings"),
                new Action<Action<Language>, Language>(LanguageLoadStrings)
            );

            ReplaceShaders();
        }

        /// <summary>
        /// Collects the materials whose shader was swapped at startup.
        /// </summary>
        private static readonly List<Material> materialsWithRoRShader = new List<Material>();

        private static void ReplaceShaders()
        {
            materialsWithRoRShader.Add(LoadMaterialWithReplacedShader("Assets/Reources/marKatarinaMercenary.mat", "Hopoo Games/Deferred/Standard"));
        }

        private static Material LoadMaterialWithReplacedShader(string materialPath, string shaderName)
        {
            var material = assetBundle.LoadAsset<Material>(materialPath);

            // Shader.Find returns null when no shader with this name is loaded.
            material.shader = Shader.Find(shaderName);

            return material;
        }

        #region Localization
        private static void LanguageLoadStrings(Action<Language> orig, Language self)
        {
            // The original loader runs first so the game's own strings are in place before this
            // token is set.
            orig(self);
            // English name as the default for every language.
            self.SetStringByToken("VALDEVEL_SKIN_KATARINAMERCENARYSKIN_NAME", "Katarina");
            // Only "ru" gets a different name, matched case-insensitively through ToLower; any
            // other language keeps "Katarina".
            switch (self.name.ToLower())
            {
                case "ru":
            self.SetStringByToken("VALDEVEL_SKIN_KATARINAMERCENARYSKIN_NAME", "Катарина");
            break;
            }
        }
        #endregion Localization

        #region Adding the skin
        /// <summary>
        /// Replacement for SkinDef.Awake that never calls orig, so the original Awake is skipped
        /// while the hook is installed.
        /// </summary>
        static void Nothing(Action<SkinDef> orig, SkinDef self)
        {

        }
        private static void BodyCatalogInit()
        {
            // SkinDef.Awake is non-public, so it is looked up by reflection.
            var info = typeof(SkinDef).GetMethod("Awake", BindingFlags.NonPublic | BindingFlags.Instance);
            // ScriptableObject.CreateInstance runs Awake, so the no-op hook must be in place
            // before the skin is created.
            HookEndpointManager.Add(info, new Action<Action<SkinDef>, SkinDef>(Nothing));

            AddMercBodyKatarinaMercenarySkinSkin();

            // Unhooked afterwards so SkinDefs created later run their normal Awake.
            HookEndpointManager.Remove(info, new Action<Action<SkinDef>, SkinDef>(Nothing));
        }

        private static void AddMercBodyKatarinaMercenarySkinSkin()
        {
            var body = "MercBody";
            var skinString = "KatarinaMercenarySkin";

            try
            {
                //find the body's prefab object
                var bodyPrefab = BodyCatalog.FindBodyPrefab(body);

                //get the model locator
                var modelLocator = bodyPrefab.GetComponent<ModelLocator>();

                //get the transform of the model
                var model = modelLocator.modelTransform.gameObject;

                //get the model's CharacterModel and it's player skin controller
                var skinController = model.GetComponent<ModelSkinController>();

                // Includes inactive children; the skin below targets the fourth renderer found,
                // and an IndexOutOfRangeException occurs if there are fewer than four.
                var renderers = model.GetComponentsInChildren<Renderer>(true);

                var skin = ScriptableObject.CreateInstance<SkinDef>();

                TryCatchThrow("Icon", delegate ()
                {
                    skin.icon = assetBundle.LoadAsset<Sprite>("Assets\\SkinMods\\KatarinaSkin\\Icons\\KatarinaMercenarySkinIcon.png");
                });

                skin.name = skinString;
                skin.nameToken = "VALDEVEL_SKIN_KATARINAMERCENARYSKIN_NAME";

                //Pass the Character gameObject into this variable
                skin.rootObject = model;

                // The new skin is based on the body's first existing skin.
                TryCatchThrow("Base Skins", delegate ()
                {
                    skin.baseSkins = new SkinDef[]
                    {
                                skinController.skins[0]
                    };
                });

                TryCatchThrow("Unlockable Name", delegate ()
                {
                    skin.unlockableDef = null;
                });

                TryCatchThrow("Game Object Activations", delegate ()
                {
                    skin.gameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>();
                });

                TryCatchThrow("Renderer Infos", delegate ()
                {
                    skin.rendererInfos = new CharacterModel.RendererInfo[]
                    {
                                new CharacterModel.RendererInfo
                                {
                                  // Uses the same bundle path whose shader ReplaceShaders swapped
                                  // at startup.
                                  defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Reources/marKatarinaMercenary.mat"),
                                  defaultShadowCastingMode = ShadowCastingMode.On,
                                  ignoreOverlays = false,
                                  renderer = renderers[3]
                                }
                    };
                });

                TryCatchThrow("Mesh Replacements", delegate ()
                {
                    skin.meshReplacements = new SkinDef.MeshReplacement[]
                    {
                                new SkinDef.MeshReplacement
                                {
                                    mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\KatarinaSkin\\Meshes\\mesh_body.004.mesh"),
                                    renderer = renderers[3]
                                }
                    };
                });

                TryCatchThrow("Minion Skin Replacements", delegate ()
                {
                    skin.minionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>();
                });

                TryCatchThrow("Projectile Ghost Replacements", delegate ()
                {
                    skin.projectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>();
                });

                // Appends the skin: with three existing skins the array grows to four and the new
                // skin goes at index 3.
                Array.Resize<SkinDef>(ref skinController.skins, skinController.skins.Length + 1);
                skinController.skins[skinController.skins.Length - 1] = skin;

                // Writes the extended array back into the catalog's skins for the body, looked up
                // by the body's index.
                BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(bodyPrefab)] = skinController.skins;
            }
            catch (Exception ex)
            {
                InstanceLogger.LogWarning("Failed to add \"" + skinString + "\" skin to \"" + body + "\"");
                // When the failure came through TryCatchThrow, Message is that section's label and
                // InnerException holds the original error; otherwise Message is the raw error text
                // and InnerException may be null.
                InstanceLogger.LogWarning("Field causing issue: " + ex.Message);
                InstanceLogger.LogError(ex.InnerException);
            }
        }

        /// <summary>
        /// Runs action and rethrows any exception wrapped with message as its text, so the outer
        /// catch can report which section failed. A null action does nothing.
        /// </summary>
        private static void TryCatchThrow(string message, Action action)
        {
            try
            {
                action?.Invoke();
            }
            catch (Exception ex)
            {
                throw new Exception(message, ex);
            }
        }
        #endregion Adding the skin
    }
}
