/*
 * Turns each of its buttons into a language choice: a press applies the language set on the
 * button's LanguageButton component, saves it to the options, closes this window and opens the
 * Settings window.
 */
using UnityEngine;

public class LanguageSelectWindow : BaseInfoWindow
{
    public tk2dUIItem[] buttons;

    protected override void OnEnable()
    {
        base.OnEnable();

        for (int i = 0; i < buttons.Length; i++)
        {
            buttons[i].OnClickUIItem += OnLanguageButtonPressed;
        }
    }



    protected override void OnDisable()
    {
        base.OnDisable();

        for (int i = 0; i < buttons.Length; i++)
        {
            buttons[i].OnClickUIItem -= OnLanguageButtonPressed;
        }
    }

    private void OnLanguageButtonPressed(tk2dUIItem obj)
    {
        LangType lng = obj.gameObject.GetComponent<LanguageButton>().language;
        LangManager.ChangeLanguage(lng);
        
        // The language saved is the one LangManager reports as current after the change, not the
        // button's own value.
        UserDataHolder.Options.Language = LangManager.CurrentLanguage;
        UserDataHolder.SaveOptions();
        OnWindowClose();
        AppController.GetInstance().WindowsController.ShowWindow(WindowType.Settings);
    }
   
}
