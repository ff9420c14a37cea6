// Own login network of the app's main program (not in this code): only the instant way back to its login scene.
namespace Valvanix.Controller
{
    public static class DWNetworkLogin
    {
        public static void InstantLoadLogin()
        {
            DWGlobal.Instance.BackToSceneLogin();
        }
    }
}
