/*
 * Drives the settings window: sound and music toggles, language and tech-support shortcuts, and
 * social-network login, logout and page links. OnEnable takes the SocialWorker from AppController
 * and subscribes every handler, and OnDisable removes the same set. Because Unity runs OnEnable
 * before Start, _socialWorker is already set when Start calls RefreshLogoutButton. RefreshGraphics
 * picks the flag and the set of visible social buttons from the current language, then calls
 * RefreshIsAuthed to show the profile, network icon and logout button. Login flows disable the
 * buttons' colliders and show _logoutIndication until a login or logout callback clears it.
 */
using System.Collections;
using UnityEngine;

public class SettingsWindow : BaseWindow {
    private const string OK_GAME_LINK = "http://ok.ru/veselyogor";
    private const string FB_GAME_LINK = "https://www.facebook.com/funnyfarmgame/";
    [SerializeField]
    private tk2dUIItem _closeButton;
    [SerializeField]
    private SettingButton _soundButton;
    [SerializeField]
    private SettingButton _musicButton;
    [SerializeField]
    private tk2dUIItem _languageButton;
    [SerializeField]
    private tk2dUIItem _logoutButton;
    [SerializeField]
    private tk2dUIItem _techSupportButton;
    [SerializeField]
    private GameObject _logoutBacklayer;
    [SerializeField]
    private GUILocalizedText[] _localization;
    /// <summary>
    /// Filled lazily in OnEnable, so it keeps the same SocialWorker across repeated enables.
    /// </summary>
    private SocialWorker _socialWorker;
    /// <summary>
    /// _logoutIndication is the busy marker for login and logout, and OnLogoutFinished reads its
    /// active state to decide whether a reset is still pending.
    /// </summary>
    [SerializeField]
    private GameObject _logoutIndication;

    /// <summary>
    /// The VK, OK and small Facebook buttons appear only with Russian; every other listed language
    /// shows FBBigButton instead.
    /// </summary>
    public tk2dUIItem VKButton;
    public tk2dUIItem OKButton;
    public tk2dUIItem FBButton;
    public tk2dUIItem FBBigButton;

    public GameObject SocialAvatar;
    public TextMeshController SocialProfileMesh;
    public tk2dUIItem SocialIcon;
    public tk2dSprite LanguageGraphics;

    private MenuGUIController _menuGuiController;

    /// <summary>
    /// Each entry must carry a TextMeshController, or GetComponent returns null and the
    /// ChangeFontOfText call throws.
    /// </summary>
    public GameObject[] windowTexts;

    private void Start() {
        _soundButton.Init(UserDataHolder.Options.Sound);
        _musicButton.Init(UserDataHolder.Options.Music);
        RefreshLogoutButton();

        // The menu's login button is refreshed both when this window starts and when it is closed,
        // so it follows any login change made here.
        _menuGuiController = FindObjectOfType<MenuGUIController>();
        _menuGuiController.RefreshLoginButton();
    }

