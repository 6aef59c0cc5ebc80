/*
 * Offers Russian and English choices, marking the current one with a selection object and keeping
 * its localized texts in step with LangManager. A press changes the language, moves the marker and
 * saves the choice to the options; texts are refreshed through the OnLanguageChanged event while
 * the window is enabled.
 */
using UnityEngine;

public class LanguageSelectionWindow : BaseInfoWindow {

    [SerializeField]
    private tk2dUIItem _buttonRu;

    [SerializeField]
    private tk2dUIItem _buttonEn;

    [SerializeField]
    private GameObject _selectionRu;

    [SerializeField]
    private GameObject _selectionEn;

    [SerializeField]
    private GUILocalizedText[] _localizedTexts;

    private void Start()
    {
        RefreshSelection();
    }

    private void RefreshSelection()
    {
        // Only RU and EN move the markers; any other current language leaves both as they were.
        switch (LangManager.GetCurrentLanguage())
        {
            case LangType.RU:
                _selectionRu.SetActive(true);
                _selectionEn.SetActive(false);
                break;
            case LangType.EN:
                _selectionEn.SetActive(true);
                _selectionRu.SetActive(false);
                break;
        }

    }

    protected override void OnEnable()
    {
        base.OnEnable();
        _buttonRu.OnClickUIItem += OnRussianButtonPressed;
        _buttonEn.OnClickUIItem += OnEnglishButtonPressed;
        // Handlers added here are removed in OnDisable, so a hidden window does not redraw its
        // texts.
        LangManager.OnLanguageChanged += LangManager_OnLanguageChanged;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        _buttonRu.OnClickUIItem -= OnRussianButtonPressed;
        _buttonEn.OnClickUIItem -= OnEnglishButtonPressed;
        LangManager.OnLanguageChanged -= LangManager_OnLanguageChanged;
    }

    private void OnRussianButtonPressed(tk2dUIItem obj)
    {
        LangManager.ChangeLanguage(LangType.RU);
        RefreshSelection();
        UserDataHolder.Options.Language = LangManager.CurrentLanguage;
        UserDataHolder.SaveOptions();
    }

    private void OnEnglishButtonPressed(tk2dUIItem obj)
    {
        LangManager.ChangeLanguage(LangType.EN);
        RefreshSelection();
        UserDataHolder.Options.Language = LangManager.CurrentLanguage;
        UserDataHolder.SaveOptions();
    }

    private void LangManager_OnLanguageChanged(LangType obj)
    {
        // Null entries in the array are skipped, so an empty slot does not stop the other texts
        // updating.
        foreach (GUILocalizedText text in _localizedTexts)
        {
            if (text != null)
            {
                text.UpdateText();
            }
        }
    }
}
