/*
 * Runs the main menu screen. OnEnable wires button clicks, language changes and social-worker
 * events, and OnDisable unhooks them. Start places windows, sets the background and logo, and sets
 * the login button and reward group. The static firstLaunch flag makes payment init, a silent
 * re-login for a previous SocialNetworkType.VK session, and the offer-wall load happen only on the
 * first Start in the process. Login runs from the login button through an optional AuthWindow to
 * SocialWorker.Login and then OnLoginFinished, with ShowIndication showing the shadow and
 * indicator in between.
 */
using UnityEngine;

public class MenuGUIController : PreloaderController
{
    /// <summary>
    /// Static, so it keeps its value across scene loads; the first Start to run sets it false.
    /// </summary>
    private static bool firstLaunch = true;
    
    public tk2dUIItem PlayButton;
    public tk2dUIItem ExitButton;
    public tk2dUIItem FacebookButton;

    public GameObject FacebookButtonText;
    public GameObject PlayButtonTextGO;
    public GameObject FacebookButtonIcon;

    public tk2dCamera Camera;

    public Transform WindowPoint;
    
    /// <summary>
    /// Fetched in OnEnable, which Unity calls before Start, so Start and RefreshLoginButton can
    /// rely on it.
    /// </summary>
    private SocialWorker _socialWorker;
    private WindowsController _windowsController;

    public GUILocalizedText[] LocalizedTexts;

    public GameObject Indicator;
    
    public Transform AuthButtonLabelTextTransform;
    public GUILocalizedText PlayButtonText;
    
    public GameObject RewardGroup;
    
    [SerializeField]
    private tk2dUIItem settingsButton;

    #region Unity methods
    protected override void Start () {
        // Windows opened from this menu need the window point, so it is set before anything else.
        AppController.GetInstance().WindowsController.SetWindowPoint(WindowPoint.position);
        RescaleBackground();
        ChangeLogoSprite();
        _windowsController = AppController.GetInstance().WindowsController;
        MapGUIController.FromStart = true;
        if(firstLaunch)
        {
            AppController.GetInstance().PaymentController.Init();
            RefreshLoginButton();
            // The silent re-login runs only when a previous login exists and the current type is
            // VK. RefreshLogin shows the shadow and indicator until OnLoginRefreshFinished hides
            // them.
            if(_socialWorker.WasLoginedBefore() && _socialWorker.GetCurrentType() == SocialNetworkType.VK)
            {
                RefreshLogin();
            }
            // The coroutine runs on this MonoBehaviour, so it stops if the menu's GameObject is
            // deactivated or destroyed.
            StartCoroutine(AppController.GetInstance().OfferWallLoader.LoadOfferWall());
        }        
        else
            RefreshLoginButton();
        firstLaunch = false;
        RefreshMenuWithLocalization();
        
        // The reward group is visible only to users who have never logged in; a logout hides it
        // again.
        if(!_socialWorker.NeverLoginedBefore())
        {
            RewardGroup.SetActive(false);
        }
        else
        {
            RewardGroup.SetActive(true); 
        }

        UpdateLocaleLoginButton();
    }
    #endregion
    
    #region Social
    /// <summary>
    /// A user who logged in before gets no login button, and gets the btn_play label while a
    /// network type is active. Otherwise the button shows only when the social worker reports
    /// ready. It is also rerun each time a social process starts or stops.
    /// </summary>
    public void RefreshLoginButton()
    {
        if(_socialWorker.WasLoginedBefore())
        {
            FacebookButton.gameObject.SetActive(false);
            if(_socialWorker.GetCurrentType() != SocialNetworkType.None)
            {
                PlayButtonText.Element = LangElement.btn_play;
                PlayButtonText.UpdateText(null);
            }
        }
        else
        {
            if(!_socialWorker.IsReady())
            {
                FacebookButton.gameObject.SetActive(false);
            }
            else
            {
                FacebookButton.gameObject.SetActive(true); 
            }
        }

        UpdateLocaleLoginButton();
    }

    /// <summary>
    /// Under LangType.RU the icon is hidden and the text sits at x 0; other languages show the icon
    /// and move the text to x 38.3. Both button texts then re-run ChangeFontOfText for the current
    /// language.
    /// </summary>
    private void UpdateLocaleLoginButton() {
        LangType currentLang = LangManager.GetCurrentLanguage();

        if(currentLang == LangType.RU)
        {
            FacebookButtonIcon.SetActive(false);
            FacebookButtonText.transform.localPosition = new Vector3(0f, 0.7f, -2f);
        }
        else
        {
            FacebookButtonIcon.SetActive(true);
            FacebookButtonText.transform.localPosition = new Vector3(38.3f, 0.7f, -2f);
        }
        
        FacebookButtonText.GetComponent<TextMeshController>().ChangeFontOfText();
        PlayButtonTextGO.GetComponent<TextMeshController>().ChangeFontOfText();
    }

