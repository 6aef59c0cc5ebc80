/*
 * Pre-level window that, on Start, reads the current season and level from AppController, asks for
 * friends' scores, fills the mini top, header, score and stars, and sends a screen-view analytics
 * event. The play button starts the battle when lives remain, and otherwise opens the buy-lives
 * window in place of this one. The shared fields it fills and the refresh helpers come from
 * BaseLevelWindow.
 */
using UnityEngine;

public class LevelStartWindow : BaseLevelWindow
{
    [SerializeField]
    private tk2dUIItem playButton;

    public GameObject[] windowTexts;

    private void Start()
    {
        _season = AppController.GetInstance().currentSeason;
        _level = AppController.GetInstance().currentLevel;
        // The score request goes out before RefreshMiniTop, which draws whatever data is already
        // there.
        _socialWorker.GetFriendsScore(_season, _level);
        RefreshMiniTop();
        RefreshTexts();
        RefreshStarsGraphics(UserDataHolder.GetStarsForLevel(_season, _level));
        SendShowWindowAnalytics();

    }

    private void RefreshTexts()
    {
        string header = LangManager.GetText(LangElement.victoryDialogTitleStart);
        // The localized header is a format string; GetCurrentReadableLevelNumber fills its first
        // slot.
        _headerTextMesh.Text = string.Format(header, AppController.GetInstance().GetCurrentReadableLevelNumber());
        _headerTextMesh.Commit();

        scoreText.Text = UserDataHolder.GetScoreForLevel(_season, _level).ToString();
        scoreText.Commit();

        foreach (GameObject go in windowTexts)
        {
            go.GetComponent<TextMeshController>().ChangeFontOfText();
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        playButton.OnClickUIItem += OnPlayButtonPressed;
        
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        playButton.OnClickUIItem -= OnPlayButtonPressed;
    }

    private void SendShowWindowAnalytics()
    {
        AppController appController = AppController.GetInstance();
        AnalyticsEvent analEvent = new AnalyticsEvent();
        analEvent.event_name = "level choose";
        analEvent.event_category = "screen view";
        analEvent.event_id = "2.1";
        // The attempt counter is read before the battle starts, so +1 reports this choice as the
        // next attempt.
        analEvent.event_count = UserDataHolder.GetLevelAttempt(appController.currentSeason, appController.currentLevel) + 1; // кол-во раз, когда выбрали данный уровень
        analEvent.value2 = UserDataHolder.GetStarsForLevel(appController.currentSeason, appController.currentLevel); // сколько звезд за уровень
        analEvent.value5 = appController.currentSeason + 1; // номер сезона
        analEvent.screen = "level start";
        AppController.GetAnalyticsSender().SendEvent(analEvent);
    }

    private void OnPlayButtonPressed(tk2dUIItem obj)
    {
        // Analytics are sent only when the battle starts; with no lives the buy-lives window is
        // opened before this one closes.
        if (UserDataHolder.GetLives() > 0)
        {
            AppController.GetInstance().StartBattle();
            SendPlayButtonAnalytics();
        }
        else
        {
            _windowsController.ShowWindow(WindowType.BuyLives);
            this.OnWindowClose();
        }
    }

    private void SendPlayButtonAnalytics()
    {
        AppController appController = AppController.GetInstance();
        AnalyticsEvent analEvent = new AnalyticsEvent();
        // Whether the level was played before picks the event: first plays send 2.2 with a count
        // of 1, replays send 2.3 with the attempt count and whether the level is already passed.
        if (!UserDataHolder.IsLevelPlayedBefore(appController.currentSeason, appController.currentLevel))
        {
            analEvent.event_name = "new game";
            analEvent.event_category = "click start game";
            analEvent.screen = "level start";
            analEvent.event_id = "2.2";
            analEvent.event_count = 1;
            analEvent.value5 = appController.currentSeason + 1;
        }
        else
        {
            analEvent.event_name = "replay game";
            analEvent.event_category = "click start game";
            analEvent.event_label = "replay from map";
            analEvent.screen = "level start";
            analEvent.event_id = "2.3";
            analEvent.event_count = UserDataHolder.GetLevelAttempt(appController.currentSeason, appController.currentLevel) + 1; //attempt counter
            analEvent.value2 = UserDataHolder.IsLevelPassed(appController.currentSeason, appController.currentLevel) ? 1 : 0; // 1 - уровень пройден ранее, 0 - не пройден ранее
            analEvent.value5 = appController.currentSeason + 1;
        }
        analEvent.level = AppController.GetInstance().GetCurrentReadableLevelNumber();
        appController.AnalyticsSender.SendEvent(analEvent);
        
    }

	/// <summary>
	/// Closes only this window without opening another.
	/// </summary>
	protected override void OnCloseButtonPressed (tk2dUIItem obj)
	{
		this.OnWindowClose();
	}
}
