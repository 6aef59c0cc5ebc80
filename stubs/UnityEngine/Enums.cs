// Stand-in for the Unity enums the game names (numbered values as in Unity).
namespace UnityEngine
{
    public enum KeyCode { None = 0, Escape = 27, Space = 32, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276 }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum RuntimePlatform { IPhonePlayer = 8, Android = 11 }

    /// <summary>
    /// ReachableViaLocalAreaNetwork is 1 here; Unity numbers it 2.
    /// </summary>
    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

    public enum TextureFormat { RGB24 = 3 }

    public enum SystemLanguage
    {
        Arabic = 1, Belarusian = 3, English = 10, French = 14, German = 15, Italian = 21, Japanese = 22, Korean = 23,
        Portuguese = 28, Russian = 30, Spanish = 34, Turkish = 37, Ukrainian = 38
    }
}