    /// <summary>
    /// Logs in again with the previously used network type; the indicator stays on until the
    /// callback.
    /// </summary>
    private void RefreshLogin()
    {
        _windowsController.EnableShadow(true);
        Indicator.SetActive(true);
        _socialWorker.Login(_socialWorker.GetPrevNetworkType(), OnLoginRefreshFinished);
    }

    /// <summary>
    /// Both outcomes set the same label and differ only in the log line; the indicator is hidden
    /// afterwards either way.
    /// </summary>
    private void OnLoginRefreshFinished(LoginResponse response)
    {
        // Code 10 takes the success branch here, as in OnLoginFinished.
        if(response.Code == 10)
        {
            Debug.Log("success refresh login");
            if(_socialWorker.GetCurrentType() != SocialNetworkType.None)
            {
                PlayButtonText.Element = LangElement.btn_play;
                PlayButtonText.UpdateText(null);
            }
        }
        else
        {
            Debug.Log("refresh failed");
            if(_socialWorker.GetCurrentType() != SocialNetworkType.None)
            {
                PlayButtonText.Element = LangElement.btn_play;
                PlayButtonText.UpdateText(null);
            }
        }
        ShowIndication(false);
    }
    #endregion

    /// <summary>
    /// Each enable adds handlers and each disable removes the same ones. Without that pairing,
    /// re-enabling the menu would run every handler twice.
    /// </summary>
    private void OnEnable()
    {
        if(_socialWorker == null)
            _socialWorker = AppController.GetInstance().SocialWorker;
        PlayButton.OnClickUIItem += OnPlayButtonPressed;
        ExitButton.OnClickUIItem += OnExitButtonPressed;
        FacebookButton.OnClickUIItem += OnLoginButtonFacebook;
        LangManager.OnLanguageChanged += LangManager_OnLanguageChanged;
        settingsButton.OnClickUIItem += SettingsButton_OnClickUIItem;
        _socialWorker.OnLogoutFinished += _socialWorker_OnLogoutFinished;
        _socialWorker.OnSocialProccessChanged += OnSocialProccessChanges;
    }

    private void OnDisable()
    {
        PlayButton.OnClickUIItem -= OnPlayButtonPressed;
        ExitButton.OnClickUIItem -= OnExitButtonPressed;
        FacebookButton.OnClickUIItem -= OnLoginButtonFacebook;
        LangManager.OnLanguageChanged -= LangManager_OnLanguageChanged;
        settingsButton.OnClickUIItem -= SettingsButton_OnClickUIItem;
        _socialWorker.OnLogoutFinished -= _socialWorker_OnLogoutFinished;
        _socialWorker.OnSocialProccessChanged -= OnSocialProccessChanges;
    }
    
    #region events
    void OnSocialProccessChanges (bool proccessStarted, SocialProccesType type) {
        RefreshLoginButton();
    }
    
    private void SettingsButton_OnClickUIItem (tk2dUIItem obj) {
        SendSettingsClick();
        _windowsController.ShowWindow(WindowType.Settings);
    }

    private void OnPlayButtonPressed(tk2dUIItem obj)
    {   
        // If level 0 of season 0 is passed, the map loads; otherwise the first level's battle
        // starts directly.
        if(UserDataHolder.IsLevelPassed(0, 0))    
            AppController.GetInstance().LoadSceneAsync("map");   
        else
        {
            AppController.GetInstance().currentSeason = 0;
            AppController.GetInstance().currentLevel = 0;
            AppController.GetInstance().StartBattle();
        }
        // Runs for both branches.
        UserDataHolder.ResetDayShowsParentsWindow();
    }
    
    private void OnExitButtonPressed(tk2dUIItem obj)
    {
        _windowsController.ShowWindow(WindowType.AppQuit);
    }
    
    private void OnLoginButtonFacebook(tk2dUIItem obj)
    {
        // With no connection an info window appears and no login is tried.
        if(Application.internetReachability != NetworkReachability.NotReachable)
        {
            // Under LangType.RU an AuthWindow lets the user choose the network and reports it
            // through OnLoginWindowClosed; other languages go straight to the Facebook type.
            if(LangManager.CurrentLanguage == LangType.RU) {
                AuthWindow win = AppController.GetInstance().WindowsController.ShowWindow(WindowType.Auth) as AuthWindow;
                win.Init(OnLoginWindowClosed);
            } else {
                OnLoginWindowClosed(SocialNetworkType.Facebook);
            }
        }
        else
        {
            InfoWindow inf = AppController.GetInstance().WindowsController.ShowWindow(WindowType.Info) as InfoWindow;
            inf.Init(LangElement.NoInternetHeader, LangElement.NoInternetMessage);
        }
    }
    
