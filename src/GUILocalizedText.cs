using UnityEngine;

/// <summary>
/// Shows the text of Element on its TextMeshController (added when missing) whenever it is
/// enabled, when UpdateText is called and when the language changes. A HeaderText given to
/// UpdateText first switches Element to that header's text.
/// </summary>
public class GUILocalizedText : MonoBehaviour
{
    public LangElement Element;

    private TextMeshController _textMesh;

    private void OnEnable()
    {
        LangManager.OnLanguageChanged += LangManager_OnLanguageChanged;
        UpdateText();
    }

    private void OnDisable()
    {
        LangManager.OnLanguageChanged -= LangManager_OnLanguageChanged;
    }

    private void LangManager_OnLanguageChanged(LangType language)
    {
        UpdateText();
    }

    public void UpdateText(HeaderText? header = null)
    {
        if (header == HeaderText.RequestFriendsForLives)
        {
            Element = LangElement.help_friends_msg_attemps;
        }
        else if (header == HeaderText.RequestFriendsForSteps)
        {
            Element = LangElement.help_friends_msg_moves;
        }

        if (_textMesh == null)
        {
            _textMesh = GetComponent<TextMeshController>();
            if (_textMesh == null)
            {
                _textMesh = gameObject.AddComponent<TextMeshController>();
            }
        }
        _textMesh.Text = LangManager.GetText(Element);
        _textMesh.Commit();
    }
}
