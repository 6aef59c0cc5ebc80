/*
 * A sign-in window offering Facebook, OK and VK. It reports the player's choice through a
 * callback. Init decides whether the reward text is shown, based on whether the player has ever
 * logged in. Every button closes the window first and then passes a SocialNetworkType to the
 * callback, with None for the close button.
 */
using System;
using UnityEngine;

public class AuthWindow : BaseWindow
{
    public tk2dUIItem CloseButton;
    public tk2dUIItem FacebookButton;
    public tk2dUIItem OKButton;
    public tk2dUIItem VKButton;

    /// <summary>
    /// Set in Init; it receives None when the window is dismissed without a choice.
    /// </summary>
    private Action<SocialNetworkType> _callback;

    public GameObject RewardGroup;
    public GameObject RuGroup;
    public GameObject EnGroup;
    public GameObject GeneralLabel;

    public void Init(Action<SocialNetworkType> callback)
    {
        SocialWorker socialWorker = AppController.GetInstance().SocialWorker;
        // A player who has logged in before sees the general label instead of the reward group.
        if (!socialWorker.NeverLoginedBefore())
        {
            // Сообщение без награды.
            RewardGroup.SetActive(false);
            GeneralLabel.SetActive(true);
        }
        else
        {
            // Есрть награда за авторизацию.
            RefreshRewardText();
        }
        _callback = callback;
    }

    private void RefreshRewardText()
    {
        // Only RU and EN are handled; for any other language both groups keep their prefab state.
        switch (LangManager.CurrentLanguage)
        {
            case LangType.RU:
                RuGroup.SetActive(true);
                EnGroup.SetActive(false);
                break;

            case LangType.EN:
                EnGroup.SetActive(true);
                RuGroup.SetActive(false);
                break;
        }
    }

    void OnEnable()
    {
        CloseButton.OnClickUIItem += OnCloseButtonPressed;
        FacebookButton.OnClickUIItem += OnFacebookButtonPressed;
        OKButton.OnClickUIItem += OnOKButtonPressed;
        VKButton.OnClickUIItem += OnVKButtonPressed;
    }

    void OnDisable()
    {
        CloseButton.OnClickUIItem -= OnCloseButtonPressed;
        FacebookButton.OnClickUIItem -= OnFacebookButtonPressed;
        OKButton.OnClickUIItem -= OnOKButtonPressed;
        VKButton.OnClickUIItem -= OnVKButtonPressed;
    }

    private void OnCloseButtonPressed(tk2dUIItem obj)
    {
        CloseWindow(SocialNetworkType.None);
    }

    private void OnFacebookButtonPressed(tk2dUIItem obj)
    {
        CloseWindow(SocialNetworkType.Facebook);
    }

    private void OnOKButtonPressed(tk2dUIItem obj)
    {
        CloseWindow(SocialNetworkType.OK);
    }

    private void OnVKButtonPressed(tk2dUIItem obj)
    {
        CloseWindow(SocialNetworkType.VK);
    }

    /// <summary>
    /// The window is closed before the callback runs, so the callback can open another window
    /// without this one still being active.
    /// </summary>
    private void CloseWindow(SocialNetworkType type)
    {
        OnWindowClose();

        if (_callback != null)
            _callback(type);
    }
}
