// Stand-in for UnityEngine.SceneManagement: scenes are the builders the host registered with the PlayerLoop.
using System;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public enum LoadSceneMode { Single }

    public static class SceneManager
    {
        internal static Action<Scene, LoadSceneMode> loaded;

        public static event Action<Scene, LoadSceneMode> sceneLoaded { add { loaded += value; } remove { loaded -= value; } }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return PlayerLoop.LoadSceneAsync(sceneName); }
    }
}
