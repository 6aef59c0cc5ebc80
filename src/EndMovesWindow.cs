/*
 * Runs the out-of-moves offer window. Init stores the loss reason, the price and the result
 * callback, and Start reads them to fill in the texts, start the countdown and set up the ask
 * button. Update counts down from SECONDS and closes the window with Canceled when it runs out.
 * The player can also buy moves with coins, go to the bank window, ask friends, log in first, or
 * watch a video ad. Every close goes through CloseWindow, which calls the callback before
 * OnWindowClose. The _LooseFocus flag stops RefreshTimerStatus from restarting the countdown while
 * a login is pending.
 */
using System;
using UnityEngine;

/// <summary>
/// Values handed to the Init callback to say how the window closed.
/// </summary>
public enum EndMovesWindowResut
{
	Canceled,
	Purchase,
	Friends,
	Video
}

public class EndMovesWindow : BaseWindow
{
	/// <summary>
	/// Length of the countdown in seconds. It is also formatted into the first message text and
	/// sent as event_value in the purchase analytics.
	/// </summary>
	private const int SECONDS = 10;

	public tk2dUIItem BackButton;
	public tk2dUIItem BuyButton;
	public TextMeshController[] Message;
	public TextMeshController TimerText;

	/// <summary>
	/// While true, Update does nothing. It is set when the countdown ends, when the timer is
	/// hidden, and before the ad or login flows.
	/// </summary>
	private bool _isTimerStop;
	private Action<EndMovesWindowResut> _callback;
	/// <summary>
	/// _timer adds up frame time toward one second. _counter holds the whole seconds left and is
	/// what TimerText shows.
	/// </summary>
	private float _timer;
	private float _counter;
	private LooseReason _reason;
	public TextMeshController Header;
	public TextMeshController ButtonLabel;
	public GameObject TimerGroup;

	/// <summary>
	/// Coin price taken from Init. The same number is passed to AddMoves after a successful friend
	/// request.
	/// </summary>
	private int _stepsPrice;

    [SerializeField]
    private tk2dUIItem askButton;
    public GameObject Indicator;
    [SerializeField]
    private GUILocalizedText askButtonText;
    public GameObject[] windowTexts;

	/// <summary>
	/// Set while a social login is in progress. While it is set, RefreshTimerStatus will not reset
	/// or restart the countdown.
	/// </summary>
	private bool _LooseFocus;

	public GameObject CloseButton;
	public GameObject ControlGroup;
	public TextMeshController VideoAdText;

	public EndMovesWindow()
	{

	}

	/// <summary>
	/// Init is expected to run before Start, because Start reads _reason and _stepsPrice. Reasons
	/// other than Time and Steps leave FReplayReason unchanged.
	/// </summary>
	public void Init(LooseReason reason, Int32 price, Action<EndMovesWindowResut> callback)
	{
		_callback = callback;
		_reason = reason;
		_stepsPrice = price;
		AppController appControllerInstance = AppController.GetInstance();
		if (_reason == LooseReason.Time)
		{
			appControllerInstance.AnalyticsSender.FReplayReason = FieldReplayReason.TimeEnd;
		}
		if (_reason == LooseReason.Steps)
		{
			appControllerInstance.AnalyticsSender.FReplayReason = FieldReplayReason.MovesEnd;
		}
	}

	/// <summary>
	/// RefreshButtonsOKCase runs first, so the video check after it can turn the ask button back on
	/// with the free-moves text, even where the social checks had hidden it.
	/// </summary>
	private void Start()
	{
		_counter = SECONDS;
		RefreshText();
		RefreshTimer();
        RefreshButtonsOKCase();
        if (_reason == LooseReason.Steps)
        {
            SendViewMoveStoreData();
        }
        else if (_reason == LooseReason.Time)
        {
            SendViewTimeStoreData();
        }

        TaskController taskController = (TaskController)FindObjectOfType(typeof(TaskController));

        if (UserDataHolder.CanShowVideoForMoves() && !taskController.movesByVideoWasAsked && !UserDataHolder.PlayerBoughtAnything())
        {
            askButton.gameObject.SetActive(true);
            VideoAdText.gameObject.GetComponent<GUILocalizedText>().Element = LangElement.Add_three_moves_free;
            VideoAdText.Text = LangManager.GetText(LangElement.Add_three_moves_free);
            VideoAdText.Commit();
        }
	}

