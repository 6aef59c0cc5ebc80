// Stand-in engine's own contract: how the player loop shows and drives components.
namespace UnityEngine
{
    public interface IScreenDescribed { string ScreenDescription { get; } }

    public interface IClickable { void Click(); }

    public interface ITypeable { void Type(string text); }
}
