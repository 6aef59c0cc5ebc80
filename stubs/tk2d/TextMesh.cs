// Stand-in for the 2D Toolkit (tk2d) text mesh: keeps its text, which is what the screen shows.
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour, IScreenDescribed
{
    public string text { get; set; }
    public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);

    public string ScreenDescription { get { return text; } }

    public void Commit() { }
}