    /// <summary>
    /// Offline, the ask button is hidden. When logged in, it shows only for Facebook or VK while
    /// ViralController allows a steps request; OK and None hide it. When not logged in, it is
    /// always shown.
    /// </summary>
    private void RefreshButtonsOKCase()
    {
        if(Application.internetReachability == NetworkReachability.NotReachable)
        {
            askButton.gameObject.SetActive(false);
            return;
        }
             
        if (AppController.GetInstance().SocialWorker.IsLogined())
        {
            switch (AppController.GetInstance().SocialWorker.GetCurrentType())
            {
                case SocialNetworkType.OK:
                    askButton.gameObject.SetActive(false);
                    break;
                case SocialNetworkType.Facebook:
                    if (ViralController.IsCanSendStepsRequest())
                    {
                        askButton.gameObject.SetActive(true);
                        askButtonText.UpdateText(null);
                    }
                    else
                    {
                        askButton.gameObject.SetActive(false);
                    }
                    break;
                case SocialNetworkType.VK:
                    if (ViralController.IsCanSendStepsRequest())
                    {
                        askButton.gameObject.SetActive(true);
                        askButtonText.UpdateText(null);
                    }
                    else
                    {
                        askButton.gameObject.SetActive(false);
                    }
                    break;
                case SocialNetworkType.None:
                    askButton.gameObject.SetActive(false);
                    break;
            }
        }
        else
        {
            askButton.gameObject.SetActive(true);
            askButtonText.UpdateText(null);
        }
    }

	/// <summary>
	/// The header and button label are filled only for LooseReason.Steps; any other reason leaves
	/// them empty. Message needs at least two entries. Message[0] gets SECONDS (10) in its format
	/// slot, and Message[1] gets the price.
	/// </summary>
	private void RefreshText()
	{
		String header = string.Empty;
		String message = string.Empty;
		String btnLabel = string.Empty;

		if (_reason == LooseReason.Steps)
		{
			header = LangManager.GetText(LangElement.movesEndedDialogTitle);
			message = String.Format(LangManager.GetText(LangElement.movesEndedDialogMsg), SECONDS);
			btnLabel = LangManager.GetText(LangElement.btn_addMoves);
		}

		Header.Text = header;
		Header.Commit();
			Message[0].Text = message;
			Message[0].Commit();

		message = String.Format(LangManager.GetText(LangElement.EndMovesWindowMessage2), _stepsPrice);

		Message[1].Text = message;
		Message[1].Commit();

		ButtonLabel.Text = btnLabel;
		ButtonLabel.Commit();
        foreach (GameObject windowText in windowTexts)
        {
            windowText.GetComponent<TextMeshController>().ChangeFontOfText();
        }
	}

	/// <summary>
	/// The float counter prints as a whole number, for example 10 becomes "10", because it only
	/// ever steps down by one from SECONDS.
	/// </summary>
	private void RefreshTimer()
	{
		TimerText.Text = _counter.ToString();
		TimerText.Commit();
	}

	/// <summary>
	/// If a video reward was granted while the window was disabled, it closes with Video and clears
	/// the flag. In that case no handlers are subscribed. Otherwise the countdown restarts unless a
	/// login is pending.
	/// </summary>
	private void OnEnable()
	{
		if (UserDataHolder.movesForVideoObtained == true)
		{
			CloseByVideo();
			UserDataHolder.movesForVideoObtained = false;
		}
		else
		{
			RefreshTimerStatus();
			BackButton.OnClickUIItem += OnBackButtonPressed;
			BuyButton.OnClickUIItem += OnBuyButtonPressed;
            askButton.OnClickUIItem += OnAskButtonPressed;

			// When a logout finishes, LoginForMoves runs and offers the login flow again. Its bool
			// argument is ignored.
			AppController.GetInstance().SocialWorker.OnLogoutFinished += LoginForMoves;	
		}
	}

