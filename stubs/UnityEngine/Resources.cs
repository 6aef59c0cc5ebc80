// Stand-in for UnityEngine.Resources: prefabs the host registered, else a file under PlayerLoop.ResourcesRoot as a TextAsset.
using System;

namespace UnityEngine
{
    public static class Resources
    {
        public static Object Load(string path) { return PlayerLoop.LoadResource(path); }
        public static Object Load(string path, Type systemTypeInstance) { Object o = Load(path); return systemTypeInstance.IsInstanceOfType(o) ? o : null; }
        public static T Load<T>(string path) where T : Object { return Load(path) as T; }
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }
    }
}
