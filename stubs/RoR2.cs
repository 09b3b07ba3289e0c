// Stand-in for Risk of Rain 2, the game: only what the plug-in and its host call.
using UnityEngine;
using UnityEngine.Rendering;

namespace RoR2
{
    /// <summary>
    /// This enum has no members, unlike the game's, which has None for -1.
    /// </summary>
    public enum BodyIndex { }

    public class ResourceAvailability
    {
        private bool available;
        private Action onAvailable;

        public void CallWhenAvailable(Action callback)
        {
            onAvailable += callback;
            if (available)
                MakeAvailable();
        }

        public void MakeAvailable()
        {
            available = true;
            onAvailable?.Invoke();
            onAvailable = null;
        }
    }

    public static class BodyCatalog
    {
        public static ResourceAvailability availability = new ResourceAvailability();
        public static SkinDef[][] skins;
        private static GameObject[] bodyPrefabs;

        public static void SetBodyPrefabs(GameObject[] newBodyPrefabs)
        {
            bodyPrefabs = newBodyPrefabs;
            skins = Array.ConvertAll(newBodyPrefabs, body =>
                body.GetComponent<ModelLocator>().modelTransform.gameObject.GetComponent<ModelSkinController>().skins);
        }

        public static GameObject FindBodyPrefab(string bodyName) => Array.Find(bodyPrefabs, body => body.name == bodyName);

        public static BodyIndex FindBodyIndex(GameObject bodyObject) => (BodyIndex)Array.IndexOf(bodyPrefabs, bodyObject);
    }

    public class ModelLocator : MonoBehaviour
    {
        public Transform modelTransform;
    }

    public class ModelSkinController : MonoBehaviour
    {
        public SkinDef[] skins;
    }

    public class CharacterModel : MonoBehaviour
    {
        public struct RendererInfo
        {
            public Material defaultMaterial;
            public ShadowCastingMode defaultShadowCastingMode;
            public bool ignoreOverlays;
            public Renderer renderer;
        }
    }

    public class UnlockableDef : ScriptableObject { }

    public class SkinDef : ScriptableObject
    {
        public struct GameObjectActivation { }
        public struct MinionSkinReplacement { }
        public struct ProjectileGhostReplacement { }

        public struct MeshReplacement
        {
            public Mesh mesh;
            public Renderer renderer;
        }

        public Sprite icon;
        public string nameToken;
        public GameObject rootObject;
        public SkinDef[] baseSkins;
        public UnlockableDef unlockableDef;
        public GameObjectActivation[] gameObjectActivations;
        public CharacterModel.RendererInfo[] rendererInfos;
        public MeshReplacement[] meshReplacements;
        public MinionSkinReplacement[] minionSkinReplacements;
        public ProjectileGhostReplacement[] projectileGhostReplacements;

        // The game bakes the skin here; the plug-in hooks it.
        private void Awake() { }
    }

    public class Language
    {
        public readonly string name;
        private readonly Dictionary<string, string> strings = new();

        public Language(string name) => this.name = name;

        // The game reads its string files here; the plug-in hooks it.
        public void LoadStrings() { }

        public void SetStringByToken(string token, string localizedString) => strings[token] = localizedString;

        /// <summary>
        /// A missing token returns the token itself; the game's Language first falls back to
        /// English.
        /// </summary>
        public string GetLocalizedStringByToken(string token) => strings.GetValueOrDefault(token, token);
    }
}
