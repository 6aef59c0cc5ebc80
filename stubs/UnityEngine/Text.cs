// Stand-in for Unity's text types: TextMesh, TextAsset, UI.InputField and the immediate-mode GUI (its buttons are listed on the screen and clicked by the player loop).

namespace UnityEngine
{
    public class TextMesh : Component, IScreenDescribed
    {
        public string text = "";

        public string ScreenDescription { get { return text; } }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }

        public string text { get; private set; }
    }

    public static class GUI
    {
        public static bool Button(Rect position, string text) { return PlayerLoop.DrawButton(position, text); }
    }
}

namespace UnityEngine.UI
{
    public class InputField : MonoBehaviour, IScreenDescribed, ITypeable
    {
        public string text = "";

        public string ScreenDescription { get { return text; } }
        public void Type(string text) { this.text = text; }
    }
}
