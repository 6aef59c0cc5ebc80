/*
 * Runs the level map scene. Start reads the opened level and season from UserDataHolder, picks
 * which season to display, binds the level buttons and asks BackgroundHelper for that season's
 * background; the helper's load events then repaint the background sprites, buttons, mermaid
 * marker and bags. Button handlers are attached in OnEnable and detached in OnDisable, which also
 * saves the displayed season in UserDataHolder.PreviousSeason for the next Start. IncreaseSeason
 * and DecreaseSeason move _seasonIndex and reload the background; a locked next season can be
 * previewed, and while it is, level taps open the season-purchase window. Static flags carry state
 * between scene loads, and Start clears three of them through ResetMode.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// FindComponents fetches MapBagsController with GetComponent, and ChangeBackgroundAndRefreshMap
/// calls RefreshBags on it, so the attribute guarantees the component exists on the same
/// GameObject.
/// </summary>
[RequireComponent(typeof(MapBagsController))]
public class MapGUIController : MonoBehaviour 
{
    /// <summary>
    /// Seconds accumulated in _adCheckTimer between ad-readiness checks made from Update.
    /// </summary>
    private const float AD_CHECK_TIMEOUT = 0.5f;

    public GameObject ButtonPrefab;
    /// <summary>
    /// ChangeBackgroundAndRefreshMap sets every sprite here to frame 0 of the loaded season's
    /// sprite collection.
    /// </summary>
    public tk2dSprite[] Background;
    /// <summary>
    /// Each item must carry a PlayButtonController, and index i is level i of the displayed season.
    /// RefreshButtonsGraphics indexes up to Constants.MAX_LEVEL_IN_SEASON, so the array needs at
    /// least that many entries.
    /// </summary>
    public tk2dUIItem[] Buttons;
    /// <summary>
    /// Filled in Start and parallel to Buttons: entry i is the controller of Buttons[i].
    /// </summary>
    private PlayButtonController[] _bController;
    public tk2dUIItem SeasonIncreaseButton;
    public tk2dUIItem SeasonDecreaseButton;
    public tk2dUIItem CheatButton;
    public tk2dUIItem CheatButton2;
    public tk2dUIItem CheatButton3;
    public tk2dUIItem CrabButton;
    public tk2dUIItem SeafriendsButton;
    public tk2dUIItem FreeCoinsButton;
    public tk2dUIItem OfferWallButton;
    /// <summary>
    /// Cached from FreeCoinsButton in Start before the first visibility check, which toggles this
    /// object rather than the button component.
    /// </summary>
    private GameObject _freeCoinsRoot;

    /// <summary>
    /// Season currently shown on the map. It can differ from _openSeason when browsing back, and it
    /// is exactly _openSeason + 1 while a locked season is previewed.
    /// </summary>
    private int _seasonIndex;

    /// <summary>
    /// Furthest opened level and season from UserDataHolder.GetOpenedLevel. They are re-read after
    /// a successful sync and after a season unlock.
    /// </summary>
    private int _openLevel;
    private int _openSeason;
    private int _conches;

    private float _timer;

    public Transform WindowPoint;

    /// <summary>
    /// Conch counts indexed by season number. _conches is refreshed from it whenever the displayed
    /// season's background is applied.
    /// </summary>
    private int[] _conchesInSeason;

    public tk2dUIItem ExitButton;
    public tk2dUIItem ShopButton;
    public tk2dUIItem BuyLivesButton;    
    public MermaidIndicator MermaidIndicator;

    /// <summary>
    /// When true, OnPlayButtonPressed sends every level tap to ShowOpenSeasonWindow instead of the
    /// level start window.
    /// </summary>
    public static bool mustShowPayWall = false;
    /// <summary>
    /// Set by PrepareMapController before the map loads. Start reads it in
    /// MoveIndicationAndShowWindows and then clears it in ResetMode, so it acts once per load.
    /// </summary>
    private static bool showPayWallWindow = false;

    /// <summary>
    /// Read only by TryShowBonusesForCoinsWindow. It is cleared by ResetMode on every Start.
    /// </summary>
    public static bool FromStart = false;
    /// <summary>
    /// When true, Start skips LaunchSync. ResetMode clears it afterwards, so the skip covers only
    /// that single map load.
    /// </summary>
    public static bool AuthInMenu = false;

    public bool isParentsDayShowed = true;

    public SyncIndicator SyncIndicator;

    private bool isCrossPromoWindowShowed = false;
    private CrossPromo crossPromoLoader;

    private void FindComponents()
    {
        // Stored for ChangeBackgroundAndRefreshMap, which refreshes the bags of the displayed
        // season.
        _mapBags = GetComponent<MapBagsController>();
    }

    void Start()
    {
        // The load events are subscribed before RefreshBackgroundGraphics starts the first load
        // below, so the first result is not missed. OnDisable removes these two handlers.
        _backgroundHelper = BackgroundHelper.GetInstance();
        _backgroundHelper.OnBackgroundLoaded += OnBackgroundLoaded;
        _backgroundHelper.OnBackgroundDummyDisplay += OnDummyDisplay;
        AppController.GetInstance().PaymentController.TryInit();
        isParentsDayShowed = false;
        FindComponents();
		// Windows opened from this scene are positioned relative to WindowPoint.
		AppController.GetInstance().WindowsController.SetWindowPoint(WindowPoint.transform.position);

        OpenedLevelData tempData = UserDataHolder.GetOpenedLevel();

        _openLevel = tempData.OpenedLevel;
        _openSeason = tempData.OpenedSeason;
        _conchesInSeason = tempData.Conches;

        crossPromoLoader = GameObject.Find("CrossPromoLoader").GetComponent<CrossPromo>();

        // A negative PreviousSeason means no saved season; OnSyncFinished and
        // OnOpenSeasonWindowClose set it to -1. In that case the map opens on the furthest opened
        // season.
        if (UserDataHolder.PreviousSeason < 0)
        {
            _seasonIndex = _openSeason;            
        }
        else
        {
            _seasonIndex = UserDataHolder.PreviousSeason;                        
        }

        // seasonFromCollection is 1-based (0 means none), set by a collection item that leads back
        // to its season. It is cleared so it applies to one map load only.
        if (UserDataHolder.seasonFromCollection != 0)
        {
            _seasonIndex = UserDataHolder.seasonFromCollection - 1;
            UserDataHolder.seasonFromCollection = 0;
        }

        // Only the preview of a locked season (past the opened one) sends level taps to the paywall.
        mustShowPayWall = _seasonIndex > _openSeason;

        // tempData.Conches is indexed by the chosen season, so _seasonIndex must be within its
        // bounds here.
        _conches = tempData.Conches[_seasonIndex];

        // Each button learns its season and level index, then decides whether it is active by
        // comparing its own position with the opened season and level.
        _bController = new PlayButtonController[Buttons.Length];
        for (int i = 0; i < Buttons.Length; i++)
        {
            _bController[i] = Buttons[i].GetComponent<PlayButtonController>();
            _bController[i].SetLevelNumber(_seasonIndex, i);
            _bController[i].SetLevelActive(_openSeason, _openLevel);            
        }

        // Season 0 has no earlier season, so the back button is hidden there. RefreshListButtons
        // repeats this check on later refreshes.
        if (_seasonIndex == 0)
        {
            SeasonDecreaseButton.gameObject.SetActive(false);
        }
        else
        {
            SeasonDecreaseButton.gameObject.SetActive(true);
        }

        UserDataHolder.CalculateLives();

        // Passing true lets a cached background be loaded in start mode; see
        // RefreshBackgroundGraphics.
        RefreshBackgroundGraphics(true);
                
        
        RefreshViralQuestButton();

        // Must run before ResetMode below, because it consumes showPayWallWindow before that flag
        // is cleared.
        MoveIndicationAndShowWindows(false);

        if (!AuthInMenu)
        {
            LaunchSync();
        }

        ResetMode();

        // Must be cached before ChangeFreeCoinsButtonVisibilityNow below and before Update's
        // polling, both of which dereference _freeCoinsRoot.
        _freeCoinsRoot = FreeCoinsButton.gameObject;

        RefreshListButtons();

        SendMapStartAnalytics();
        AdHelper.TryInitAfterStart();

        // The true argument marks this first check so that SendAdButtonAppearData logs the start
        // variant of the event.
        ChangeFreeCoinsButtonVisibilityNow(true);

        RefreshOfferButton();

        foreach(var windowText in windowTexts)
        {
            windowText.GetComponent<TextMeshController>().ChangeFontOfText();
        }

        // The invite button is hidden when the current social prefix is "ok", the same case in
        // which the idle invite popup is suppressed.
        if (AppController.GetInstance().SocialWorker.GetCurrentSocialPrefix().Equals("ok"))
        {
            _inviteButton.gameObject.SetActive(false);
        }
        else
        {
            _inviteButton.gameObject.SetActive(true);
        }

        UpdateUnlimIndication();
        // On the first map load with the flag unset, IncreaseSeason runs once with no click. While
        // the flag is false, IncreaseSeason shows neither BlockSeason nor ComingSoon, so this call
        // can only advance the season or open the locked-season preview. The flag is then set, so
        // later taps show those windows.
        if (!UserDataHolder.gameLaunchForPayWall)
        {
            IncreaseSeason(null);
            UserDataHolder.gameLaunchForPayWall = true;
        }
    }

    /// <summary>
    /// Swaps between the normal lives display and the unlimited one. While unlimited status is on,
    /// the lives button collider is disabled, so the buy-lives tap cannot reach
    /// OnLivesButtonPressed.
    /// </summary>
    public void UpdateUnlimIndication()
    {
        if (UserDataHolder.GetMakeAWordUnlimStatus())
        {
            LivesCommonGroup.SetActive(false);
            LivesUnlimitedGroup.SetActive(true);
            LivesButtonCollider.enabled = false;
            unlimTimerNeedToRun = true;
            StartCoroutine(UnlimTimerControl());
        }
        else
        {
            LivesCommonGroup.SetActive(true);
            LivesUnlimitedGroup.SetActive(false);
            LivesButtonCollider.enabled = true;
            unlimTimerNeedToRun = false;
        }
    }

    public void SyncUnlimTimerControl()
    {
    }

    private IEnumerator UnlimTimerControl()
    {
        yield return null;
    }

    /// <summary>
    /// Results for any season other than the one now displayed are ignored; the user may have
    /// changed season while the load was running.
    /// </summary>
    void OnBackgroundLoaded(tk2dSpriteCollectionData data, int seasonIndex, BackgroundLoadSource source, bool fromStart)
    {
        Debug.Log("OnBackgroundLoaded");
        Debug.Log("Source: " + source.ToString());
        
        if (_seasonIndex == seasonIndex)
        {
            // Backgrounds from the asset bundle cache are applied 0.3 s later by
            // DisableSeasonSpinnerWithDelay, which also hides the season spinner. Other sources
            // are applied at once. Both paths hide the global loading indicator.
            if (source != BackgroundLoadSource.AssetBundleCache)
            {
                ChangeBackgroundAndRefreshMap(data);
                AppController.GetInstance().LoadingIndicator.SetActive(false);
            }
            else
            {
                StartCoroutine(DisableSeasonSpinnerWithDelay(data));
                AppController.GetInstance().LoadingIndicator.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Applies placeholder sprite data the same way as a real load, but only when it belongs to the
    /// displayed season.
    /// </summary>
    void OnDummyDisplay(tk2dSpriteCollectionData data, int seasonIndex)
    {
        if (_seasonIndex == seasonIndex)
        {
            AppController.GetInstance().LoadingIndicator.SetActive(false);
            ChangeBackgroundAndRefreshMap(data);
        }
    }

    MapBagsController _mapBags;
    [SerializeField]
    private tk2dUIItem _inviteButton;
    float _inviteWindowTimer;

    private bool _isPlantTreeActionShowed = false;

    public GameObject[] windowTexts;
    public GameObject bonusShopBlock;
    public GameObject bonusShopGO;

    private BackgroundHelper _backgroundHelper;

    public GameObject SeasonChangeSpinner;

    public GameObject LivesCommonGroup;
    public GameObject LivesUnlimitedGroup;
    public BoxCollider LivesButtonCollider;

    private bool unlimTimerNeedToRun;

    /// <summary>
    /// Waits 0.3 s, then hides the spinner and applies the data. If the season changes during the
    /// wait, this still applies the data it captured.
    /// </summary>
    IEnumerator DisableSeasonSpinnerWithDelay(tk2dSpriteCollectionData data)
    {
        yield return new WaitForSeconds(0.3f);
        SeasonChangeSpinner.SetActive(false);
        ChangeBackgroundAndRefreshMap(data);
    }

    /// <summary>
    /// Started by every RefreshBackgroundGraphics call. It hides the spinner after 1.5 s whether or
    /// not the load has finished.
    /// </summary>
    IEnumerator DisableSeasonSpinnerWithDelaySimple ()
    {
        yield return new WaitForSeconds(1.5f);
        SeasonChangeSpinner.SetActive(false);
    }

    /// <summary>
    /// With null data the background sprites are left unchanged, but conches, buttons, mermaid and
    /// bags are still refreshed for _seasonIndex.
    /// </summary>
    void ChangeBackgroundAndRefreshMap(tk2dSpriteCollectionData data)
    {
        if (data != null)
        {
            foreach (tk2dSprite s in Background)
            {
                s.SetSprite(data, 0);
            }            
        }
        _conches = _conchesInSeason[_seasonIndex];
        RefreshButtonsGraphics();
        RefreshMermaidGraphics();
        _mapBags.RefreshBags(_seasonIndex);
    }

    private IEnumerator AdditionalCacheCoroutine;
    private IEnumerator LoadBackgroundCoroutine;

    private void SendMapStartAnalytics()
    {
        AppController appController = AppController.GetInstance();

        appController.AnalyticsSender.FReplayReason = FieldReplayReason.FromMap;
    }
       
    /// <summary>
    /// If a paywall window is pending, only the season-purchase window is shown. Otherwise the
    /// parents-day check runs now and the everyday gift window 1 s later. The offer button's
    /// visibility is evaluated in both cases.
    /// </summary>
    private void MoveIndicationAndShowWindows(bool isTutorialMode)
    {
        RefreshMermaidGraphics();

        if (showPayWallWindow)
        {
            ShowOpenSeasonWindow();
        }
        else
        {
            Debug.Log(isParentsDayShowed);
            TryShowParentsDayWindow(false);
			// Invoke looks the method up by its name string, so renaming ShowEveryDayGiftWindow
			// would stop the delayed call without any compile error.
			Invoke("ShowEveryDayGiftWindow", 1f);
        }
        ChangeOfferButtonVisibility();
    }

    /// <summary>
    /// Every subscription here has a matching removal in OnDisable. Keep them paired so that
    /// disabling and re-enabling the object does not add duplicate handlers.
    /// </summary>
    void OnEnable()
    {
        OfferWallButton.OnClickUIItem += OfferWindowPressed;
        // IncreaseSeason and DecreaseSeason are public and take the clicked item, which they
        // ignore; Start also calls IncreaseSeason with null.
        SeasonIncreaseButton.OnClickUIItem += IncreaseSeason;        
        SeasonDecreaseButton.OnClickUIItem += DecreaseSeason;
        ExitButton.OnClickUIItem += OnExitButtonPressed;
        foreach (tk2dUIItem button in Buttons)
        {
            button.OnClickUIItem += OnPlayButtonPressed;
        }
        CheatButton.OnClickUIItem += OnCheatButtonPressed;
        CheatButton2.OnClickUIItem += CheatButton2_OnClickUIItem;
        CheatButton3.OnClickUIItem += CheatButton3_OnClickUIItem;
        AppController.GetInstance().OnApplicationUnpause += OnApplicationUnpause;
        CrabButton.OnClickUIItem += OnCrabButtonPressed;
        SeafriendsButton.OnClickUIItem += OnSeafriendsButtonPressed;
        BuyLivesButton.OnClickUIItem += OnLivesButtonPressed;
        AppController.GetInstance().SocialWorker.OnSyncFinished += OnSyncFinished;
        FreeCoinsButton.OnClickUIItem += OnFreeCoinsButtonPressed;
        AdHelper.OnRewardToken += OnAdRewardToken;
        UserDataHolder.OnOfferStatusChanges += RefreshOfferButton;

        _inviteButton.OnClickUIItem += OnInviteButtonPressed;

        AppController.GetInstance().OnApplicationUnpause += SyncUnlimTimerControl;
        bonusShopGO.SetActive(false);
        // Moves bonusShopBlock 180 units right on x. OnDisable moves it 180 units back, so
        // repeated enable and disable cycles leave it where it started.
        bonusShopBlock.transform.position = new Vector3(bonusShopBlock.transform.position.x + 180, bonusShopBlock.transform.position.y, bonusShopBlock.transform.position.z);
    }

    void CheatButton2_OnClickUIItem(tk2dUIItem obj)
    {
        // Records a CoinsPackage8 purchase directly in UserDataHolder, without going through
        // PaymentController.
        UserDataHolder.AddPurchase(PurchaseType.CoinsPackage8);
    }

    void CheatButton3_OnClickUIItem(tk2dUIItem obj)
    {
        // Opens the item-found window, initialised with the value 12.
        ItemFoundWindow itWindow = AppController.GetInstance().WindowsController.ShowWindow<ItemFoundWindow>(WindowType.ItemFound);
        itWindow.Init(12);
    }

    void OnDisable()
    {
        // These two handlers were attached in Start, not OnEnable. They are detached here.
        _backgroundHelper.OnBackgroundLoaded -= OnBackgroundLoaded;
        _backgroundHelper.OnBackgroundDummyDisplay -= OnDummyDisplay;
        unlimTimerNeedToRun = false;

        OfferWallButton.OnClickUIItem -= OfferWindowPressed;
        SeasonIncreaseButton.OnClickUIItem -= IncreaseSeason;        
        SeasonDecreaseButton.OnClickUIItem -= DecreaseSeason;
        ExitButton.OnClickUIItem -= OnExitButtonPressed;
        foreach (tk2dUIItem button in Buttons)
        {
            button.OnClickUIItem -= OnPlayButtonPressed;
        }
        CheatButton.OnClickUIItem -= OnCheatButtonPressed;
        CheatButton2.OnClickUIItem -= CheatButton2_OnClickUIItem;
        CheatButton3.OnClickUIItem -= CheatButton3_OnClickUIItem;
        // Saved so that the next Start opens on the same season, unless a sync or season unlock
        // resets it to -1.
        UserDataHolder.PreviousSeason = _seasonIndex;
        AppController.GetInstance().OnApplicationUnpause -= OnApplicationUnpause;
        CrabButton.OnClickUIItem -= OnCrabButtonPressed;
        SeafriendsButton.OnClickUIItem -= OnSeafriendsButtonPressed;
        BuyLivesButton.OnClickUIItem -= OnLivesButtonPressed;

        AppController.GetInstance().SocialWorker.OnSyncFinished -= OnSyncFinished;
        FreeCoinsButton.OnClickUIItem -= OnFreeCoinsButtonPressed;
        AdHelper.OnRewardToken -= OnAdRewardToken;
        UserDataHolder.OnOfferStatusChanges -= RefreshOfferButton;

        _inviteButton.OnClickUIItem -= OnInviteButtonPressed;
        AppController.GetInstance().OnApplicationUnpause -= SyncUnlimTimerControl;
        bonusShopGO.SetActive(false);
        bonusShopBlock.transform.position = new Vector3(bonusShopBlock.transform.position.x - 180, bonusShopBlock.transform.position.y, bonusShopBlock.transform.position.z);
    }

    /// <summary>
    /// Clears InviteWindowPopUp and logs a manual click before choosing the network's invite flow.
    /// Facebook and OK use SocialWorker's invite window, VK opens the game's own VkInvite window,
    /// and with no network a login is started instead.
    /// </summary>
    void OnInviteButtonPressed(tk2dUIItem obj)
    {
        UserDataHolder.InviteWindowPopUp = false;
        SendShowInviteData(true);
        SocialWorker sWorker = AppController.GetInstance().SocialWorker;

	    if (sWorker.GetCurrentType() == SocialNetworkType.Facebook)
        {
            sWorker.ShowInviteFriendsWindow (InviteWindowMode.Invite);
        }
		if(sWorker.GetCurrentType() == SocialNetworkType.VK)
		{
			AppController.GetInstance().WindowsController.ShowWindow(WindowType.VkInvite);
		}
        if (sWorker.GetCurrentType() == SocialNetworkType.OK)
        {
            sWorker.ShowInviteFriendsWindow(InviteWindowMode.Invite);
        }
        if (sWorker.GetCurrentType() == SocialNetworkType.None)
        {
            sWorker.LoginAnyPlace();
        }
    }

    /// <summary>
    /// Receiving None means the login window closed without a choice, so nothing happens. Otherwise
    /// the sync indicator is shown, and OnLoginFinished hides it when the login completes.
    /// </summary>
    void OnLoginWindowClosed(SocialNetworkType type)
    {
        if (type != SocialNetworkType.None)
        {
            LoginOptions options = new LoginOptions();
            options.SocialNetwork = type;
            SyncIndicator.ShowIndicator();
            AppController.GetInstance().SocialWorker.Login(type, OnLoginFinished);
        }
    }

    void OnLoginFinished(LoginResponse response)
    {
        // Only response code 10 opens the AuthSuccess window, passing whether a reward is taken.
        // The indicator is hidden for every response.
        if (response.Code == 10)
        {
            AuthSucessWindow asWindow = AppController.GetInstance().WindowsController.ShowWindow<AuthSucessWindow>(WindowType.AuthSuccess);
            asWindow.Init(response.IsTakeReward);
        }

        SyncIndicator.HideIndicator(true);
    }

    void OnLivesButtonPressed(tk2dUIItem obj)
    {
        // The BuyLives window, with the Store reason, opens only when unlimited lives are not
        // active.
        if (!UserDataHolder.GetUnlimitedState())
        {
            WindowsController wc = AppController.GetInstance().WindowsController;
            BuyLivesWindow blWindow = wc.ShowWindow(WindowType.BuyLives) as BuyLivesWindow;
            blWindow.Init(BuyLivesReason.Store);
        }
    }

    void OnExitButtonPressed(tk2dUIItem obj)
    {
        Escape();
    }

    private int GetConchesForBonusLevel(int levelId)
    {
        // Conches required for a bonus level grow linearly: for levelId 2 the result is 3 ×
        // Constants.CONCHES_TO_BOUNS.
        return (levelId + 1) * Constants.CONCHES_TO_BOUNS;
    }

    void OnCheatButtonPressed(tk2dUIItem obj)
    {
        UserDataHolder.Cheat();
        // The map scene is reloaded so that Start reads the changed user data again.
        AppController.GetInstance().LoadSceneAsync("map");                
    }

    void OnSyncFinished(bool success)
    {
        if (success)
        {
            // Clears the saved season and map position, so the next map load starts from the
            // synced progress.
            UserDataHolder.PreviousSeason = -1;
            UserDataHolder.PreviousMapPosition = Vector3.zero;

            OpenedLevelData tempData = UserDataHolder.GetOpenedLevel();

            int oldLevel = _openLevel;
            int oldSeason = _openSeason;

            _openLevel = tempData.OpenedLevel;
            _openSeason = tempData.OpenedSeason;
            _conchesInSeason = tempData.Conches;

            // The view jumps to the new opened season only when the sync moved progress by more
            // than 10 levels or changed the season. For example, with oldLevel 3, a new level of
            // 15 gives 12 and jumps, while 12 gives 9 and keeps the current view. Buttons then
            // pick up the new _openLevel on the next background apply.
            if ((_openLevel - oldLevel > 10) || (oldSeason != _openSeason) )
            {                
                _seasonIndex = _openSeason;
                _conches = _conchesInSeason[_seasonIndex];
                RefreshBackgroundGraphics();
            }                        
        }

        // The indicator is hidden with the sync result in both cases.
        SyncIndicator.HideIndicator(success);
    }
    
    void OnPlayButtonPressed(tk2dUIItem obj)
    {
        if (mustShowPayWall)
        {
            ShowOpenSeasonWindow();
        }
        else
        {
            OpenLevelStartWindow(obj);
        }
    }

    /// <summary>
    /// True only when the displayed season is the opened season, the opened level index is 19, and
    /// that level has a positive score. This is the condition for previewing the next, locked
    /// season.
    /// </summary>
    private bool IsPaywallready()
    {
        return _openLevel == 19 && _seasonIndex == _openSeason && UserDataHolder.GetScoreForLevel(_openSeason, _openLevel) > 0;
    }

    /// <summary>
    /// First path: when IsPaywallready holds and the next season exists but is not opened, it
    /// advances one season into the locked preview, marks button 0 for the paywall and routes level
    /// taps to the purchase window. Second path: below season 88 it advances only if level 19 of
    /// the displayed season is passed; for example, season 3 with (3, 19) passed moves to 4.
    /// Otherwise it shows BlockSeason, or at 88 and above it shows ComingSoon; both windows appear
    /// only after the first-launch flag is set.
    /// </summary>
    public void IncreaseSeason(tk2dUIItem obj)
    {
        if (IsPaywallready())
        {
            int nextSeason = _openSeason + 1;
            if (nextSeason < Constants.MAX_SEASON_COUNT)
            {
                if (!UserDataHolder.IsSeasonOpened(nextSeason))
                {
                    _seasonIndex++;
                    RefreshBackgroundGraphics();
                    RefreshButtonsForPaywall();
                    mustShowPayWall = true;
                    return;
                }
            }
        }

        if (_seasonIndex < 88)
        {
            if(UserDataHolder.IsLevelPassed(_seasonIndex, 19))
            {
                _seasonIndex++;                
                RefreshBackgroundGraphics();                
            }
            else
            {
                if (UserDataHolder.gameLaunchForPayWall)
                {
                    AppController.GetInstance().WindowsController.ShowWindow(WindowType.BlockSeason);
                }
            }
        }
        else
        {
            if (UserDataHolder.gameLaunchForPayWall)
            {
                SendComingSoonData();
                AppController.GetInstance().WindowsController.ShowWindow(WindowType.ComingSoon);
            }
        }
    }

    /// <summary>
    /// Stops at season 0, but the background reload still runs there. Stepping back also leaves the
    /// locked preview, so level taps stop going to the paywall.
    /// </summary>
    public void DecreaseSeason(tk2dUIItem obj)
    {
        if (_seasonIndex > 0)
        {
            _seasonIndex--;
            mustShowPayWall = false;
        }
        RefreshBackgroundGraphics();                                
    }

    /// <summary>
    /// Swipe input is allowed only when no window is open and the season spinner is hidden.
    /// </summary>
    public bool isSwipeAvaliable()
    {
        return AppController.GetInstance().WindowsController.WindowsCount() == 0 && !SeasonChangeSpinner.activeInHierarchy;
    }

    /// <summary>
    /// Shows the spinner and starts three coroutines on this MonoBehaviour: the helper's extra
    /// caching, the background load, and the 1.5 s spinner timeout. loadFromStart is true only when
    /// the source is the asset bundle cache and fromStart was passed. The loaded data is applied
    /// through OnBackgroundLoaded or OnDummyDisplay when the helper raises those events.
    /// </summary>
    void RefreshBackgroundGraphics(bool fromStart = false)
    {
        SeasonChangeSpinner.SetActive(true);
        bool loadFromStart = false;
        BackgroundLoadSource sourceType = _backgroundHelper.GetBackgroundSource(_seasonIndex);
        if (sourceType == BackgroundLoadSource.AssetBundleCache)
        {
            if (!fromStart)
            {
                SeasonChangeSpinner.SetActive(true);
            }
            loadFromStart = fromStart;
        }

        StartCoroutine(_backgroundHelper.AdditionalCache(_seasonIndex));
        StartCoroutine(_backgroundHelper.LoadBackground(_seasonIndex, loadFromStart));
        StartCoroutine(DisableSeasonSpinnerWithDelaySimple());
    }

    /// <summary>
    /// Acts only on the opened season. With _openLevel 5, the marker is placed at button 4's first
    /// child and animated toward button 5's; with _openLevel 0 it is simply placed on button 0. The
    /// callback is called at once whenever no animation starts.
    /// </summary>
    private void MoveMermaid(Action callback = null)
    {
        bool moved = false;
        if (_openSeason == _seasonIndex)
        {
            MermaidIndicator.gameObject.SetActive(true);
            int realLevel = _openLevel;            
            int previousLevel = realLevel - 1;
            if (previousLevel >= 0)
            {
                // The start is a world position while the target is a local position; both are
                // shifted 5 units toward negative z, matching the offset RefreshMermaidGraphics
                // uses.
                MermaidIndicator.transform.position = _bController[previousLevel].transform.GetChild(0).position - new Vector3(0,0,5);
                MermaidIndicator.StartMove(_bController[realLevel].transform.GetChild(0).localPosition - new Vector3(0, 0, 5), callback);                
                moved = true;
            }
            else if (realLevel >= 0 && realLevel < _bController.Length)
            {
                MermaidIndicator.transform.position = _bController[realLevel].transform.GetChild(0).position - new Vector3(0, 0, 5);                
            }
        }

        if (!moved)
        {            
            if (callback != null)
                callback();
        }
    }

    /// <summary>
    /// Parents the marker to the opened level button's first child, so it follows that button. It
    /// is hidden on other seasons and when _openLevel is outside the button array. The increase
    /// button's Animator is turned off first, so it runs only in the case below.
    /// </summary>
    private void RefreshMermaidGraphics()
    {
        SeasonIncreaseButton.GetComponent<Animator>().enabled = false;
        if (_openSeason == _seasonIndex)
        {
            if (_openLevel >= 0 && _openLevel < _bController.Length)
            {
                MermaidIndicator.gameObject.SetActive(true);
                MermaidIndicator.transform.parent = _bController[_openLevel].transform.GetChild(0);
                MermaidIndicator.transform.localPosition = new Vector3(0, 0, -5);
                // Once level index 19 of the opened season is passed, the marker is hidden and the
                // increase button's Animator is enabled, except when the opened season is 88.
                if (_openLevel == 19 && UserDataHolder.IsLevelPassed(_openSeason, _openLevel))
                {
                    MermaidIndicator.gameObject.SetActive(false);
                    if (_openSeason != 88)
                    {
                        SeasonIncreaseButton.GetComponent<Animator>().enabled = true;
                    }
                }
            }
            else
            {
                MermaidIndicator.gameObject.SetActive(false);
            }
        }
        else
        {
            MermaidIndicator.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Unlike RefreshMermaidGraphics, this parents the marker to button 0 itself rather than to its
    /// first child. It then puts button 0 into the paywall state, which the locked-season preview
    /// relies on.
    /// </summary>
    private void RefreshButtonsForPaywall()
    {
        MermaidIndicator.gameObject.SetActive(true);
        MermaidIndicator.transform.parent = _bController[0].transform;
        MermaidIndicator.transform.localPosition = new Vector3(0, 0, -5);
        _bController[0].SetLevelActiveForPaywall();
    }

    void RefreshListButtons()
    {
        if (_seasonIndex == 0)
        {
            SeasonDecreaseButton.gameObject.SetActive(false);
        }
        else
        {
            SeasonDecreaseButton.gameObject.SetActive(true);
        }
    }

    void RefreshButtonsGraphics()
    {
        RefreshListButtons();
        // Loops to Constants.MAX_LEVEL_IN_SEASON rather than to Buttons.Length, using the same
        // binding calls as Start.
        for (int i = 0; i < Constants.MAX_LEVEL_IN_SEASON; ++i)
        {
            _bController[i].SetLevelNumber(_seasonIndex, i);
            _bController[i].SetLevelActive(_openSeason, _openLevel);
        }
    }

    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            Escape();            
        }

        // Both helpers below keep their own timers, so they advance once per frame.
        ShowInviteWindowUpdate();
        ChangeFreeCoinsButtonVisibility();
    }

    /// <summary>
    /// Idle timer for the invite popup. A held mouse button or touch resets it to 0. It accumulates
    /// only while no window is open, the network is reachable and the user is logged in; when a
    /// window is open or the device is offline it pauses instead of resetting.
    /// </summary>
    void ShowInviteWindowUpdate()
    {
        if (Input.GetMouseButton(0))
        {
            ResetInviteWindowTimer();
        }
        else
        {
            if (AppController.GetInstance().WindowsController.WindowsCount() == 0)
            {
                if (Application.internetReachability != NetworkReachability.NotReachable)
                {                    
                    if (Integration.IsLogined())
                    {
                        // When the timer reaches Constants.INVITE_WINDOW_TIMER, the next
                        // qualifying frame opens the invite window, unless the social prefix is
                        // "ok". The timer resets either way, so the popup can come back after
                        // another full idle period.
                        if (_inviteWindowTimer < Constants.INVITE_WINDOW_TIMER)
                        {
                            _inviteWindowTimer += Time.deltaTime;
                        }
                        else
                        {
                            if (Integration.IsLogined() && !AppController.GetInstance().SocialWorker.GetCurrentSocialPrefix().Equals("ok"))
                            {
                                UserDataHolder.InviteWindowPopUp = true;
                                SendShowInviteData(false);
                                AppController.GetInstance().SocialWorker.ShowInviteFriendsWindow(InviteWindowMode.Invite);
                            }
                            ResetInviteWindowTimer();
                        }
                    }
                }
            }
        }
    }

    void ResetInviteWindowTimer()
    {
        _inviteWindowTimer = 0f;
    }

    /// <summary>
    /// Leaving to the menu scene happens only when no window is open; otherwise the key or button
    /// press does nothing here.
    /// </summary>
    void Escape()
    {
        if (AppController.GetInstance().WindowsController.WindowsCount() == 0)
        {
            AppController.GetInstance().LoadSceneAsync("menu");
        }
    }

    void ShowAppRateWindow()
    {
        // The Rate window requires a reachable network and permission from UserDataHolder.
        if ((Application.internetReachability != NetworkReachability.NotReachable) && (UserDataHolder.IsCanShowRateWindow()))
        {
            AppController.GetInstance().WindowsController.ShowWindow<RateWindow>(WindowType.Rate);
        }
    }

    /// <summary>
    /// Taps on inactive buttons open nothing. An active tap stores the level and season on
    /// AppController before opening LevelStart when lives remain; with no lives it opens BuyLives
    /// with the Map reason.
    /// </summary>
    void OpenLevelStartWindow (tk2dUIItem obj)
    {
        UserDataHolder.CalculateBonusesForCoins();
        PlayButtonController levelController = obj.GetComponent<PlayButtonController>();

        if (levelController.GetActiveState())
        {
            AppController appController = AppController.GetInstance();

            if (UserDataHolder.GetLives() > 0)
            {
                appController.currentLevel = levelController.GetLevelNumber();
                appController.currentSeason = levelController.GetSeasonNumber();
                appController.WindowsController.ShowWindow(WindowType.LevelStart);
            }
            else
            {
                BuyLivesWindow blWindow = appController.WindowsController.ShowWindow(WindowType.BuyLives) as BuyLivesWindow;
                blWindow.Init(BuyLivesReason.Map);
            }            
        }

        // The attempt count is read and logged for every tap, whether or not the button was
        // active.
        int currentAttempt = UserDataHolder.GetLevelAttempt(levelController.SeasonNumber, levelController.LevelNumber);
        Debug.Log(currentAttempt);
    }

    /// <summary>
    /// Requires level (0, 0) to be passed. The checkpoint variant also requires level (0, 6); the
    /// normal variant requires that the window has not been shown yet in the day count. Once
    /// GetParentsDayTime reaches 172799, permission is switched off for good and the window stays
    /// hidden. The show counter is increased before the window opens.
    /// </summary>
    void TryShowParentsDayWindow(bool fromCheckpoint)
    {
        bool result = UserDataHolder.IsLevelPassed(0, 0);
        if (fromCheckpoint)
        {
            result &= UserDataHolder.IsLevelPassed(0, 6);
        }
        else
        {
            result &= UserDataHolder.getDayShowsParentsWindow() == 0;
        }
        if (UserDataHolder.GetParentsDayTime() >= 172799)
        {
            UserDataHolder.SetIsCanShowParentsDayTime(false);
        }
        result &= UserDataHolder.GetIsCanShowParentsDayTime();

        if (!result)
        {
            return;
        }

        UserDataHolder.AddDayShowsParentsWindow();
        ActionParentsDayWindow aWindow = AppController.GetInstance().WindowsController.ShowWindow(WindowType.ParentsDay) as ActionParentsDayWindow;
        aWindow.Init(fromCheckpoint, null);
    }

    bool TryShowBonusesForCoinsWindow(bool fromCheckpoint)
    {
        Debug.Log("Try show BonusesForCoins!");
        // A set firstLevelPassed flag consumes one call: it is cleared and nothing is shown.
        if (UserDataHolder.firstLevelPassed)
        {
            UserDataHolder.firstLevelPassed = false;
            return false;
        }
        // With the replay flag set, the window is always shown; the flag is cleared only when
        // CheckActionStatus returns true, so it may show again on later calls.
        if (UserDataHolder.ingameReplayButtonTimes)
        {
            if (UserDataHolder.CheckActionStatus())
            {
                UserDataHolder.ingameReplayButtonTimes = false;
            }
            BonusesForCoinsWindow bcWindow = AppController.GetInstance().WindowsController.ShowWindow(WindowType.BonusesForCoins) as BonusesForCoinsWindow;
            bcWindow.Init(fromCheckpoint);
            _isPlantTreeActionShowed = true;
            return true;
        }
        else
        {
            // Outside the replay case, the window shows at most once per controller instance: on
            // checkpoints when UserDataHolder allows it, and otherwise only when FromStart is set
            // and CalculateBonusesForCoins returns true.
            if (_isPlantTreeActionShowed)
            {
                return false;
            }

            UserDataHolder.CalculateBonusesForCoins();
            if (fromCheckpoint)
            {
                if (UserDataHolder.IsCanShowBonusesForCoinsCheckpoint())
                {
                    BonusesForCoinsWindow bcWindow = AppController.GetInstance().WindowsController.ShowWindow(WindowType.BonusesForCoins) as BonusesForCoinsWindow;
                    bcWindow.Init(fromCheckpoint);
                    _isPlantTreeActionShowed = true;
                    return true;
                }
            }
            else
            {
                if (FromStart)
                {
                    if (UserDataHolder.CalculateBonusesForCoins())
                    {
                        BonusesForCoinsWindow bcWindow = AppController.GetInstance().WindowsController.ShowWindow(WindowType.BonusesForCoins) as BonusesForCoinsWindow;
                        bcWindow.Init(fromCheckpoint);
                        _isPlantTreeActionShowed = true;
                        return true;
                    }
                }
            }
        }
        return false;
    }    
        
    /// <summary>
    /// Called before the map loads. It only sets the pending flag, when a season was just passed
    /// and the next one is locked; clearing is left to ResetMode.
    /// </summary>
    public static void PrepareMapController(bool passSeason, bool nextSeasonLocked)
    {
        if (passSeason && nextSeasonLocked)
        {
            showPayWallWindow = true;
        }
    }

	static void ResetMode()
	{
		showPayWallWindow = false;
		AuthInMenu = false;
		FromStart = false;
	}

	/// <summary>
	/// A negative day id means there is no gift to give. The return value reports whether the
	/// window was opened.
	/// </summary>
	bool ShowEveryDayGiftWindow()
    {
        int dayId = UserDataHolder.GetEverydayGiftData();
        if (dayId >= 0)
        {
            EverydayGiftWindow eWindow = AppController.GetInstance().WindowsController.ShowWindow(WindowType.EverydayGift) as EverydayGiftWindow;
            eWindow.Init(dayId);
        }

        return (dayId >= 0);
    }

    /// <summary>
    /// The window created for type must be a CrossPromoWindow; otherwise the cast yields null and
    /// SetCallback throws.
    /// </summary>
    void ShowCrossPromoWindow(WindowType type, Action<bool> callback)
    {
        CrossPromoWindow cpWindow = AppController.GetInstance().WindowsController.ShowWindow(type) as CrossPromoWindow;
        cpWindow.SetCallback(callback);
    }


    /// <summary>
    /// With auto true, UserDataHolder decides whether an offer window may appear now; the offer
    /// button passes false to skip that check. Only the first available of the two actions and the
    /// VIP action is shown, in that order.
    /// </summary>
    bool ShowActionsWindows(bool auto = true)
    {
        WindowsController wController = AppController.GetInstance().WindowsController;

        bool result = false;

        if (UserDataHolder.IsAnyOfferAvaliable())
        {
            bool permission = false;
            if (auto)
            {
                permission = UserDataHolder.IsCanShowOfferWindow();
            }
            else
            {
                permission = true;
            }

            if (permission)
            {
                Debug.Log("show action");
                
                if (UserDataHolder.GetFirstAction())
                {
                    ActionWindow aWindow = wController.ShowWindow(WindowType.Action) as ActionWindow;
                    aWindow.Init(PurchaseType.Action3, null);
                }
                else if (UserDataHolder.GetSecondAction())
                {
                    ActionWindow aWindow = wController.ShowWindow(WindowType.Action) as ActionWindow;
                    aWindow.Init(PurchaseType.Action4, null);
                }
                else if(UserDataHolder.GetVipAction())
                {
                    ActionWindow aWindow = wController.ShowWindow(WindowType.Action) as ActionWindow;
                    aWindow.Init(PurchaseType.ActionVip2, null);
                }
            }
        }

        return result;
    }
    
    /// <summary>
    /// Always targets the season after the opened one, not the displayed one. If that season is
    /// past Constants.MAX_SEASON_COUNT or already opened, an error is logged and no window appears.
    /// The window reports its outcome to OnOpenSeasonWindowClose.
    /// </summary>
    private void ShowOpenSeasonWindow()
    {
        int nextSeason = _openSeason + 1;
        if (nextSeason < Constants.MAX_SEASON_COUNT)
        {
            if (!UserDataHolder.IsSeasonOpened(nextSeason))
            {
                OpenSeasonWindow opw = AppController.GetInstance().WindowsController.ShowWindow(WindowType.OpenSeason) as OpenSeasonWindow;
                opw.Init(nextSeason, OnOpenSeasonWindowClose);
            }
            else
            {
                Debug.LogError(string.Format("season {0} already opened", nextSeason));
            }
        }
        else
        {
            Debug.LogError(string.Format("season {0} not exist, cannot open!", nextSeason));
        }
    }
    
    /// <summary>
    /// Checks the pending showPayWallWindow flag rather than mustShowPayWall, and tries the
    /// everyday gift window afterwards in either case.
    /// </summary>
    private void CheckAndOpenLevelWindow(tk2dUIItem obj)
    {
        if (showPayWallWindow)
        {
            ShowOpenSeasonWindow();
        }
        else
        {
            OpenLevelStartWindow(obj);
        }

        ShowEveryDayGiftWindow();
    }

    void OnApplicationUnpause()
    {
        // The gift window is skipped while the mermaid is moving. Ad setup and sync are retried on
        // every resume; LaunchSync guards against starting a second sync.
        if (!MermaidIndicator.GetMovingState())
        {
            ShowEveryDayGiftWindow();
        }
        
        AdHelper.TryInitAfterStart();
        LaunchSync();
    }

    void OnOpenSeasonWindowClose(bool isSeasonUnlocked)
    {
        // After an unlock, progress is re-read, the view jumps to the new opened season, and the
        // season description window opens. The saved season is cleared, as in
        // OnOpenSeasonWindowClose's sync counterpart.
        if (isSeasonUnlocked)
        {
            UserDataHolder.PreviousSeason = -1;
            UserDataHolder.PreviousMapPosition = Vector3.zero;
            OpenedLevelData tempData = UserDataHolder.GetOpenedLevel();
            _openLevel = tempData.OpenedLevel;
            _openSeason = tempData.OpenedSeason;
            _conchesInSeason = tempData.Conches;

            _seasonIndex = _openSeason;
            RefreshBackgroundGraphics();

            AppController.GetInstance().WindowsController.ShowWindow(WindowType.SeasonDescription);
        }
        else
        {
            // On decline, this repeats IncreaseSeason's preview path. For example, with opened
            // season 2, level 19 scored and season 2 displayed, season 3 is previewed. If season 3
            // is already displayed, IsPaywallready is false and nothing changes.
            if (IsPaywallready())
            {
                int nextSeason = _openSeason + 1;
                if (nextSeason < Constants.MAX_SEASON_COUNT)
                {
                    if (!UserDataHolder.IsSeasonOpened(nextSeason))
                    {
                        _seasonIndex++;
                        RefreshBackgroundGraphics();
                        RefreshButtonsForPaywall();
                        mustShowPayWall = true;
                        return;
                    }
                }
            }
        }

    }

    void OnCrabButtonPressed(tk2dUIItem obj)
    {
        QuestWindow qWindow = AppController.GetInstance().WindowsController.ShowWindow<QuestWindow>(WindowType.Quest);
        // The window's callback re-checks the quest, so the crab button disappears once the quest
        // is completed.
        qWindow.AddCallback(RefreshViralQuestButton);
    }

    void RefreshViralQuestButton()
    {
        // The crab button stays visible until the viral quest reports AlreadyCompleted.
        ViralDataModel.ViralQuestData viralQuestData = ViralController.CheckViralQuest();
        if (viralQuestData.AlreadyCompleted)
        {
            CrabButton.gameObject.SetActive(false);
        }
        else
        {
            CrabButton.gameObject.SetActive(true);
        }
    }

    void OnSeafriendsButtonPressed(tk2dUIItem obj)
    {
        // Stored 1-based; the collection opens on the page holding this season.
        UserDataHolder.openedSeason = _seasonIndex + 1;
        AppController.GetInstance().LoadSceneAsync("collection");
    }

    /// <summary>
    /// Runs only for users who logged in before and have a reachable network. The IsSyncStarted
    /// check stops repeated resumes from starting parallel syncs, and OnSyncFinished hides the
    /// indicator shown here.
    /// </summary>
    void LaunchSync()
    {
        SocialWorker sWorker = AppController.GetInstance().SocialWorker;
        if (sWorker.WasLoginedBefore() && Application.internetReachability != NetworkReachability.NotReachable)
        {
            if (!AppController.GetInstance().SocialWorker.IsSyncStarted())
            {
                Debug.Log("syncronisation started!");
                AppController.GetInstance().SocialWorker.StartSynchronization();
                SyncIndicator.ShowIndicator();
            }
        }
    }

    /// <summary>
    /// Time since the last ad check; it is reset to 0 after each check.
    /// </summary>
    float _adCheckTimer;
    /// <summary>
    /// The check runs on the first frame after the timer has already reached 0.5 s. At 60 fps,
    /// about 30 frames accumulate and the check happens on roughly the 31st, so the period is
    /// slightly over the timeout.
    /// </summary>
    void ChangeFreeCoinsButtonVisibility()
    {
        if (_adCheckTimer < AD_CHECK_TIMEOUT)
        {
            _adCheckTimer += Time.deltaTime;
        }
        else
        {
            ChangeFreeCoinsButtonVisibilityNow(false);
            _adCheckTimer = 0f;
        }
    }

    void ChangeOfferButtonVisibility()
    {
        // Visible only when the offer wall loader holds banners. Within this controller the check
        // runs from MoveIndicationAndShowWindows only.
        OfferWallButton.gameObject.SetActive(AppController.GetInstance().OfferWallLoader.LoadedBanners.Count > 0);
    }

    /// <summary>
    /// The button may show only when both the ad session and an ad are ready. The analytics event
    /// fires only on a hidden-to-visible change, so the repeated polling does not log duplicates.
    /// </summary>
    void ChangeFreeCoinsButtonVisibilityNow(bool fromStart)
    {
        bool canBeVisible = false;
        if (AdHelper.IsSessionReady())
        {
            if (AdHelper.IsAdReady())
            {
                canBeVisible = true;
            }
        }

        if (canBeVisible)
        {
            if (!_freeCoinsRoot.activeInHierarchy)
            {
                SendAdButtonAppearData(fromStart);
                _freeCoinsRoot.SetActive(true);
            }
        }
        else
        {
            if (_freeCoinsRoot.activeInHierarchy)
            {
                _freeCoinsRoot.SetActive(false);
            }
        }
    }

    void OfferWindowPressed(tk2dUIItem obj)
    {
        List<OfferWallBannerCompleteInfo> banners = AppController.GetInstance().OfferWallLoader.LoadedBanners;
        // The banner count is checked again at tap time, so an emptied list opens no window.
        if (banners.Count > 0)
        {
            OfferWall window = AppController.GetInstance().WindowsController.ShowWindow(WindowType.OfferWall) as OfferWall;
            window.Init(banners);
        }
    }

    void OnFreeCoinsButtonPressed(tk2dUIItem obj)
    {
        // Offline taps show the no-internet info window. Online taps log the click and set
        // videoResult to Coins before opening the Ad window.
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            SendOnFreeCoinsPressedData();
            UserDataHolder.videoResult = AdRewardResults.Coins;
            AppController.GetInstance().WindowsController.ShowWindow(WindowType.Ad);                    
        }
        else
        {
            InfoWindow window = AppController.GetInstance().WindowsController.ShowWindow(WindowType.Info) as InfoWindow;
            window.Init(LangElement.NoInternetHeader, LangElement.NoInternetMessage);
        }
    }

    void OnAdRewardToken()
    {
        RewardWindow window = AppController.GetInstance().WindowsController.ShowWindow(WindowType.Reward) as RewardWindow;
        // Each reward token raised by AdHelper opens a Reward window for Constants.AD_REWARD.
        window.Init(new RewardData(Constants.AD_REWARD), null);
    }

    void SendCrossPromoData(bool clickPlay, string ProjectSlug)
    {
        // An empty slug sends nothing.
        if (ProjectSlug == string.Empty)
        {
            return;
        }
        AppController appController = AppController.GetInstance();

        AnalyticsEvent nInterfaceEvent = new AnalyticsEvent();
        nInterfaceEvent.event_name = "app cross promo";
        nInterfaceEvent.event_id = "10.1";
        nInterfaceEvent.event_category = "screen view";
        // A play click replaces both the category and the id of the screen-view event.
        if (clickPlay)
        {
            nInterfaceEvent.event_category = "open app";
            nInterfaceEvent.event_id = "10.2";
        }
        // The label is the slug, a dash and the platform; for example, "abc" on Android gives
        // "abc-Android". Other platforms keep the trailing dash with no platform name.
        nInterfaceEvent.event_label = ProjectSlug + "-";
        if (Application.platform == RuntimePlatform.Android)
        {
            nInterfaceEvent.event_label += "Android";
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            nInterfaceEvent.event_label += "iOS";
        }
        nInterfaceEvent.screen = "app cross promo";
        appController.AnalyticsSender.SendEvent(nInterfaceEvent);
    }

    void RefreshOfferButton()
    {
    }

    void OfferButton_OnButtonPressed()
    {
        ShowActionsWindows(false);
    }

    /// <summary>
    /// freeWill is true for a tap on the invite button and false for the idle popup from
    /// ShowInviteWindowUpdate; only the label differs.
    /// </summary>
    private void SendShowInviteData(bool freeWill)
    {
        AnalyticsSender analyticsSender = AppController.GetAnalyticsSender();

        AnalyticsEvent nInterfaceEvent = new AnalyticsEvent();

        nInterfaceEvent.event_id = "8.1";
        nInterfaceEvent.event_name = "invite";
        nInterfaceEvent.event_category = "screen view";
        
        if (freeWill)
        {
            nInterfaceEvent.event_label = "add friend click";
        }
        else
        {
            nInterfaceEvent.event_label = "popup screen";
        }
        nInterfaceEvent.screen = "invite friends";
        analyticsSender.SendEvent(nInterfaceEvent);
    }

    /// <summary>
    /// fromStart is true only for the check made in Start. It selects both the event id and the
    /// label, and event_count carries the current ad session count.
    /// </summary>
    private void SendAdButtonAppearData(bool fromStart)
    {
        AnalyticsSender analyticsSender = AppController.GetAnalyticsSender();

        AnalyticsEvent analyticsEvent = new AnalyticsEvent();

        if (fromStart)
        {
            analyticsEvent.event_id = "10.30";
        }
        else
        {
            analyticsEvent.event_id = "10.31";
        }
        analyticsEvent.event_name = "paid ad";
        analyticsEvent.event_category = "interface";
        if (fromStart)
        {
            analyticsEvent.event_label = "show new button";
        }
        else
        {
            analyticsEvent.event_label = "show button";
        }
        analyticsEvent.event_count = AdHelper.AdSessions();
        analyticsEvent.screen = "location";
        analyticsSender.SendEvent(analyticsEvent);
    }

    /// <summary>
    /// Logged before the Ad window opens, with the same ad session count used by
    /// SendAdButtonAppearData.
    /// </summary>
    private void SendOnFreeCoinsPressedData()
    {
        AnalyticsSender analyticsSender = AppController.GetAnalyticsSender();

        AnalyticsEvent analyticsEvent = new AnalyticsEvent();

        analyticsEvent.event_id = "10.32";
        analyticsEvent.event_name = "paid ad";
        analyticsEvent.event_category = "sceen view";
        analyticsEvent.event_label = "click from map";
        analyticsEvent.event_count = AdHelper.AdSessions();
        analyticsEvent.screen = "paid ad screen";
        analyticsSender.SendEvent(analyticsEvent);
    }

    /// <summary>
    /// Sent when IncreaseSeason reaches the season limit; value4 carries the displayed season
    /// index.
    /// </summary>
    private void SendComingSoonData()
    {
        AnalyticsSender analyticsSender = AppController.GetAnalyticsSender();

        AnalyticsEvent analyticsEvent = new AnalyticsEvent();

        analyticsEvent.event_id = "10.40";
        analyticsEvent.event_name = "new episode soon";
        analyticsEvent.event_category = "sceen view";
        analyticsEvent.value4 = _seasonIndex;
        analyticsEvent.screen = "not level";
        analyticsSender.SendEvent(analyticsEvent);
    }
}
