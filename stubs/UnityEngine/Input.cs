// Stand-in for UnityEngine.Input: the mouse and keys as set by the PlayerLoop's typed commands; no touches.
namespace UnityEngine
{
    public static class Input
    {
        internal static bool mouseHeld;
        internal static KeyCode keyDown, keyUp;

        public static Vector3 mousePosition { get; internal set; }
        public static int touchCount { get { return 0; } }
        public static Touch[] touches { get { return new Touch[0]; } }

        public static bool GetMouseButton(int button) { return button == 0 && mouseHeld; }
        public static bool GetKeyDown(KeyCode key) { return key != KeyCode.None && key == keyDown; }
        public static bool GetKeyUp(KeyCode key) { return key != KeyCode.None && key == keyUp; }
        // The arrow keys drive the axes, as in Unity's default input settings.
        public static float GetAxisRaw(string axisName)
        {
            KeyCode minus = axisName == "Vertical" ? KeyCode.DownArrow : KeyCode.LeftArrow;
            KeyCode plus = axisName == "Vertical" ? KeyCode.UpArrow : KeyCode.RightArrow;
            return keyDown == plus ? 1f : keyDown == minus ? -1f : 0f;
        }
    }
}
