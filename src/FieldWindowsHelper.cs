/*
 * Drives the end-of-level UI. On victory, six steps are queued and started, and each step either
 * shows its window with ShowNextWindow as the close callback or calls ShowNextWindow at once.
 * Windows therefore appear one at a time, in order, and the map loads when the queue runs empty.
 * On a loss, one window is shown whose callback chooses between the game scene and the map. Both
 * paths can show a cross-promo banner once, and Init must have run before any of this.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class FieldWindowsHelper : MonoBehaviour {

    /// <summary>
    /// This is stored before the steps are queued, because each step reads it later when it runs.
    /// </summary>
    public EndBattleResult _endBattleResult;

    private WindowsSequenceHolder _holder;
    private WindowsController _windowsController;
    private bool _isGameNextScene;
    private SocialWorker _socialWorker;
    private int _level;
    private int _season;
    private CrossPromo crossPromoLoader;
    /// <summary>
    /// True after a win and false after a loss. SendCrossPromoData reads it later, when the banner
    /// reports back.
    /// </summary>
    private bool crosspromoStatisticWinOrLoose = false;

    private void Start() {
        Init();
    }

    private void Init() {
        _windowsController = AppController.GetInstance().WindowsController;
        _holder = new WindowsSequenceHolder();
        _socialWorker = AppController.GetInstance().SocialWorker;
        _level = AppController.GetInstance().currentLevel;
        _season = AppController.GetInstance().currentSeason;
        crossPromoLoader = GameObject.Find("CrossPromoLoader").GetComponent<CrossPromo>();
    }

    public void ShowVictoryWindows(EndBattleResult endBattleResult) {
        UserDataHolder.ResetPricesOfTroubles();
        
        _endBattleResult = endBattleResult;
        // The order of AddItem calls is the display order: champion, treasure, action, win, item
        // found, rate.
        _holder.AddItem(ShowChampionWindow);
        _holder.AddItem(ShowTreasureWindow);
        _holder.AddItem(ShowActionWindow);
        _holder.AddItem(ShowWinWindow);
        _holder.AddItem(ShowItemFoundWindow);
        _holder.AddItem(ShowAppRateWindow);
        // This call runs only the first step. Every later step is started by the previous window's
        // callback.
        ShowNextWindow();

        // The banner shows only while firstCrosspromoSession is false and IsLevelPassed(0, 4)
        // holds. Setting the flag afterwards stops it from showing again while the flag stays
        // true.
        if (!UserDataHolder.firstCrosspromoSession && UserDataHolder.IsLevelPassed(0, 4)) {
            crosspromoStatisticWinOrLoose = true;
            SelectAndShowCrossPromo();
            UserDataHolder.firstCrosspromoSession = true;
        }
    }

    private void ShowAppRateWindow() {
        if (UserDataHolder.IsCanShowRateWindow()) {
            var rateWindow = AppController.GetInstance().WindowsController.ShowWindow<RateWindow>(WindowType.Rate);
            rateWindow.Init(ShowNextWindow);
        }
        else {
            ShowNextWindow();
        }
    }

    public void ShowLooseWindows() {
        UserDataHolder.ResetPricesOfTroubles();

        var looseWindow = _windowsController.ShowWindow<LooseWindow>(WindowType.LooseLevel);
        // The window passes a bool to FinalLoad: true reloads the game scene and false loads the
        // map.
        looseWindow.AddCallback(FinalLoad);
        if (!UserDataHolder.firstCrosspromoSession && UserDataHolder.IsLevelPassed(0, 4)) {
            crosspromoStatisticWinOrLoose = false;
            SelectAndShowCrossPromo();
            UserDataHolder.firstCrosspromoSession = true;
        }

    }

    private bool SelectAndShowCrossPromo() {
        if (crossPromoLoader != null) {
             crossPromoLoader.ShowCachedBanner(SendCrossPromoData);
        }
        else {
            Debug.Log("CrossPromoLoader is no finded");
        }

        // The return value is always false.
        return false;
    }

    void SendCrossPromoData(bool clickPlay, string ProjectSlug) {
        // An empty slug sends no event.
        if(ProjectSlug == string.Empty) { return; }
          AppController app = AppController.GetInstance();
        AnalyticsEvent analyticsEvent = new AnalyticsEvent();
        analyticsEvent.event_name = "app cross promo";
        analyticsEvent.event_id = "10.1";
        analyticsEvent.event_category = "screen view";
        if(clickPlay) {
            analyticsEvent.event_category = "open app";
            analyticsEvent.event_id = "10.2";
        }
        analyticsEvent.event_label = ProjectSlug+"-";
        // The label is the slug, a dash and the platform, for example "slug-Android". On any other
        // platform the label ends with the dash.
        if(Application.platform == RuntimePlatform.Android)
            analyticsEvent.event_label += "Android";
        else if(Application.platform == RuntimePlatform.IPhonePlayer)
            analyticsEvent.event_label += "iOS";

        if(crosspromoStatisticWinOrLoose)
            analyticsEvent.screen = "win first level session";
        else
            analyticsEvent.screen = "loose first level session";
       
        app.AnalyticsSender.SendEvent(analyticsEvent);
    }

    public void ShowEndMovesWindow(int stepsPrice, Action<EndMovesWindowResut> callback)
    {
        // Looking up the clone by name keeps a second end-moves window from opening while one
        // already exists.
        GameObject endMovesWindow = GameObject.Find("EndMovesWindow(Clone)");
        if (endMovesWindow == null)
        {
            EndMovesWindow window = _windowsController.ShowWindow<EndMovesWindow>(WindowType.EndMoves);
            window.Init(LooseReason.Steps, stepsPrice, callback);
        }
    }

    private void ShowNextWindow() {
        var window = _holder.GetNextItem();
        if (window != null) {
            window();
        }
        else {
            // When the queue is empty, the map is loaded rather than the game scene.
            FinalLoad(false);
        }

    }

    public void ShowExitLevelWindow()
    {
        ExitWindow exitWindow = _windowsController.ShowWindow<ExitWindow>(WindowType.LevelExit);
        exitWindow.Init(delegate(bool exitConfirm)
        {
            if (exitConfirm)
            {
                // This makes SendPlayButtonAnalytics label a later replay as "replay after level
                // exit".
                UserDataHolder.statisticsPlayerReplay = true;
                ShowLooseWindows();
            }
        });
    }


    private void ShowChampionWindow() {
        if (_endBattleResult.IsChampion) {
            var worker = AppController.GetInstance().SocialWorker;
            var playerSocialProfile = worker.GetCurrentSocialProfile();

            var playerData = new MiniTopPersonData() {
                Id = playerSocialProfile.Uid,
                Name = playerSocialProfile.Name,
                PictureUrl = playerSocialProfile.PictureUrl,
                Score = _endBattleResult.levelWinData.Points
            };

            // Friends' scores come from the cache for the season and level captured in Init.
            var friendsScore = _socialWorker.GetCachedFriendsScore(_season, _level);
            var friendsData = friendsScore.GetMiniTopPersonData().ToArray();

            var window = _windowsController.ShowWindow<ChampionWindow>(WindowType.Champion);
            window.Init(ShowNextWindow, playerData, friendsData);

        }
        else {
            ShowNextWindow();
        }
    }

    private void ShowTreasureWindow() {
        int openedBag = _endBattleResult.GetOpenedBagIndex();
        // Both checks must pass. A negative bag index skips the window even if a bag is reported
        // open.
        if (_endBattleResult.IsAnyBagOpened() && openedBag >= 0 ) {
            var window = _windowsController.ShowWindow<TreasureWindow>(WindowType.Treasure);
            window.Init(ShowNextWindow, openedBag);
        }
        else {
            ShowNextWindow();
        }
    }

    private void ShowItemFoundWindow() {
        if (_endBattleResult.ItemInCollection) {
            var window = _windowsController.ShowWindow<ItemFoundWindow>(WindowType.ItemFound);
            window.Init(_endBattleResult.levelWinData.Season);
            window.AddCallback(ShowNextWindow);
        }
        else {
            ShowNextWindow();
        }
    }


    private void ShowActionWindow()
    {
        // This step shows nothing and passes straight on.
        ShowNextWindow();
    }

    private void ShowWinWindow() {
        var window = _windowsController.ShowWindow<WinLevelWindow>(WindowType.WinLevel);
        window.Init(_endBattleResult);
        // The window's result is ignored, and the sequence always continues.
        window.AddCallback(result => {
            ShowNextWindow();
        });

    }

    private void FinalLoad(bool isGameNextScene) {
        if (isGameNextScene) {
            LoadGame();
        }
        else {
            LoadMap();
        }
    }

    private void LoadMap() {
        AppController.GetInstance().LoadSceneAsync("map");
    }

    private void LoadGame() {
		// Analytics are sent first, so the attempt count and passed state are read as they were
		// before StartBattle runs.
		SendPlayButtonAnalytics();
        UserDataHolder.StartBattle();
        AdHelper.ReportSessionStarted();
        AppController.GetInstance().LoadSceneAsync("game");
    }

	private void SendPlayButtonAnalytics() {
		AppController app = AppController.GetInstance();
		// The first play of a level sends no replay event.
		if (!UserDataHolder.IsLevelPlayedBefore(app.currentSeason, app.currentLevel)) {
			return;
		}
		AnalyticsEvent analyticsEvent = new AnalyticsEvent ();
		analyticsEvent.event_name = "replay game";
		analyticsEvent.event_category = "click start game";
		if (UserDataHolder.statisticsPlayerReplay) {
			analyticsEvent.event_label = "replay after level exit";
		} else {
			analyticsEvent.event_label = "replay after lose game";
		}
		analyticsEvent.screen = "level start";
		analyticsEvent.event_id = "2.3";
		// The count is the stored attempts plus one, so 2 stored attempts gives 3. value5 is the
		// season plus one, so season 0 is sent as 1.
		analyticsEvent.event_count = UserDataHolder.GetLevelAttempt(app.currentSeason, app.currentLevel) + 1;
		analyticsEvent.value2 = UserDataHolder.IsLevelPassed(app.currentSeason,app.currentLevel)?1:0;
	analyticsEvent.value5 = (app.currentSeason + 1);
		analyticsEvent.level = AppController.GetInstance().GetCurrentReadableLevelNumber ();
		app.AnalyticsSender.SendEvent (analyticsEvent);
	}
}
