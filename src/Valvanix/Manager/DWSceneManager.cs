// Own scene manager: loads, activates and unloads the app's scenes through Unity's SceneManager (the host's scene table).
using System.Collections;
using com.kleberswf.lib.core;
using Ralnerex.UI;
using UnityEngine.SceneManagement;

namespace Valvanix.Manager
{
    public class DWSceneManager : Singleton<DWSceneManager>
    {
        public const string SCENE_LOBBY = "scene_lobby";

        private void Awake()
        {
            DontDestroyOnLoad(gameObject);
        }

        // Replaces every loaded scene with this one.
        public static void LoadLevel(string sceneName)
        {
            SceneManager.LoadSceneAsync(sceneName);
        }

        // Loads the scene beside the open ones; the caller moves to it and unloads the old one.
        public IEnumerator LoadSceneAsync(string sceneName, bool useLoading = false)
        {
            if (useLoading)
                UIManage.IsLoadingModelVisible = true;
            yield return SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
            if (useLoading)
                UIManage.IsLoadingModelVisible = false;
        }

        public void MoveToScene(string sceneName)
        {
            Scene scene = SceneManager.GetSceneByName(sceneName);
            if (scene.IsValid())
                SceneManager.SetActiveScene(scene);
        }

        public void UnloadScene(string sceneName)
        {
            SceneManager.UnloadSceneAsync(sceneName);
        }
    }
}