	/// <summary>
	/// This runs on every disable, including after the video branch subscribed nothing. Removing a
	/// delegate that is not subscribed to a C# event has no effect.
	/// </summary>
	private void OnDisable()
	{
		BackButton.OnClickUIItem -= OnBackButtonPressed;
		BuyButton.OnClickUIItem -= OnBuyButtonPressed;
        askButton.OnClickUIItem -= OnAskButtonPressed;

		AppController.GetInstance().SocialWorker.OnLogoutFinished -= LoginForMoves;
	}

	private void OnBackButtonPressed(tk2dUIItem obj)
	{
		CloseWindow(EndMovesWindowResut.Canceled);
	}

	/// <summary>
	/// With enough coins, it deducts them, turns off the in-level buy-ten-moves button, logs the
	/// purchase by reason and closes with Purchase. Without enough coins, it opens the bank window
	/// with the Moves reason and this window stays open. In both cases the timer stops and is
	/// hidden, so the window cannot time out behind the bank.
	/// </summary>
	private void OnBuyButtonPressed(tk2dUIItem obj)
	{
		if (UserDataHolder.CheckCoins(_stepsPrice))
		{
			UserDataHolder.BuyMoves(_stepsPrice);

			TaskController taskController = (TaskController)FindObjectOfType(typeof(TaskController));
			taskController.TurnOffBuyTenMovesButton();
            if (_reason == LooseReason.Steps) 
            {
                SendBuyTenMovesData();
            }
            else 
            {
			    SendTimePurchaseData();
            }
			CloseWindow(EndMovesWindowResut.Purchase);
		}
		else
		{
			AnalyticsSender.Reason = TransactionReason.Moves;
			BankWindow window = (BankWindow)_windowsController.ShowWindow(WindowType.Bank);
			window.SetReason(BankWindowReason.Moves);
            window.SendNotEnoughCoinsAnalytics(_stepsPrice);
		}
		StopAndHideTimer();
	}

	/// <summary>
	/// The callback runs before OnWindowClose. _callback must have been set by Init, because it is
	/// called without a check.
	/// </summary>
	private void CloseWindow(EndMovesWindowResut result)
	{
		_callback(result);
		OnWindowClose();
	}

	/// <summary>
	/// _timer fills up to at least one second, then resets to 0 and drops the remainder. From 10
	/// the display steps to 9, then 8, down to 0. The next tick after 0 closes the window, about
	/// eleven seconds after a restart.
	/// </summary>
	private void Update()
	{
		if (!_isTimerStop)
		{
			if (_timer < 1)
			{
				_timer += Time.deltaTime;
			}
			else
			{
				_timer = 0;
				if (_counter > 0)
				{
					_counter--;
					RefreshTimer();
				}
				else
				{
					_isTimerStop = true;
					CloseWindow(EndMovesWindowResut.Canceled);
				}
			}
		}
	}

	/// <summary>
	/// Both stops the countdown and hides its display. ShowIndication(false) turns the display back
	/// on later.
	/// </summary>
	private void StopAndHideTimer()
	{
		_isTimerStop = true;
		TimerGroup.SetActive(false);
	}

    /// <summary>
    /// value6 is 1 only when the same video-offer conditions as Start hold. value2 is the steps
    /// used, and value4 is the task's move limit. The event is sent only when a TaskController
    /// exists.
    /// </summary>
    private void SendViewMoveStoreData() 
    {
        AnalyticsEvent analyticsEvent = new AnalyticsEvent();
        analyticsEvent.event_name = "view move store";
        analyticsEvent.event_category = "screen view";
        analyticsEvent.event_label = "moves end";
        analyticsEvent.screen = "move store";
        analyticsEvent.event_id = "3.1";
        TaskController taskController = (TaskController)FindObjectOfType(typeof(TaskController));
        analyticsEvent.value6 = UserDataHolder.CanShowVideoForMoves() && taskController != null && !taskController.movesByVideoWasAsked && !UserDataHolder.PlayerBoughtAnything() ? 1 : 0;
        if (taskController != null)
        {
            analyticsEvent.value2 = taskController.UsedSteps;
            analyticsEvent.value4 = taskController.GetCurrentTask().Terms.Moves;
            AppController.GetAnalyticsSender().SendEvent(analyticsEvent);
        }
    }

