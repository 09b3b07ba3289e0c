// Stand-in for the Unity engine: only what the plug-in and its host call.
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        internal Object Call(string method)
        {
            GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
            return this;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => (T)new T().Call("Awake");
    }

    public class Component : Object
    {
        public GameObject gameObject;
    }

    public class MonoBehaviour : Component { }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new();

        /// <summary>
        /// Only a setter that appends to the new parent's children. Unity also detaches the
        /// transform from its old parent and has a getter.
        /// </summary>
        public Transform parent { set => value.children.Add(this); }
    }

    public class Renderer : Component { }

    public class GameObject : Object
    {
        private readonly List<Component> components = new();

        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            // Start runs here at once; Unity runs it later, before the first frame update.
            component.Call("Awake").Call("Start");
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// includeInactive is ignored, since these objects have no active state.
        /// </summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive) =>
            components.OfType<T>().Concat(transform.children.SelectMany(child => child.gameObject.GetComponentsInChildren<T>(includeInactive))).ToArray();
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new Shader; Unity returns null for an unknown shader.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public Shader shader;
    }

    public class Sprite : Object { }

    public class Mesh : Object { }

    // Here a bundle is plain text, the path of each asset it holds one a line.
    public class AssetBundle : Object
    {
        private Dictionary<string, Object> assets;

        public static AssetBundle LoadFromStream(Stream stream) => new AssetBundle
        {
            assets = new StreamReader(stream).ReadToEnd().Split('\n', StringSplitOptions.RemoveEmptyEntries)
                .ToDictionary(path => path, path => (Object)null, StringComparer.OrdinalIgnoreCase)
        };

        public T LoadAsset<T>(string name) where T : Object, new()
        {
            name = name.Replace('\\', '/');
            return assets.ContainsKey(name) ? (T)(assets[name] ??= new T { name = Path.GetFileNameWithoutExtension(name) }) : null;
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { On }
}
