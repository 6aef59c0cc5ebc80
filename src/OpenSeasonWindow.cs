/*
 * Window that offers to unlock a season. Init must run first to store the season and a result
 * callback; season 1 opens without cost, while other seasons show a price and report a view event.
 * The action button opens the season when the coin check passes and otherwise opens the bank
 * window. Closing by either button reports true or false through the callback after the window
 * closes.
 */
using System;

public class OpenSeasonWindow : BaseWindow
{
	public tk2dUIItem CloseButton;
	public tk2dUIItem ActionButton;
	public TextMeshController MessageText;
	public UnityEngine.GameObject CostGroup;

	public UnityEngine.GameObject[] windowTexts;

	private int _season;
	private Action<bool> _callback;

	public void Init(int seasonToOpen, Action<bool> callback)
	{
		_callback = callback;
		_season = seasonToOpen;

		// Season 1 hides the cost group and sends no view event; any other season shows the cost.
		if (_season == 1)
		{
			MessageText.Text = LangManager.GetText(LangElement.horse_feed_text_1);
			MessageText.Commit();
			CostGroup.SetActive(false);
		}
		else
		{
			MessageText.Text = LangManager.GetText(LangElement.horse_feed_text_2);
			MessageText.Commit();
			CostGroup.SetActive(true);
			SendStartData(seasonToOpen);
		}
	}

	private void Start()
	{
		foreach (UnityEngine.GameObject go in windowTexts)
		{
			go.GetComponent<TextMeshController>().ChangeFontOfText();
		}
	}

	private void SendStartData(int season)
	{
		AppController appController = AppController.GetInstance();
		AnalyticsEvent analyticsEvent = new AnalyticsEvent();
		
		analyticsEvent.event_name = "open episode";
		analyticsEvent.event_category = "screen view";
		analyticsEvent.screen = "season unlock";
		analyticsEvent.event_id = "7.6";

		analyticsEvent.value4 = season;
		analyticsEvent.value2 = Constants.SEASON_PRICE;

		appController.AnalyticsSender.IncreaseViralId();
		appController.AnalyticsSender.SendEvent(analyticsEvent);
	}

	private void OnEnable()
	{
		CloseButton.OnClickUIItem += OnCloseButtonPressed;
		ActionButton.OnClickUIItem += OnActionButtonPressed;
	}

	private void OnDisable()
	{
		CloseButton.OnClickUIItem -= OnCloseButtonPressed;
		ActionButton.OnClickUIItem -= OnActionButtonPressed;
	}

	private void OnCloseButtonPressed(tk2dUIItem obj)
	{
		CloseWindow(false);
	}

	private void OnActionButtonPressed(tk2dUIItem obj)
	{
		if (_season == 1)
		{
			UserDataHolder.OpenSeason(_season);
			CloseWindow(true);
		}
		else
		{
			// A paid season opens only when CheckCoins(1000) passes; the map's pay wall flag is
			// cleared first, and the purchase event is sent before the window closes.
			if (UserDataHolder.CheckCoins(1000))
			{
				MapGUIController.mustShowPayWall = false;
				UserDataHolder.OpenSeason(_season);
				SendPurchaseData(_season);
				CloseWindow(true);
			}
			else
			{
				// When coins are short this window stays open behind the bank window, which is
				// tagged with the season reason and price.
				AnalyticsSender.Reason = TransactionReason.Season;
				BankWindow bankWindow = _windowsController.ShowWindow(WindowType.Bank) as BankWindow;
				bankWindow.SetReason(BankWindowReason.Season);
				bankWindow.SendNotEnoughCoinsAnalytics(Constants.SEASON_PRICE);
			}
		}
	}

	private void SendPurchaseData(int season)
	{
		AppController appController = AppController.GetInstance();
		AnalyticsEvent analyticsEvent = new AnalyticsEvent();
		
		analyticsEvent.event_name = "open episode";
		analyticsEvent.event_category = "purchase";
		analyticsEvent.screen = "season unlock";
		analyticsEvent.event_id = "7.7";
		// The event takes the current transaction id, then the counter advances, so the next
		// purchase event gets the next id.
		analyticsEvent.event_count = appController.AnalyticsSender.GetInnerTransactionId();
		appController.AnalyticsSender.IncreaseInnerTransactionId();

		analyticsEvent.value4 = season;
		analyticsEvent.value2 = Constants.SEASON_PRICE;

		analyticsEvent.coin_operations = Constants.SEASON_PRICE;

		appController.AnalyticsSender.IncreaseViralId();
		appController.AnalyticsSender.SendEvent(analyticsEvent);
	}

	private void CloseWindow(bool result)
	{
		OnWindowClose();
		// The callback is optional; the window closes first either way.
		if (_callback != null)
		{
			_callback(result);
		}
	}
}