    private void SendMovePurchaseData() 
    {
        AnalyticsSender analyticsSender = AppController.GetAnalyticsSender();
        AnalyticsEvent analyticsEvent = new AnalyticsEvent();
        analyticsEvent.event_name = "view time store";
        analyticsEvent.event_category = "screen view";
        analyticsEvent.event_label = "moves end";
        analyticsEvent.screen = "move store";
        analyticsEvent.event_value = SECONDS;
        analyticsEvent.event_id = "3.3";
        analyticsEvent.event_count = analyticsSender.GetInnerTransactionId();
        analyticsSender.IncreaseInnerTransactionId();
        analyticsEvent.coin_operations = 300;
        TaskController taskController = (TaskController)FindObjectOfType(typeof(TaskController));
        if (taskController != null)
        {
            analyticsEvent.value2 = taskController.UsedSteps;
            analyticsEvent.value4 = taskController.GetCurrentTask().Terms.Moves;
            analyticsSender.SendEvent(analyticsEvent);
        }
    }

    /// <summary>
    /// event_count takes the current inner transaction id, and the id is then advanced. The id
    /// moves on before the TaskController check, so it advances even if no event is sent.
    /// </summary>
    public void SendBuyTenMovesData()
    {
        
        AnalyticsSender analyticsSender = AppController.GetAnalyticsSender();
        AnalyticsEvent analyticsEvent = new AnalyticsEvent();
        analyticsEvent.event_id = "3.2";
        analyticsEvent.event_name = "get extra moves";
        analyticsEvent.event_category = "purchase";
        analyticsEvent.event_label = "moves end";
        analyticsEvent.event_value = SECONDS;
        analyticsEvent.event_count = analyticsSender.GetInnerTransactionId();
        analyticsSender.IncreaseInnerTransactionId();
        analyticsEvent.coin_operations = 300;
        analyticsEvent.screen = "move store";
        TaskController taskController = (TaskController)FindObjectOfType(typeof(TaskController));
        if (taskController != null)
        {
            analyticsEvent.value2 = taskController.UsedSteps;
            analyticsEvent.value4 = taskController.GetCurrentTask().Terms.Moves;
            analyticsSender.SendEvent(analyticsEvent);
        }
    }

    private void SendViewTimeStoreData() 
    {
    }

    private void SendTimePurchaseData() 
    {
    }

    /// <summary>
    /// Public entry that closes the window with the Video result. OnEnable uses it once a video
    /// reward has been granted.
    /// </summary>
    public void CloseByVideo()
    {
        CloseWindow(EndMovesWindowResut.Video);
    }

    /// <summary>
    /// The video offer comes first. If allowed, it stops the timer, stores GiveMovesRewardForVideo
    /// and the Moves result in UserDataHolder, and opens the ad window. Otherwise, Facebook and VK
    /// open a request-mode invite window and hide the timer. None stops the timer and starts the
    /// login flow. OK does nothing, so the countdown keeps running.
    /// </summary>
    private void ShowRequestWindow()
    {
        TaskController taskController = (TaskController)FindObjectOfType(typeof(TaskController));

        if (UserDataHolder.CanShowVideoForMoves() && !taskController.movesByVideoWasAsked && !UserDataHolder.PlayerBoughtAnything())
        {
            _isTimerStop = true;
            UserDataHolder.reward = GiveMovesRewardForVideo;
            UserDataHolder.videoResult = AdRewardResults.Moves;
            AppController.GetInstance().WindowsController.ShowWindow(WindowType.Ad);
            return;
        }

        SocialWorker socialWorker = AppController.GetInstance().SocialWorker;

        switch (socialWorker.GetCurrentType())
        {
            case SocialNetworkType.OK:
                break;
            case SocialNetworkType.Facebook:
                InviteWindow inviteWindowFb = (InviteWindow)_windowsController.ShowWindow(WindowType.InviteFriends);
                inviteWindowFb.Init(OnRequestWindowClosed, InviteWindowMode.Request);
                StopAndHideTimer();
                break;
            case SocialNetworkType.VK:
                InviteWindow inviteWindowVk = (InviteWindow)_windowsController.ShowWindow(WindowType.InviteFriends);
                inviteWindowVk.Init(OnRequestWindowClosed, InviteWindowMode.Request);
                StopAndHideTimer();
                break;
            case SocialNetworkType.None:
                _isTimerStop = true;
                LoginForMoves(true);
                break;
        }
    }

