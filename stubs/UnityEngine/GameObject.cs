// Stand-in for Unity's UnityEngine.GameObject over a blank scene (engine not available here).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class BlankScene
    {
        public const int ChildCount = 16;
        // For the host's print: the children an object has now, without making blank ones.
        public static Transform[] Existing(Transform t) => t.children.ToArray();
        static readonly Dictionary<(Type, string), Object> assets = new Dictionary<(Type, string), Object>();

        public static T Asset<T>(string name) where T : Object
        {
            if (!assets.TryGetValue((typeof(T), name), out var asset) || asset == null)
            {
                assets[(typeof(T), name)] = asset = (Object)Activator.CreateInstance(typeof(T) == typeof(Texture) ? typeof(Texture2D) : typeof(T), true); // art imported as a texture is a Texture2D
                asset.name = name;
            }
            return (T)asset;
        }
    }

    internal class SceneData
    {
        public string name;
        public bool loaded = true;
        public static SceneData Active = new SceneData { name = "Untitled" };
        public static SceneData DontDestroy = new SceneData { name = "DontDestroyOnLoad" };
        public static List<SceneData> Loaded = new List<SceneData> { Active };
    }

    public sealed class GameObject : Object
    {
        [ThreadStatic] internal static GameObject pendingOwner;
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true, blank;
        internal SceneData scene;

        public GameObject(string name) : this(name, SceneData.Active) { }
        internal GameObject(string name, SceneData scene)
        {
            this.name = name;
            this.scene = scene;
            var prev = pendingOwner;
            pendingOwner = this;
            components.Add(new RectTransform());
            pendingOwner = prev;
            if (scene != null) PlayerLoop.roots.Add(this);
        }

        internal static GameObject Blank(string name, Transform parent, bool blank = true)
        {
            var go = new GameObject(name, null) { blank = blank };
            go.transform.Attach(parent, false, SceneData.Active);
            return go;
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => activeSelfFlag;
        public bool activeInHierarchy
        {
            get
            {
                var p = transform.parentT;
                return activeSelfFlag && (p is null ? scene != null && scene.loaded : p.gameObject.activeInHierarchy);
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value) return;
            bool was = activeInHierarchy;
            activeSelfFlag = value;
            if (was != activeInHierarchy) PlayerLoop.Activate(this, !was);
        }

        public static GameObject Find(string name)
        {
            var parts = name.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return null;
            var t = FindAnywhere(parts[0]) ?? Blank(parts[0], null).transform;
            return t.Find(string.Join("/", parts.Skip(1))).gameObject;
        }

        static Transform FindAnywhere(string name)
        {
            var queue = new Queue<Transform>(PlayerLoop.roots.Where(r => !r.destroyed && r.scene.loaded).Select(r => r.transform));
            while (queue.Count > 0)
            {
                var t = queue.Dequeue();
                if (t.name == name) return t;
                foreach (var c in t.children) queue.Enqueue(c);
            }
            return null;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return transform;
            var prev = pendingOwner;
            pendingOwner = this;
            Component c;
            try { c = (Component)Activator.CreateInstance(type, true); }
            finally { pendingOwner = prev; }
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour mb && activeInHierarchy) PlayerLoop.Wake(mb);
            return c;
        }

        static bool CanAdd(Type t) => typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour);

        Component Existing(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));

        public Component GetComponent(Type type) => Existing(type) ?? (CanAdd(type) ? AddComponent(type) : null);
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();

        IEnumerable<GameObject> Subtree(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (var c in transform.children.ToList())
                foreach (var g in c.gameObject.Subtree(includeInactive)) yield return g;
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            foreach (var g in Subtree(includeInactive))
            {
                var c = g.Existing(typeof(T));
                if (c != null) return (T)(object)c;
            }
            return GetComponent<T>();
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            if (blank && CanAdd(typeof(T)) && transform.childCount > 0 && !transform.children.Any(c => c.gameObject.Subtree(true).Any(g => g.Existing(typeof(T)) != null)))
                foreach (var c in transform.children.ToList()) c.gameObject.AddComponent(typeof(T));
            return Subtree(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();
        }
    }
}
