/*
 * Runs the out-of-lives window, which Init must set up for a given reason. Init reads the life
 * count and the social network to enable the coin restore and free-life buttons, sends a view
 * event matched to the reason, and may show a cached cross-promo banner. Button handlers are
 * attached in OnEnable and detached in OnDisable. Restore spends coins only when Init found zero
 * lives, and otherwise opens the bank window. The free button tries a rewarded video first, then a
 * friend request window, then a social login. The analytics helpers fill an AnalyticsEvent and
 * send it through AnalyticsSender.
 */
using UnityEngine;

public class BuyLivesWindow : BaseWindow
{
	public tk2dUIItem CloseButton;
	public BaseBuyLiveButton RestoreButton;
	public BaseBuyLiveButton FreeButton;

	/// <summary>
	/// A snapshot taken in Init. OnRestoreButtonPressed reads this value instead of re-reading the
	/// life count, so a press acts only if lives were zero when the window was set up.
	/// </summary>
	private bool _hasLivesLeft;

	/// <summary>
	/// Kept so the restore and unlimited analytics can label events and set AnalyticsSender.Reason
	/// by the entry point that opened the window.
	/// </summary>
	private BuyLivesReason _reason;

	private SocialWorker _sw;

	private CrossPromo crossPromoLoader;

	/// <summary>
	/// Every entry needs a TextMeshController component, because Start calls GetComponent on each
	/// one and uses the result directly.
	/// </summary>
	public GameObject[] windowTexts;

	public void Init(BuyLivesReason reason)
	{
		_reason = reason;
		_hasLivesLeft = UserDataHolder.GetLives() > 0;
		_sw = AppController.GetInstance().SocialWorker;
		// Both conditions must hold. For example, a player at MAX_LIVES gets a disabled free
		// button even when a live request could still be sent.
		bool isFreeButtonEnabled = ViralController.IsCanSendLiveRequest() && UserDataHolder.GetLives() < Constants.MAX_LIVES;
		// The OK network disables the free button whatever the other checks returned.
		if (_sw.GetCurrentType() == SocialNetworkType.OK)
		{
			isFreeButtonEnabled = false;
		}
		// Restore is enabled only at zero lives: 0 lives gives Init(true), while 2 lives gives
		// Init(false).
		if (_hasLivesLeft)
		{
			RestoreButton.Init(false);
		}
		else
		{
			RestoreButton.Init(true);
		}
		FreeButton.Init(isFreeButtonEnabled);
		// Only these three reasons send a view event; any other reason value sends none.
		switch (reason)
		{
		case BuyLivesReason.Store:
			SendOpenStoreClickPlusData();
			break;
		case BuyLivesReason.Map:
			SendBlockMapData();
			break;
		case BuyLivesReason.Retry:
			SendBlockReplayData();
			break;
		}
		// This needs a scene object named CrossPromoLoader. The null check in
		// SelectAndShowCrossPromo only covers an object that exists but has no CrossPromo
		// component.
		crossPromoLoader = GameObject.Find("CrossPromoLoader").GetComponent<CrossPromo>();
		if (UserDataHolder.IsLevelPassed(0, 4))
		{
			SelectAndShowCrossPromo();
		}
	}

	private bool SelectAndShowCrossPromo()
	{
		if (crossPromoLoader != null)
		{
			// The banner calls SendCrossPromoData back with whether play was clicked and the
			// project slug.
			crossPromoLoader.ShowCachedBanner(SendCrossPromoData);
		}
		else
		{
			Debug.Log("CrossPromoLoader is no finded");
		}
		return false;
	}