    /// <summary>
    /// Shows the logout button together with its backing layer; RefreshIsAuthed toggles only the
    /// button, so the backing layer changes only here.
    /// </summary>
    private void RefreshLogoutButton()
    {
        if (_socialWorker.WasLoginedBefore())
        {
            _logoutButton.gameObject.SetActive(true);
            _logoutBacklayer.gameObject.SetActive(true);
        }
        else
        {
            _logoutButton.gameObject.SetActive(false);
            _logoutBacklayer.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Runs on every enable, so RefreshGraphics reapplies the language style and profile state each
    /// time the window reappears.
    /// </summary>
    private void OnEnable() {
        if (_socialWorker == null) {
            _socialWorker = AppController.GetInstance().SocialWorker;
        }
        _closeButton.OnClickUIItem += OnCloseButtonPressed;

        _soundButton.OnSettingChange += _soundButton_OnSettingChange;
        _musicButton.OnSettingChange += _musicButton_OnSettingChange;
        _languageButton.OnClickUIItem += OnLanguageButtonPressed;
        _logoutButton.OnClickUIItem += _logoutButton_OnClickUIItem;

        LangManager.OnLanguageChanged += LangManager_OnLanguageChanged;
        _socialWorker.OnLogoutFinished += _socialWorker_OnLogoutFinished;

        _techSupportButton.OnClickUIItem += OnTechSupportButtonPressed;

        FBButton.OnClickUIItem += OnFacebookButtonPressed;
        FBBigButton.OnClickUIItem += OnFacebookButtonPressed;
        OKButton.OnClickUIItem += OnOKButtonPressed;
        VKButton.OnClickUIItem += OnVKButtonPressed;

        // RefreshIsAuthed requests the avatar, and the result comes back later through this event,
        // so the subscription must exist before RefreshGraphics runs below.
        AppController.GetInstance().AvatarLoader.OnAvatarLoaded += OnUserAvatarLoaded;
        RefreshGraphics();
    }

    private void OnDisable()
    {
        _closeButton.OnClickUIItem -= OnCloseButtonPressed;
        _soundButton.OnSettingChange -= _soundButton_OnSettingChange;
        _musicButton.OnSettingChange -= _musicButton_OnSettingChange;
        _languageButton.OnClickUIItem -= OnLanguageButtonPressed;
        _logoutButton.OnClickUIItem -= _logoutButton_OnClickUIItem;
        LangManager.OnLanguageChanged -= LangManager_OnLanguageChanged;
        _socialWorker.OnLogoutFinished -= _socialWorker_OnLogoutFinished;
        _techSupportButton.OnClickUIItem -= OnTechSupportButtonPressed;

        FBButton.OnClickUIItem -= OnFacebookButtonPressed;
        FBBigButton.OnClickUIItem -= OnFacebookButtonPressed;
        OKButton.OnClickUIItem -= OnOKButtonPressed;
        VKButton.OnClickUIItem -= OnVKButtonPressed;

        AppController.GetInstance().AvatarLoader.OnAvatarLoaded -= OnUserAvatarLoaded;
    }

    /// <summary>
    /// Refreshes the menu's login button before closing, so the menu reflects any login made in
    /// this window.
    /// </summary>
    private void OnCloseButtonPressed(tk2dUIItem obj) {
        _menuGuiController.RefreshLoginButton();
        OnWindowClose();
    }

    private void OnTechSupportButtonPressed(tk2dUIItem obj)
    {
        SendTechSupportEvent();
        // The analytics event is sent before the support window opens.
        _windowsController.ShowWindow(WindowType.TS);
    }

    /// <summary>
    /// Reapplies fonts, then picks the button layout and flag sprite by language. RU gets the
    /// Russian layout and every other listed language gets the English one; a language missing from
    /// the switch leaves the buttons and flag as they were.
    /// </summary>
    private void RefreshGraphics() {
        foreach (GameObject windowText in windowTexts) {
            windowText.GetComponent<TextMeshController>().ChangeFontOfText();
        }

        switch (LangManager.GetCurrentLanguage()) {
            case LangType.RU:
                SetRussianStyle();
                LanguageGraphics.SetSprite("russian");
                break;
            case LangType.EN:
                SetEnglishStyle();
                LanguageGraphics.SetSprite("english");
                break;
            case LangType.DE:
                SetEnglishStyle();
                LanguageGraphics.SetSprite("flag_grm");
                break;
            case LangType.ES:
                SetEnglishStyle();
                LanguageGraphics.SetSprite("flag_esp");
                break;
            case LangType.PT:
                SetEnglishStyle();
                LanguageGraphics.SetSprite("flag_pt");
                break;
            case LangType.FR:
                SetEnglishStyle();
                LanguageGraphics.SetSprite("flag_fr");
                break;
            case LangType.IT:
                SetEnglishStyle();
                LanguageGraphics.SetSprite("flag_itl");
                break;
            case LangType.JA:
                SetEnglishStyle();
                LanguageGraphics.SetSprite("flag_jap");
                break;
            case LangType.TR:
                SetEnglishStyle();
                LanguageGraphics.SetSprite("flag_turk");
                break;
            case LangType.KR:
                SetEnglishStyle();
                LanguageGraphics.SetSprite("flag_kor");
                break;
            case LangType.AR:
                SetEnglishStyle();
                LanguageGraphics.SetSprite("flag_arab 1");
                break;
        }
        // Runs after the layout switch so the profile name, icon and logout button match the
        // current login.
        RefreshIsAuthed();
    }

    /// <summary>
    /// Shows only the large Facebook button.
    /// </summary>
    private void SetEnglishStyle() {
        OKButton.gameObject.SetActive(false);
        FBButton.gameObject.SetActive(false);
        VKButton.gameObject.SetActive(false);
        FBBigButton.gameObject.SetActive(true);
    }

    private void SetRussianStyle() {
        OKButton.gameObject.SetActive(true);
        FBButton.gameObject.SetActive(true);
        VKButton.gameObject.SetActive(true);
        FBBigButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Opens the language selector first, then closes this window.
    /// </summary>
    private void OnLanguageButtonPressed(tk2dUIItem obj) {
        _windowsController.ShowWindow(WindowType.MultiLanguageSelect);
        OnWindowClose();
    }

    /// <summary>
    /// Handles three cases when online. If the user is logged in with Facebook, the page opens. If
    /// logged in with another network, a confirm window leads to logout and then a Facebook login.
    /// If not logged in, the user logs in and the page opens only after a successful login.
    /// Offline, only the no-internet message is shown.
    /// </summary>
    private void OnFacebookButtonPressed(tk2dUIItem obj) {
        if (_socialWorker.IsInternet()) {
            // Starts an 8-second fallback: if no callback has hidden _logoutIndication by then,
            // OnLogoutFinished hides it and re-enables the buttons.
            StartCoroutine(StartLogoutTimeout(8));
            SocialNetworkType type = _socialWorker.GetCurrentType();
            if (Integration.IsLogined() && type == SocialNetworkType.Facebook) {
                Application.OpenURL(FB_GAME_LINK);
            }
            else if (Integration.IsLogined() && _socialWorker.GetCurrentType() != SocialNetworkType.Facebook) {
                ConfirmWindow window = _windowsController.ShowWindow(WindowType.Confirm) as ConfirmWindow;
                // After confirmation the old session is logged out, and once that finishes a new
                // Facebook login starts. OnLoginFinished runs a second time here before the link
                // opens.
                window.Init(SocialNetworkType.Facebook, (yes) => {
                    _logoutIndication.SetActive(true);
                    _socialWorker.Logout(() => {
                        OnLogoutFinished();
                        AuthBy(SocialNetworkType.Facebook, () => {
                            OnLoginFinished(new LoginResponse());
                            Application.OpenURL(FB_GAME_LINK);
                        });
                    });
                });
            }
            else {
                AuthBy(SocialNetworkType.Facebook, () => {
                    Application.OpenURL(FB_GAME_LINK);
                });
            }
        } else {
            _socialWorker.ShowNoInternetMessage();
        }
    }

    /// <summary>
    /// Same three cases as the Facebook handler, but with no 8-second fallback timer.
    /// </summary>
    private void OnOKButtonPressed(tk2dUIItem obj) {
        if (_socialWorker.IsInternet()) {
            SocialNetworkType type = _socialWorker.GetCurrentType();
            if (Integration.IsLogined() && type == SocialNetworkType.OK) {
                Application.OpenURL(OK_GAME_LINK);
            }
            else if (Integration.IsLogined() && _socialWorker.GetCurrentType() != SocialNetworkType.OK) {
                ConfirmWindow window = _windowsController.ShowWindow(WindowType.Confirm) as ConfirmWindow;
                window.Init(SocialNetworkType.OK, (yes) => {
                    _logoutIndication.SetActive(true);
                    _socialWorker.Logout(() => {
                        OnLogoutFinished();
                        AuthBy(SocialNetworkType.OK, () => {
                            OnLoginFinished(new LoginResponse());
                            Application.OpenURL(OK_GAME_LINK);
                        });
                    });
                });
            }
            else {
                AuthBy(SocialNetworkType.OK, () => {
                    Application.OpenURL(OK_GAME_LINK);
                });
            }
        } else {
            _socialWorker.ShowNoInternetMessage();
        }
    }

    /// <summary>
    /// Does not log in; it opens the VK groups window and initializes it.
    /// </summary>
    private void OnVKButtonPressed(tk2dUIItem obj) {
        VkGroupsWindow window = _windowsController.ShowWindow(WindowType.VkGroups) as VkGroupsWindow;
        window.Init();
    }

    /// <summary>
    /// Waits the given number of seconds, then calls OnLogoutFinished, which does nothing but
    /// RefreshIsAuthed if _logoutIndication is already hidden.
    /// </summary>
    private IEnumerator StartLogoutTimeout(int seconds) {
        yield return new WaitForSeconds(seconds);
        OnLogoutFinished();
    }

    /// <summary>
    /// Disables the social and close buttons, hides logout while a session exists, starts the
    /// login, and shows the busy indicator. OnLoginFinished inside the login callback undoes the
    /// disabling.
    /// </summary>
    private void AuthBy(SocialNetworkType type, System.Action callback) {
        DisableAllButtons();
        if (Integration.IsLogined()) {
            _logoutButton.gameObject.SetActive(false);
        }
        _socialWorker.Login(type, (LoginResponse response) => {
            OnLoginFinished(response);
            // The caller's action runs only when response.Code is above 0. With a code of 0 or
            // below, the page does not open, but the buttons are still re-enabled.
            if (callback != null && response.Code > 0) {
                callback();
            }
            RefreshIsAuthed();
        });
        _logoutIndication.SetActive(true);
    }

    /// <summary>
    /// Clears the busy indicator, refreshes profile display and re-enables buttons, whatever the
    /// response holds.
    /// </summary>
    private void OnLoginFinished(LoginResponse response) {
        Debug.Log("On Login Finished");
        _logoutIndication.SetActive(false);
        RefreshIsAuthed();
        EnableAllButtons();
    }

    /// <summary>
    /// The activeSelf check makes a second call cheap. Once the indicator is off, a later timeout
    /// call does not hide the avatar or touch the buttons again.
    /// </summary>
    private void OnLogoutFinished() {
        if (_logoutIndication.activeSelf) {
            Debug.Log("On Logout Finished");
            _logoutIndication.SetActive(false);
            SocialAvatar.SetActive(false);
            EnableAllButtons();
        }
        RefreshIsAuthed();
    }

    /// <summary>
    /// Shows the avatar and puts the loaded texture on its renderer's material.
    /// </summary>
    private void OnUserAvatarLoaded(LoadedAvatarData data) {
        SocialAvatar.SetActive(true);
        SocialAvatar.GetComponent<Renderer>().material.mainTexture = data.Texture;
    }

    /// <summary>
    /// A null profile skips the name and avatar, but the logout button and network icon still
    /// appear whenever WasLoginedBefore is true.
    /// </summary>
    private void RefreshIsAuthed() {
        SocialProfile profile = _socialWorker.GetCurrentSocialProfile();
        if (_socialWorker.WasLoginedBefore()) {
            if (profile != null) {
                // The first and last names go on separate lines of the text mesh.
                SocialProfileMesh.Text = profile.FirstName + '\n' + profile.LastName;
                SocialProfileMesh.Commit();
                AppController.GetInstance().AvatarLoader.LoadAvatar(profile.PictureUrl, profile.Uid, true);
            }
            _logoutButton.gameObject.SetActive(true);
            SocialIcon.gameObject.SetActive(true);
            // A network type not matched below keeps the VK icon.
            string iconName = "VK_icon_small";
            switch (_socialWorker.GetCurrentType()) {
                case SocialNetworkType.Facebook:
                    iconName = "FB_icon_small";
                    break;
                case SocialNetworkType.OK:
                    iconName = "OK_icon_small";
                    break;
                case SocialNetworkType.VK:
                    iconName = "VK_icon_small";
                    break;
            }
            SocialIcon.GetComponentInChildren<tk2dSprite>().SetSprite(iconName);
        }
        else {
            _logoutButton.gameObject.SetActive(false);
            SocialIcon.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Music is saved and then reported to AppController; the sound handler below only saves.
    /// </summary>
    private void _musicButton_OnSettingChange(bool obj) {
        UserDataHolder.Options.Music = obj;
        UserDataHolder.SaveOptions();
        AppController.GetInstance().ReportMusicSettingsChanges();
        Debug.Log("music is on: " + UserDataHolder.Options.Music);
    }

    private void _soundButton_OnSettingChange(bool obj) {
        UserDataHolder.Options.Sound = obj;
        UserDataHolder.SaveOptions();
        Debug.Log("sound is on: " + UserDataHolder.Options.Sound);
    }

    /// <summary>
    /// Maps true to RU and false to EN, then stores LangManager's resulting language in the saved
    /// options.
    /// </summary>
    private void _languageButton_OnSettingChange(bool obj) {
        if (obj) {
            LangManager.ChangeLanguage(LangType.RU);
        }
        else {
            LangManager.ChangeLanguage(LangType.EN);
        }
        Debug.Log(LangManager.CurrentLanguage);
        UserDataHolder.Options.Language = LangManager.CurrentLanguage;
        UserDataHolder.SaveOptions();
    }

    /// <summary>
    /// Refreshes every localized text with a null argument when the language changes.
    /// </summary>
    private void LangManager_OnLanguageChanged(LangType obj) {
        foreach (var localizedText in _localization) {
            localizedText.UpdateText(null);
        }
    }

    /// <summary>
    /// Starts a logout with no callback; the UI reset happens in _socialWorker_OnLogoutFinished
    /// when SocialWorker raises OnLogoutFinished.
    /// </summary>
    private void _logoutButton_OnClickUIItem(tk2dUIItem obj) {
        _logoutIndication.SetActive(true);
        _socialWorker.Logout();
    }

    /// <summary>
    /// Clears the indicator, avatar and profile name, then refreshes the logout button, backing
    /// layer and icon from the new login state.
    /// </summary>
    private void _socialWorker_OnLogoutFinished(bool obj) {
        _logoutIndication.SetActive(false);
        SocialAvatar.SetActive(false);
        SocialProfileMesh.Text = string.Empty;
        SocialProfileMesh.Commit();
        RefreshLogoutButton();
        RefreshIsAuthed();
    }

    /// <summary>
    /// Turning off the BoxColliders keeps the social and close buttons from getting clicks; the
    /// language, logout and tech-support buttons stay clickable.
    /// </summary>
    private void DisableAllButtons() {
        VKButton.GetComponent<BoxCollider>().enabled = false;
        OKButton.GetComponent<BoxCollider>().enabled = false;
        FBButton.GetComponent<BoxCollider>().enabled = false;
        FBBigButton.GetComponent<BoxCollider>().enabled = false;
        _closeButton.GetComponent<BoxCollider>().enabled = false;
    }

    private void EnableAllButtons() {
        VKButton.GetComponent<BoxCollider>().enabled = true;
        OKButton.GetComponent<BoxCollider>().enabled = true;
        FBButton.GetComponent<BoxCollider>().enabled = true;
        FBBigButton.GetComponent<BoxCollider>().enabled = true;
        _closeButton.GetComponent<BoxCollider>().enabled = true;
    }

    /// <summary>
    /// Sends the analytics event for opening support from settings.
    /// </summary>
    private void SendTechSupportEvent()
    {
        AnalyticsSender sender = AppController.GetAnalyticsSender();
        AnalyticsEvent analytics = new AnalyticsEvent();
        analytics.event_name = "support";
        analytics.event_label = "window from settings";
        analytics.event_category = "screen view";
        analytics.screen = "support";
        analytics.event_id = "10.24";
        sender.SendEvent(analytics);
    }
}
