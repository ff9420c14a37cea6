// Stand-in for Unity's UnityEngine.SceneManagement: scenes are blank roots made from the host's scene table.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal SceneData data;
        public string name => data?.name;
        public bool IsValid() => data != null;
        public GameObject[] GetRootGameObjects() { var d = data; return PlayerLoop.roots.Where(r => r.scene == d).ToArray(); }
    }

    public static class SceneManager
    {
        public static Dictionary<string, Type> SceneTable = new Dictionary<string, Type>();
        public static Func<GameObject, object, Component> RootFactory;
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => new Scene { data = SceneData.Active };
        public static Scene GetSceneByName(string name) => new Scene { data = SceneData.Loaded.FirstOrDefault(s => s.name == name) };
        public static bool SetActiveScene(Scene scene)
        {
            if (scene.data == null || !scene.data.loaded) return false;
            SceneData.Active = scene.data;
            return true;
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            op.activate = () => Activate(sceneName, mode);
            PlayerLoop.operations.Add(op);
            return op;
        }

        static void Activate(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (var s in SceneData.Loaded.ToList()) Unload(s);
            var data = new SceneData { name = sceneName };
            SceneData.Loaded.Add(data);
            if (mode == LoadSceneMode.Single || SceneData.Loaded.Count == 1)
            {
                SceneData.Active = data;
                PlayerLoop.levelLoadTime = PlayerLoop.now;
            }
            var root = new GameObject(sceneName, data) { blank = true };
            if (!SceneTable.TryGetValue(sceneName, out var type))
                Console.WriteLine("scene " + sceneName + " has no root class in the host's table");
            else if (typeof(Component).IsAssignableFrom(type))
                root.AddComponent(type);
            else if (RootFactory != null)
                RootFactory(root, Activator.CreateInstance(type, true));
            else
                Console.WriteLine("scene " + sceneName + ": no RootFactory for its root class " + type.FullName);
            sceneLoaded?.Invoke(new Scene { data = data }, mode);
        }

        static void Unload(SceneData s)
        {
            foreach (var r in PlayerLoop.roots.Where(r => r.scene == s).ToList()) PlayerLoop.DestroyNow(r);
            s.loaded = false;
            SceneData.Loaded.Remove(s);
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            op.activate = () =>
            {
                var scene = GetSceneByName(sceneName).data;
                if (scene == null) return;
                Unload(scene);
                if (SceneData.Active == scene) SceneData.Active = SceneData.Loaded.FirstOrDefault() ?? new SceneData { name = "Untitled" };
            };
            PlayerLoop.operations.Add(op);
            return op;
        }
    }
}
