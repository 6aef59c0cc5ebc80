using UnityEngine;

/// <summary>
/// Drives the tk2dTextMesh on its object (added when missing): Text is held until Commit shows
/// it, so a label never given a Text keeps the mesh's own text. Fonts are art and not shipped,
/// so every language uses the mesh's one font.
/// </summary>
public class TextMeshController : MonoBehaviour
{
    public string Text { get; set; }

    public Color EffectColor { get; set; }

    private tk2dTextMesh _textMesh;

    public void Commit()
    {
        if (Text != null)
        {
            Label.text = Text;
        }
        Label.Commit();
    }

    public void ChangeFontOfText()
    {
        Label.Commit();
    }

    public void RefreshEffect()
    {
        Label.color = EffectColor;
        Label.Commit();
    }

    private tk2dTextMesh Label
    {
        get
        {
            if (_textMesh == null)
            {
                _textMesh = GetComponent<tk2dTextMesh>();
                if (_textMesh == null)
                {
                    _textMesh = gameObject.AddComponent<tk2dTextMesh>();
                }
            }
            return _textMesh;
        }
    }
}
