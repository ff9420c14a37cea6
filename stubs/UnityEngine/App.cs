// Stand-in for Unity's platform services (Application, Screen, Input, Handheld, GUILayout, Ping): no device, no network.
namespace UnityEngine
{
    public enum RuntimePlatform { WindowsEditor = 7, LinuxPlayer = 13 }

    public enum ScreenOrientation { Portrait = 1, LandscapeLeft = 3, Landscape = 3 }

    public static class Application
    {
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static bool isEditor => false;
    }

    public static class Screen
    {
        const int Long = 1280, Short = 720;
        static ScreenOrientation current = ScreenOrientation.LandscapeLeft;
        public static ScreenOrientation orientation { get => current; set => current = value; }
        static bool Portrait => current == ScreenOrientation.Portrait;
        public static int width => Portrait ? Short : Long;
        public static int height => Portrait ? Long : Short;
    }

    public static class Input
    {
        public static Vector3 mousePosition => Vector3.zero;
    }

    public static class Handheld
    {
        public static void Vibrate() { }
    }

    public static class GUILayout
    {
        public static bool Button(string text) => false;
    }

    public sealed class Ping
    {
        public Ping(string address) { }
        public bool isDone => true;
        public int time => 0;
        public void DestroyPing() { }
    }
}
