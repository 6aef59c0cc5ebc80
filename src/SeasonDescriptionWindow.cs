/*
 * Shows a season description with two buttons that both just close it; Start applies the text font
 * to each listed text object.
 */
using UnityEngine;

public class SeasonDescriptionWindow : BaseWindow {

    [SerializeField]
    private tk2dUIItem _closeButton;
    [SerializeField]
    private tk2dUIItem _actionButton;

    public GameObject[] windowTexts;


    /// <summary>
    /// Both buttons share one handler, attached on enable and removed on disable.
    /// </summary>
    void OnEnable ()
    {
        _closeButton.OnClickUIItem += OnCloseButtonPressed;
        _actionButton.OnClickUIItem += OnCloseButtonPressed;
    }

    void Start()
    {
        foreach (GameObject text in windowTexts)
        {
            text.GetComponent<TextMeshController>().ChangeFontOfText();
        }
    }

    void OnDisable()
    {
        _closeButton.OnClickUIItem -= OnCloseButtonPressed;
        _actionButton.OnClickUIItem -= OnCloseButtonPressed;
    }

    void OnCloseButtonPressed(tk2dUIItem obj)
    {
        OnWindowClose();
    }
}
