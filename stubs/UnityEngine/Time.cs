// Stand-in for UnityEngine.Time: advanced by the PlayerLoop, one fixed step a frame, never by the wall clock.
namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
    }
}