	private void SendCrossPromoData(bool clickPlay, string ProjectSlug)
	{
		// An empty slug sends nothing. A null slug still passes this check.
		if (ProjectSlug != string.Empty)
		{
			AppController app = AppController.GetInstance();
			AnalyticsEvent analyticsEvent = new AnalyticsEvent();
			analyticsEvent.event_name = "app cross promo";
			analyticsEvent.event_id = "10.1";
			analyticsEvent.event_category = "screen view";
			// A click replaces the default view category and id with the open-app values.
			if (clickPlay)
			{
				analyticsEvent.event_category = "open app";
				analyticsEvent.event_id = "10.2";
			}
			// The label is the slug, a dash, then the platform. For example, slug "game" on
			// Android gives "game-Android"; on any other platform it ends with the bare dash.
			analyticsEvent.event_label = ProjectSlug + "-";
			if (Application.platform == RuntimePlatform.Android)
			{
				analyticsEvent.event_label += "Android";
			}
			else if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				analyticsEvent.event_label += "iOS";
			}
			analyticsEvent.screen = "end attempts";
			app.AnalyticsSender.SendEvent(analyticsEvent);
		}
	}

	private void Start()
	{
		foreach (GameObject windowText in windowTexts)
		{
			windowText.GetComponent<TextMeshController>().ChangeFontOfText();
		}
	}

	private void OnEnable()
	{
		// Subscribing here and unsubscribing in OnDisable keeps handlers from stacking when the
		// window is shown again.
		CloseButton.OnClickUIItem += OnCloseButtonClick;
		RestoreButton.OnButtonPressed += OnRestoreButtonPressed;
		FreeButton.OnButtonPressed += FreeButton_OnClickUIItem;
	}

	private void OnDisable()
	{
		CloseButton.OnClickUIItem -= OnCloseButtonClick;
		RestoreButton.OnButtonPressed -= OnRestoreButtonPressed;
		FreeButton.OnButtonPressed -= FreeButton_OnClickUIItem;
	}

	private void OnCloseButtonClick(tk2dUIItem obj)
	{
		OnWindowClose();
	}

	private void OnRestoreButtonPressed()
	{
		// If lives were left at Init, the press does nothing.
		if (!_hasLivesLeft)
		{
			if (UserDataHolder.GetCoins() >= Constants.LIVES_PRICE)
			{
				// The analytics event goes out before RestoreLives, so its timer field is read
				// before the lives change.
				SendRestoreLivesAnalytics(Constants.MAX_LIVES);
				UserDataHolder.RestoreLives();
				OnWindowClose();
				return;
			}
			// Without enough coins this window stays open, and the bank window opens with the
			// Lives transaction reason and a not-enough-coins event.
			AnalyticsSender.Reason = TransactionReason.Lives;
			BankWindow bankWindow = _windowsController.ShowWindow(WindowType.Bank) as BankWindow;
			bankWindow.SetReason(BankWindowReason.Attempts);
			bankWindow.SendNotEnoughCoinsAnalytics(Constants.LIVES_PRICE);
		}
	}

	private void FreeButton_OnClickUIItem()
	{
		// The checks run in a fixed order: no connection shows an info window; an available video
		// closes this window and opens the ad window; otherwise the social network decides what
		// happens.
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			InfoWindow infoWindow = AppController.GetInstance().WindowsController.ShowWindow(WindowType.Info) as InfoWindow;
			infoWindow.Init(LangElement.NoInternetHeader, LangElement.NoInternetMessage);
		}
		else if (UserDataHolder.CanShowVideoForLife())
		{
			OnWindowClose();
			// Tags the pending ad reward as lives before the ad window is shown.
			UserDataHolder.videoResult = AdRewardResults.Lives;
			AppController.GetInstance().WindowsController.ShowWindow(WindowType.Ad);
		}
		else
		{
			// Facebook and VK open a request window, None starts a login, and any other network
			// type does nothing.
			switch (AppController.GetInstance().SocialWorker.GetCurrentType())
			{
			case SocialNetworkType.Facebook:
			case SocialNetworkType.VK:
			{
				InviteWindow inviteWindow = _windowsController.ShowWindow(WindowType.InviteFriends) as InviteWindow;
				inviteWindow.Init(OnRequestWindowClosed, InviteWindowMode.Request);
				break;
			}
			case SocialNetworkType.None:
				_sw.LoginAnyPlace();
				break;
			}
		}
	}

	private void OnRequestWindowClosed(bool result)
	{
		Debug.Log("on window request closed");
		// On success this grants a single life, records the request, sends analytics and closes
		// the window; on failure the window stays open.
		if (result)
		{
			UserDataHolder.RestoreLive();
			ViralController.ReportLiveRequestSended();
			SendLiveRequestData();
			OnWindowClose();
		}
	}

	private void SendOpenStoreClickPlusData()
	{
		AnalyticsSender analyticsSender = AppController.GetAnalyticsSender();
		AnalyticsEvent analyticsEvent = new AnalyticsEvent();
		analyticsEvent.event_name = "view attempt store";
		analyticsEvent.event_category = "screen view";
		analyticsEvent.event_label = "open store click";
		analyticsEvent.event_id = "5.1";
		analyticsEvent.value2 = GetTimeToRestoreNextAttempt();
		analyticsEvent.value6 = ((!UserDataHolder.CanShowVideoForLife()) ? 0 : 1);
		analyticsEvent.screen = "attempt store";
		analyticsSender.SendEvent(analyticsEvent);
	}

	private void SendLiveRequestData()
	{
		AppController app = AppController.GetInstance();
		AnalyticsSender analyticsSender = AppController.GetAnalyticsSender();
		AnalyticsEvent analyticsEvent = new AnalyticsEvent();
		analyticsEvent.event_id = "5.5";
		analyticsEvent.event_name = "restore attempt";
		analyticsEvent.event_category = "notification";
		// Reads the viral id before incrementing it, so this event gets the current id and the
		// next event gets id + 1.
		analyticsEvent.event_count = app.AnalyticsSender.GetViralId();
		app.AnalyticsSender.IncreaseViralId();
		analyticsEvent.value2 = GetTimeToRestoreNextAttempt();
		analyticsEvent.value3 = 1;
		analyticsEvent.screen = "attempt store";
		analyticsSender.SendEvent(analyticsEvent);
	}

	/// <summary>
	/// Gives the seconds left until the next life, or 0 at full lives. For example, with
	/// LIVE_RESTORE_TIME 1800 and a timer of 1799.6 it returns RoundToInt(0.4) = 0.
	/// </summary>
	private int GetTimeToRestoreNextAttempt()
	{
		if (UserDataHolder.GetLives() < Constants.MAX_LIVES)
		{
			return Mathf.RoundToInt(Constants.LIVE_RESTORE_TIME - UserDataHolder.GetTimer());
		}
		return 0;
	}

	private void SendBlockReplayData()
	{
		AnalyticsSender analyticsSender = AppController.GetAnalyticsSender();
		AnalyticsEvent analyticsEvent = new AnalyticsEvent();
		analyticsEvent.event_name = "view attempt store";
		analyticsEvent.event_category = "screen view";
		analyticsEvent.event_label = "block retry level";
		analyticsEvent.event_id = "5.2";
		analyticsEvent.screen = "attempt store";
		analyticsEvent.value6 = ((!UserDataHolder.CanShowVideoForLife()) ? 0 : 1);
		analyticsEvent.value2 = GetTimeToRestoreNextAttempt();
		analyticsSender.SendEvent(analyticsEvent);
	}

	private void SendBlockMapData()
	{
		AnalyticsSender analyticsSender = AppController.GetAnalyticsSender();
		AnalyticsEvent analyticsEvent = new AnalyticsEvent();
		analyticsEvent.event_name = "view attempt store";
		analyticsEvent.event_category = "screen view";
		analyticsEvent.event_label = "block start from map";
		analyticsEvent.event_id = "5.3";
		analyticsEvent.value6 = ((!UserDataHolder.CanShowVideoForLife()) ? 0 : 1);
		analyticsEvent.value2 = GetTimeToRestoreNextAttempt();
		analyticsEvent.screen = "attempt store";
		analyticsSender.SendEvent(analyticsEvent);
	}

	private void SendUnlimitedAnalytics()
	{
		AppController app = AppController.GetInstance();
		AnalyticsEvent analyticsEvent = new AnalyticsEvent();
		analyticsEvent.event_name = "click buy";
		analyticsEvent.event_category = "transaction";
		analyticsEvent.screen = "attempt store";
		analyticsEvent.event_id = "6.7";
		switch (_reason)
		{
		case BuyLivesReason.Map:
			analyticsEvent.event_label = "get attempts unlim - block start from map";
			AnalyticsSender.Reason = TransactionReason.UnlimitedMap;
			break;
		case BuyLivesReason.Retry:
			analyticsEvent.event_label = "get attempts unlim - block retry level";
			AnalyticsSender.Reason = TransactionReason.UnlimitedRetry;
			break;
		case BuyLivesReason.Store:
			analyticsEvent.event_label = "get attempts unlim - open store click";
			AnalyticsSender.Reason = TransactionReason.UnlimitedStore;
			break;
		}
		// The price is scaled by 100 and truncated, so a default price of 1.5 is recorded as 150.
		analyticsEvent.event_value = (int)(app.PaymentController.GetDefaultPrice(PurchaseType.Unlimited) * 100f);
		// This truncates with a cast instead of RoundToInt and skips the full-lives check in
		// GetTimeToRestoreNextAttempt.
		analyticsEvent.value2 = (int)(Constants.LIVE_RESTORE_TIME - UserDataHolder.GetTimer());
		analyticsEvent.value3 = 3;
		app.AnalyticsSender.SendEvent(analyticsEvent);
	}

	private void SendRestoreLivesAnalytics(int livesRestored)
	{
		AppController app = AppController.GetInstance();
		AnalyticsEvent analyticsEvent = new AnalyticsEvent();
		analyticsEvent.event_name = "restore attempt";
		analyticsEvent.event_category = "purchase";
		analyticsEvent.screen = "attempt store";
		analyticsEvent.event_value = livesRestored;
		analyticsEvent.event_id = "5.4";
		switch (_reason)
		{
		// Every reason sets the Lives transaction reason; only the label differs.
		case BuyLivesReason.Store:
			analyticsEvent.event_label = "buy attempts - open store click";
			AnalyticsSender.Reason = TransactionReason.Lives;
			break;
		case BuyLivesReason.Map:
			analyticsEvent.event_label = "buy attempts - block start from map";
			AnalyticsSender.Reason = TransactionReason.Lives;
			break;
		case BuyLivesReason.Retry:
			analyticsEvent.event_label = "buy attempts - block retry level";
			AnalyticsSender.Reason = TransactionReason.Lives;
			break;
		}
		Debug.Log(AnalyticsSender.Reason);
		analyticsEvent.value2 = (int)(Constants.LIVE_RESTORE_TIME - UserDataHolder.GetTimer());
		// Same read-then-increment pattern as the viral id: each restore event gets its own inner
		// transaction number.
		analyticsEvent.event_count = app.AnalyticsSender.GetInnerTransactionId();
		app.AnalyticsSender.IncreaseInnerTransactionId();
		analyticsEvent.coin_operations = Constants.LIVES_PRICE;
		app.AnalyticsSender.SendEvent(analyticsEvent);
	}
}
