/*
 * Shows the daily gift strip. Init highlights the node for the given day, moves the frame over it
 * and logs a view event. The close and take buttons share one handler, which claims the gift, logs
 * a take event, closes the window, and opens a reward window when a reward is returned. The day
 * index from 0 to 6 decides which Constants amount and label go into each analytics event.
 */
using UnityEngine;

public class EverydayGiftWindow : BaseWindow
{
	public tk2dUIItem CloseButton;
	[SerializeField]
	private tk2dUIItem _takeButton;
	[SerializeField]
	private Transform _frameTransform;
	[SerializeField]
	private float _nodeOffset = 150f;
	[SerializeField]
	private EveryDayGiftNode[] _nodes;
    public GameObject[] windowTexts;

	private int _giftDay;

	public void Init(int day)
	{
		_giftDay = day;

		// Each node is told its index and whether it is today. If the day matches no node, nothing
		// is highlighted and the frame keeps its position.
		for (int i = 0; i < _nodes.Length; i++)
		{
			_nodes[i].Initalize(i, i == day);
			if (i == day)
			{
				_frameTransform.localPosition = new Vector3(_nodeOffset * i, 1.5f, -2);
			}
		}
        foreach (GameObject windowText in windowTexts)
        {
            windowText.GetComponent<TextMeshController>().ChangeFontOfText();
        }
        SendShowViewData(_giftDay);
	}

	private void OnEnable()
	{
		// Both buttons use the same handler, so dismissing with the close button also claims the
		// gift.
		CloseButton.OnClickUIItem += OnCloseButtonPressed;
		_takeButton.OnClickUIItem += OnCloseButtonPressed;
	}

	private void OnDisable()
	{
		CloseButton.OnClickUIItem -= OnCloseButtonPressed;
		_takeButton.OnClickUIItem -= OnCloseButtonPressed;
	}

	private void OnCloseButtonPressed(tk2dUIItem obj)
	{
		// The window closes before any reward window opens. A null reward skips the reward window.
		RewardData reward = UserDataHolder.ConsumeEveryDayGift(_giftDay);
        SendTakeGiftData(_giftDay);
		OnWindowClose();
		if (reward != null)
		{
			RewardWindow rwin = _windowsController.ShowWindow<RewardWindow>(WindowType.Reward);
			rwin.Init(reward, null);
		}
	}

    /// <summary>
    /// Coin days record the amount in coin_operations, the moves day uses event_value, and item
    /// days use item_operations. A day outside 0 to 6 keeps the "get coins" label with no amount.
    /// value4 is the day counted from one, so day 0 is sent as 1.
    /// </summary>
    private void SendTakeGiftData(int giftDay) 
    {
        AppController appController = AppController.GetInstance();
        AnalyticsEvent analyticsEvent = new AnalyticsEvent();
        analyticsEvent.event_name = "app daily bonus";
        analyticsEvent.event_category = "app gift";
        analyticsEvent.event_label = "get coins";
        analyticsEvent.screen = "daily bonus";
        analyticsEvent.event_id = "10.11";
        switch (giftDay)
        {
            case 0:
                analyticsEvent.coin_operations = Constants.DAILY_COINS_1;
                analyticsEvent.event_label = "get coins";
                break;
            case 1:
                analyticsEvent.coin_operations = Constants.DAILY_COINS_2;
                analyticsEvent.event_label = "get coins";
                break;
            case 2:
                analyticsEvent.event_value = Constants.DAILY_STEPS;
                analyticsEvent.event_label = "get moves";
                break;
            case 3:
                analyticsEvent.coin_operations = Constants.DAILY_COINS_3;
                analyticsEvent.event_label = "get coins";
                break;
            case 4:
                analyticsEvent.item_operations = Constants.DAILY_BONUS_SINGLE;
                analyticsEvent.event_label = "get pitchfork";
                break;
            case 5:
                analyticsEvent.coin_operations = Constants.DAILY_COINS_4;
                analyticsEvent.event_label = "get coins";
                break;
            case 6:
                analyticsEvent.item_operations = Constants.DAILY_BONUS_LINE;
                analyticsEvent.event_label = "get plow";
                break;
        }
        analyticsEvent.value4 = _giftDay + 1;
        appController.AnalyticsSender.SendEvent(analyticsEvent);
    }

    /// <summary>
    /// Same day mapping as the take event, but coin amounts go in value3 and items in value5.
    /// event_label is set only inside the switch, so a day outside 0 to 6 sends no label.
    /// </summary>
    private void SendShowViewData(int giftDay) 
    {
        AnalyticsSender analyticsSender = AppController.GetAnalyticsSender();
        AnalyticsEvent analyticsEvent = new AnalyticsEvent();
        analyticsEvent.event_id = "10.10";
        analyticsEvent.event_name = "app daily bonus";
        analyticsEvent.event_category = "screen view";
        analyticsEvent.screen = "daily bonus";
        switch (giftDay)
        {
            case 0:
                analyticsEvent.value3 = Constants.DAILY_COINS_1;
                analyticsEvent.event_label = "get coins";
                break;
            case 1:
                analyticsEvent.value3 = Constants.DAILY_COINS_2;
                analyticsEvent.event_label = "get coins";
                break;
            case 2:
                analyticsEvent.event_value = Constants.DAILY_STEPS;
                analyticsEvent.event_label = "get moves";
                break;
            case 3:
                analyticsEvent.value3 = Constants.DAILY_COINS_3;
                analyticsEvent.event_label = "get coins";
                break;
            case 4:
                analyticsEvent.value5 = Constants.DAILY_BONUS_SINGLE;
                analyticsEvent.event_label = "get pitchfork";
                break;
            case 5:
                analyticsEvent.value3 = Constants.DAILY_COINS_4;
                analyticsEvent.event_label = "get coins";
                break;
            case 6:
                analyticsEvent.value5 = Constants.DAILY_BONUS_LINE;
                analyticsEvent.event_label = "get plow";
                break;
        }
        analyticsEvent.value4 = giftDay + 1;
        analyticsSender.SendEvent(analyticsEvent);
    }
}
