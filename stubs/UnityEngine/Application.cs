// Stand-in for UnityEngine.Application: the host sets the data folder and the reachability; scenes load through the PlayerLoop.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "game-persistent");
        public static string streamingAssetsPath { get; } = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        /// <summary>
        /// Always Android here, unlike Unity, which reports the platform the game runs on.
        /// </summary>
        public static RuntimePlatform platform { get; } = RuntimePlatform.Android;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static SystemLanguage systemLanguage { get; } = SystemLanguage.English;
        public static bool isEditor { get { return false; } }
        public static string loadedLevelName { get; internal set; }
        public static int loadedLevel { get; internal set; }

        public static void LoadLevel(string name) { PlayerLoop.LoadScene(name); }
        public static void LoadLevel(int index) { PlayerLoop.LoadScene(PlayerLoop.SceneName(index)); }
        public static void Quit() { PlayerLoop.Quit(); }
        /// <summary>
        /// Only prints the URL here; Unity opens it.
        /// </summary>
        public static void OpenURL(string url) { PlayerLoop.Out.WriteLine("open url: " + url); }
    }
}
