// The host's scene table: the only place where scene names meet the root class that each scene holds.
using UnityEngine.SceneManagement;

namespace Host
{
    public static class Scenes
    {
        public static void Install()
        {
            CodeLib.UnityTransformBehaviour.Install();
            SceneManager.SceneTable.Clear();
        }
    }
}