    /// <summary>
    /// Stored in UserDataHolder.reward by ShowRequestWindow, so the ad flow can grant the moves
    /// later.
    /// </summary>
    public void GiveMovesRewardForVideo() 
    {
        TaskController taskController = (TaskController)FindObjectOfType(typeof(TaskController));
        taskController.GiveMovesForVideo();
    }

    /// <summary>
    /// Online with Russian language, it opens the auth window so the player can pick a network. In
    /// any other language it goes straight to a Facebook login. Offline, it shows the no-internet
    /// info window.
    /// </summary>
    private void LoginForMoves(bool obj)
    {
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            if (LangManager.CurrentLanguage == LangType.RU)
            {
                AuthWindow awin = (AuthWindow)AppController.GetInstance().WindowsController.ShowWindow(WindowType.Auth);
                awin.Init(OnLoginWindowClosed);
            }
            else
            {
                OnLoginWindowClosed(SocialNetworkType.Facebook);
            }
        }
        else
        {
            InfoWindow iwin = (InfoWindow)AppController.GetInstance().WindowsController.ShowWindow(WindowType.Info);
            iwin.Init(LangElement.NoInternetHeader, LangElement.NoInternetMessage);
        }
    }

	/// <summary>
	/// Restarts the full SECONDS countdown only when no login is pending.
	/// </summary>
	private void RefreshTimerStatus()
	{
		if (!_LooseFocus)
		{
			_counter = SECONDS;
			_isTimerStop = false;
			RefreshTimer();
		}
	}

	/// <summary>
	/// A None result means the auth window was dismissed, and nothing happens. Otherwise the
	/// indicator replaces the controls, the login starts, and _LooseFocus blocks timer restarts
	/// until OnLoginFinished.
	/// </summary>
	private void OnLoginWindowClosed(SocialNetworkType type)
	{
        if (type != SocialNetworkType.None)
        {
            LoginOptions options = new LoginOptions();
            options.SocialNetwork = type;
            ShowIndication(true);
            AppController.GetInstance().SocialWorker.Login(type, OnLoginFinished);
            _LooseFocus = true;
        }
	}

	/// <summary>
	/// Whatever the response code, it refreshes the ask button, resets the stored map season and
	/// position, clears _LooseFocus, restores the controls and restarts the countdown from SECONDS.
	/// </summary>
	private void OnLoginFinished(LoginResponse response)
	{
		// Code 10 is a successful login.
		if (response.Code == 10)
		{
			AuthSucessWindow aswin = _windowsController.ShowWindow<AuthSucessWindow>(WindowType.AuthSuccess);
			aswin.Init(response.IsTakeReward);
			MapGUIController.AuthInMenu = true;
		}
        RefreshButtonsOKCase();
		UserDataHolder.PreviousSeason = -1;
		UserDataHolder.PreviousMapPosition = Vector3.zero;
		_LooseFocus = false;
		ShowIndication(false);

		RefreshTimerStatus();
	}

	/// <summary>
	/// On success, the callback runs before the request is reported and _stepsPrice moves are
	/// added. On failure, the controls come back and the countdown restarts.
	/// </summary>
	private void OnRequestWindowClosed(Boolean success)
	{
		if (success)
		{
			CloseWindow(EndMovesWindowResut.Friends);
			ViralController.ReportStepsRequestSended();
			UserDataHolder.AddMoves(_stepsPrice);
		}
        else
        {
            _LooseFocus = false;
            ShowIndication(false);

            RefreshTimerStatus();
        }
	}

    private void OnAskButtonPressed(tk2dUIItem obj)
    {
        ShowRequestWindow();
    }

	/// <summary>
	/// true swaps the controls, close button and timer for the loading indicator. false swaps them
	/// back, which also shows the timer again after StopAndHideTimer.
	/// </summary>
	private void ShowIndication(Boolean visible)
	{
		ControlGroup.SetActive(!visible);
		CloseButton.SetActive(!visible);
		TimerGroup.SetActive(!visible);
		Indicator.SetActive(visible);
	}
}