    private void OnDataRefreshed(bool success)
    {

    }
    
    private void OnLoginWindowClosed(SocialNetworkType type)
    {
        // SocialNetworkType.None means the window closed without a choice, so nothing happens.
        if(type != SocialNetworkType.None)
        {
            LoginOptions loginOptions = new LoginOptions();
            loginOptions.SocialNetwork = type;
            
            // The login button stays hidden from here until OnLoginFinished shows it again on
            // failure.
            ShowIndication(true);
            FacebookButton.gameObject.SetActive(false);
            _socialWorker.Login(type, OnLoginFinished);
        }
    }
    
    /// <summary>
    /// On success an AuthSucessWindow shows with the reward flag and AuthInMenu is set; on failure
    /// the login button returns. Either way the play label can switch to btn_play, and the stored
    /// previous season and map position are cleared.
    /// </summary>
    private void OnLoginFinished(LoginResponse response)
    {
        if(response.Code == 10)
        {
            AuthSucessWindow win = _windowsController.ShowWindow<AuthSucessWindow>(WindowType.AuthSuccess);
            win.Init(response.IsTakeReward);

            FacebookButton.gameObject.SetActive(false);
            if(_socialWorker.GetCurrentType() != SocialNetworkType.None)
            {
                PlayButtonText.Element = LangElement.btn_play;
                PlayButtonText.UpdateText(null);
            }
            MapGUIController.AuthInMenu = true;
        }else
        {
            if(_socialWorker.GetCurrentType() != SocialNetworkType.None)
            {
                PlayButtonText.Element = LangElement.btn_play;
                PlayButtonText.UpdateText(null);
            }
            FacebookButton.gameObject.SetActive(true);
        }
        // Reset for both outcomes, to -1 and the zero vector.
        UserDataHolder.PreviousSeason = -1;
        UserDataHolder.PreviousMapPosition = Vector3.zero;
        ShowIndication(false);
    }
    
    private void ShowIndication(bool visible)
    {
        _windowsController.EnableShadow(visible);
        Indicator.SetActive(visible);
    }

    /// <summary>
    /// The Space key starts a synchronization only when none has started yet.
    /// </summary>
    void Update () {
        if(Input.GetKeyDown(KeyCode.Space) && !_socialWorker.IsSyncStarted()) {
            Debug.Log("sync started");
            _socialWorker.StartSynchronization();   
        }
    }

    /// <summary>
    /// Settings analytics event with id 10.17, sent before the settings window opens.
    /// </summary>
    private void SendSettingsClick() {
        AppController instance = AppController.GetInstance();
        AnalyticsEvent ae = new AnalyticsEvent();
        ae.event_name = "settings";
        ae.event_id = "10.17";
        ae.event_category = "navigation";
        ae.screen = "settings";
        instance.AnalyticsSender.SendEvent(ae);
    }

    private void ShowHelpWindow(tk2dUIItem obj)
    {

    }

    /// <summary>
    /// The auth label's x position depends on language: 38 under LangType.RU, 21 otherwise.
    /// </summary>
    void RefreshMenuWithLocalization() {
        if(LangManager.CurrentLanguage == LangType.RU) {
            AuthButtonLabelTextTransform.localPosition = new Vector3(38f, 0f, -1.5f);
        } else {
            AuthButtonLabelTextTransform.localPosition = new Vector3(21f, 0f, -1.5f);
        }
    }
    
    /// <summary>
    /// A language change re-lays out both buttons, refreshes every text listed in LocalizedTexts
    /// and swaps the logo.
    /// </summary>
    void LangManager_OnLanguageChanged (LangType obj) {
        RefreshMenuWithLocalization();
        UpdateLocaleLoginButton();
        for(int i = 0; i < LocalizedTexts.Length; i ++) {
            LocalizedTexts[i].UpdateText(null);
        }

        ChangeLogoSprite();
    }
    
    /// <summary>
    /// After logout the login button returns, and the play label moves to the guest label only if
    /// it currently shows btn_play.
    /// </summary>
    void _socialWorker_OnLogoutFinished (bool obj) {
        FacebookButton.gameObject.SetActive(true);
        if(PlayButtonText.Element == LangElement.btn_play) {
            PlayButtonText.Element = LangElement.PlayGuestLabel;
            PlayButtonText.UpdateText(null);
        }
        RefreshMenuWithLocalization();
        for(int i = 0; i < LocalizedTexts.Length; i ++) {
            LocalizedTexts[i].UpdateText(null);
        }
        RewardGroup.SetActive(false);
    }
    #endregion
} 
