/*
 * Window for a task with two checked conditions, levels and friends, reported by ViralController.
 * Start ticks the matching boxes and sends a view event. When both conditions are met it turns the
 * get button blue; otherwise the button turns grey and its tk2dUIItem component is destroyed. The
 * get button claims the reward, shows it and closes, the invite button opens the invite flow for
 * the current network, and closing runs the optional callback set by AddCallback.
 */
using UnityEngine;
using System;

public class QuestWindow : BaseWindow
{
	public tk2dUIItem CloseButton;
	public GameObject[] Checked;
	public tk2dUIItem InviteButton;
	[SerializeField] tk2dUIItem GetButton;
	[SerializeField] tk2dBaseSprite GetButtonGraphics;
	Action _callback;
	public GameObject[] windowTexts;

	public void AddCallback(Action callback)
	{
		_callback = callback;
	}

	void Start()
	{
		ViralDataModel.ViralQuestData data = ViralController.CheckViralQuest();
		Checked[0].SetActive(data.Levels);
		Checked[1].SetActive(data.Friends);

        SendShowViewData(data);
		if (data.Friends && data.Levels)
		{
			GetButtonGraphics.SetSprite("btnBlue");
		}
		else {
			GetButtonGraphics.SetSprite("btnGrey");
			// Only the tk2dUIItem component is destroyed, so the grey graphics stay visible but no
			// longer take clicks.
			Destroy (GetButton);
		}

		foreach (GameObject go in windowTexts)
		{
			go.GetComponent<TextMeshController>().ChangeFontOfText();
		}
	}

	protected void OnEnable()
	{
		CloseButton.OnClickUIItem += OnButtonClosePressed;
		InviteButton.OnClickUIItem += OnInviteButtonPressed;
		GetButton.OnClickUIItem += GetButton_OnClickUIItem;
	}

	protected void OnDisable()
	{
		CloseButton.OnClickUIItem -= OnButtonClosePressed;
		InviteButton.OnClickUIItem -= OnInviteButtonPressed;
		GetButton.OnClickUIItem -= GetButton_OnClickUIItem;
	}

	void GetButton_OnClickUIItem (tk2dUIItem obj)
	{
        OnQuestRewardToken();
		CloseWindow();
	}

	int GetCompletedTask( ViralDataModel.ViralQuestData data )
	{
		// Counts from 1 and adds one per met condition, giving 1 to 3; e.g. levels met and friends
		// not met gives 2.
		int questCounter = 1;
		if (data.Levels)
			questCounter++;
        if (data.Friends)
			questCounter++;
		return questCounter;
	}

    void SendShowViewData(ViralDataModel.ViralQuestData data)
    {
        AnalyticsSender analyticsSender = AppController.GetAnalyticsSender();
        AnalyticsEvent analyticsEvent = new AnalyticsEvent();
        analyticsEvent.event_id = "10.3";
        analyticsEvent.event_name = "app task";
        analyticsEvent.event_category = "screen view";

		// Same count as GetCompletedTask, sent as the event value.
		int questCounter = 1;
		if (data.Levels)
			questCounter++;
		if (data.Friends)
			questCounter++;

		analyticsEvent.event_value = questCounter;
        analyticsEvent.value5 = 3;
        analyticsEvent.screen = "app task";

        analyticsSender.SendEvent(analyticsEvent);
    }

    void OnInviteButtonPressed(tk2dUIItem obj)
	{
		SocialWorker socialWorker = AppController.GetInstance().SocialWorker;
		// Facebook and OK use the SocialWorker's invite window; VK opens the game's own invite
		// window, told that it came from this task and how many tasks count as done.
		if(socialWorker.GetCurrentType() == SocialNetworkType.Facebook)
		{
			socialWorker.ShowInviteFriendsWindow(InviteWindowMode.Invite);
		}
		if(socialWorker.GetCurrentType() == SocialNetworkType.VK)
		{
			VkInviteWindow vkInviteWindow = AppController.GetInstance().WindowsController.ShowWindow(WindowType.VkInvite) as VkInviteWindow;
			vkInviteWindow.SetIsFromViralQuest(true, GetCompletedTask( ViralController.CheckViralQuest() ));
		}
		if(socialWorker.GetCurrentType() == SocialNetworkType.OK)
		{
			socialWorker.ShowInviteFriendsWindow(InviteWindowMode.Invite);
		}
	}

    void SendViralQuestData()
    {
        AppController aController = AppController.GetInstance();
        AnalyticsEvent analyticsEvent = new AnalyticsEvent();
        analyticsEvent.event_name = "app task";
        analyticsEvent.event_category = "app gift";
        analyticsEvent.event_label = "get coins";
        analyticsEvent.screen = "app task";
        analyticsEvent.event_id = "10.4";
        analyticsEvent.coin_operations = Constants.QUEST_COINS;
        analyticsEvent.value5 = 3;
        analyticsEvent.event_value = 3;
        aController.AnalyticsSender.IncreaseViralId();
        aController.AnalyticsSender.SendEvent(analyticsEvent);
    }

    void OnQuestRewardToken( )
    {

        // Marks the reward as taken in user data and with ViralController before showing
        // Constants.QUEST_COINS in a reward window and sending the gift event.
        UserDataHolder.OnQuestRewardCompleted();

        ViralController.ReportQuestRewardToken( );
        RewardWindow pWin = _windowsController.ShowWindow(WindowType.Reward) as RewardWindow;
        pWin.Init(new RewardData(Constants.QUEST_COINS), null);

        SendViralQuestData();
    }

    protected void OnButtonClosePressed(tk2dUIItem obj)
	{
		CloseWindow();
	}

	void CloseWindow()
	{
		OnWindowClose();
		// The callback is optional and runs only after OnWindowClose.
		if(_callback!=null)
		{
			_callback();
		}
	}
}
