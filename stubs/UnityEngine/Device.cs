// Stand-in for Unity's device information: Screen (a fixed 640x960 portrait screen), SystemInfo and Touch.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width = 640;
        public static int height = 960;
    }

    public static class SystemInfo
    {
        public static string deviceModel { get { return "Headless"; } }
        public static string deviceUniqueIdentifier { get { return "headless-device-0001"; } }
        public static string operatingSystem { get { return System.Runtime.InteropServices.RuntimeInformation.OSDescription; } }
    }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }
}
