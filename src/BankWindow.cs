/*
 * Runs the coin store window. It sets up the package buttons, sends each button press to a
 * purchase through PaymentController, and reports store views and purchase clicks to analytics.
 * Which special offer is shown depends on the user's action flags, which are checked in a fixed
 * order. The static AnalyticsSender.Reason and AnalyticsSender.Item are set by whichever window
 * opened the store, and they decide the labels and values of the events sent here. Handlers are
 * added in OnEnable and removed in OnDisable. Every package press closes the window through
 * OnWindowClose, which destroys it.
 */
using UnityEngine;
using System;
using OnePF;

public class BankWindow : BaseWindow
{
    public tk2dUIItem CloseButton;
    [SerializeField]
    private BasePackageButton[] buttons;
    [SerializeField]
    private BasePackageButton specialOfferButton;
    public GameObject[] windowTexts;

	private void Start()
	{
        // The special offer button is optional; when it is not assigned, only the regular buttons
        // are set up.
        if (specialOfferButton != null)
        {
            // Flags are tested in priority order: first action, then second, then VIP, so when
            // several are set the first one wins. With none set the button is hidden.
            if (UserDataHolder.GetFirstAction())
            {
                specialOfferButton.Type = PurchaseType.Action3;
            }
            else if (UserDataHolder.GetSecondAction())
            {
                specialOfferButton.Type = PurchaseType.Action4;
            }
            else if (UserDataHolder.GetVipAction())
            {
                specialOfferButton.Type = PurchaseType.ActionVip2;
            }
            else
            {
                specialOfferButton.gameObject.SetActive(false);
            }

            // Init runs only for a button that is still visible, so a hidden offer is never
            // initialised.
            if (specialOfferButton.gameObject.activeInHierarchy)
            {
                specialOfferButton.Init();
            }
        }

		foreach(var curButton in buttons)
		{
			curButton.Init();
		}

        foreach (var curText in windowTexts)
        {
            curText.GetComponent<TextMeshController>().ChangeFontOfText();
        }
	}

    /// <summary>
    /// The label comes from the static AnalyticsSender.Reason, so the caller must set it before
    /// calling this; sum is sent as value6.
    /// </summary>
    public void SendNotEnoughCoinsAnalytics(int sum)
    {
        SendNeedForSomethingData(AnalyticsSender.Reason, sum);
    }

    public void SetReason(BankWindowReason reason)
    {
        // Only OpenStore sends an event; every other reason is accepted and ignored.
        switch (reason)
        {
            case BankWindowReason.OpenStore:
                SendOpenStoreData();
                break;
            default:
                break;
        }
    }

    private void SendOpenStoreData()
    {
        AnalyticsSender analytic = AppController.GetAnalyticsSender();
        AnalyticsEvent e = new AnalyticsEvent();
        e.event_name = "view coin store";
        e.event_category = "screen view";
        e.event_label = "open store click";
        e.event_id = "6.1";
        // Both stay 0 unless a level with a positive move limit is running; see
        // GetUsedMovesOrTime.
        int used = 0;
        int terms = 0;
        GetUsedMovesOrTime(out used, out terms);
        e.value2 = used;
        e.value4 = terms;
        e.screen = "coin store";
        analytic.SendEvent(e);
    }

    private void SendNeedForSomethingData(TransactionReason reason,int sum)
    {
       AnalyticsSender analytics = AppController.GetAnalyticsSender();
       AnalyticsEvent e = new AnalyticsEvent();
       e.event_name = "view coin store";
       e.event_id = "6.2";
       e.event_category = "screen view";
        int used = 0;
        int terms = 0;
        
        GetUsedMovesOrTime(out used, out terms);
        e.value2 = used;
        e.value4 = terms;
        e.value6 = sum;
        // Moves and Moves5 share one label, and a reason not listed here leaves event_label unset.
        switch (reason)
        {
            case TransactionReason.Item:
                {
                    e.event_label = "need coins for item";
                }
                break;
            case TransactionReason.Lives:
                {
                    e.event_label = "need coins for attempts";
                }
                break;
            case TransactionReason.Moves:
                {
                    e.event_label = "need coins for moves";
                }
                break;
            case TransactionReason.Season:
                {
                    e.event_label = "need coins for season unlock";
                }
                break;
            case TransactionReason.Simple:
                {
                    e.event_label = "need coins";
                }
                break;
            case TransactionReason.Action:
                {
                    e.event_label = "need coins for word";
                }
                break;
            case TransactionReason.Moves5:
                {
                    e.event_label = "need coins for moves";
                }
                break;
            case TransactionReason.BribeExplosive:
                {
                    e.event_label = "need coins for tile timer";
                }
                break;
            case TransactionReason.BribeSnail:
                {
                    e.event_label = "need coins for snail";
                }
                break;
        }
        e.screen = "coin store";
        analytics.SendEvent(e);
    }

    private void GetUsedMovesOrTime(out int movesOrTime, out int terms)
    {
        // FindObjectOfType searches the loaded scene. When no TaskController exists, both outputs
        // keep their zero values.
        TaskController taskController  = FindObjectOfType(typeof(TaskController)) as TaskController;
        movesOrTime = 0;
        terms = 0;
        // Only a task with a positive move limit fills the outputs. A task with Moves 25 after 10
        // used steps gives movesOrTime 10 and terms 25, while Moves 0 gives 0 and 0.
        if (taskController != null && taskController.GetCurrentTask().Terms.Moves > 0)
        {
            movesOrTime = taskController.UsedSteps;
            terms = taskController.GetCurrentTask().Terms.Moves;
        }
    }

	private void OnEnable()
	{
		CloseButton.OnClickUIItem += OnCloseButtonPressed;
		// Payment setup is requested on every enable, before the inventory handler is attached.
		AppController.GetInstance().PaymentController.TryInit();
		// A successful inventory query re-initialises the regular buttons through RefreshWindow.
		OpenIABEventManager.queryInventorySucceededEvent += OnQueryInventorySucceded;

		foreach(var curButton in buttons)
		{
			curButton.OnPackageButtonPressed += OnPackageClick;
		}

        if (specialOfferButton != null)
        {
            specialOfferButton.OnPackageButtonPressed += OnPackageClick;
        }

	}

	/// <summary>
	/// Removes every handler added in OnEnable, so a destroyed window gets no further callbacks
	/// from the buttons or the inventory event.
	/// </summary>
	private void OnDisable()
	{
		OpenIABEventManager.queryInventorySucceededEvent -= OnQueryInventorySucceded;
		CloseButton.OnClickUIItem -= OnCloseButtonPressed;

		foreach(var curButton in buttons)
		{
			curButton.OnPackageButtonPressed -= OnPackageClick;
		}

        if (specialOfferButton != null)
        {
            specialOfferButton.OnPackageButtonPressed -= OnPackageClick;
        }
	}

	private void OnQueryInventorySucceded(Inventory inventory)
	{
		RefreshWindow();
	}

	/// <summary>
	/// Only the regular buttons are re-initialised; the special offer button keeps the type and
	/// state it got in Start.
	/// </summary>
	public void RefreshWindow()
	{
		foreach(var curButton in buttons)
		{
			curButton.Init();
		}
	}

	private void OnCloseButtonPressed(tk2dUIItem obj)
	{
		OnWindowClose();
	}

	private void OnPackageClick(PurchaseType type)
	{
		// The purchase starts only when a network is reachable. Either way the window then closes,
		// so an attempt without a network also leaves the store.
		if (IsInternet())
		{
			SendStartTransactionAnalytics(type);
			AppController.GetInstance().PaymentController.PurchaseItem(type);
		}
		else
		{
			ShowNoInternetMessage();
		}
		OnWindowClose();
	}

	private void ShowNoInternetMessage()
	{
		// The info window is opened before this store window closes in OnPackageClick.
		var infoWindow = AppController.GetInstance().WindowsController.ShowWindow(WindowType.Info) as InfoWindow;
		infoWindow.Init(LangElement.NoInternetHeader, LangElement.NoInternetMessage);
	}

	private bool IsInternet()
	{
		// Unity's reachability reports only whether a network is available, not whether the store
		// server answers.
		return (Application.internetReachability != NetworkReachability.NotReachable);
	}

    private void SendStartTransactionAnalytics(PurchaseType type)
    {
        AppController app = AppController.GetInstance();
        AnalyticsEvent e = new AnalyticsEvent();
        e.event_name = "click buy";
        e.event_category = "transaction";
        e.screen = "coin store";
        e.event_id = "6.4";
        e.text2 = "bank";
        e.text1 = ShopController.GetNameOfItemFromPurchaseType(type);
        // The screen starts as coin store, and some reasons replace it with the screen that led to
        // the store. A reason not listed leaves event_label unset.
        switch (AnalyticsSender.Reason)
        {
            case TransactionReason.Item:
                {
                    e.event_label = "get coins for item";
                    e.screen = "level";
                }
                break;
            case TransactionReason.Lives:
                {
                    e.event_label = "get coins for attempts";
                }
                break;
            case TransactionReason.Moves:
                {
                    e.event_label = "get coins for moves";
                    e.screen = "end moves";
                }
                break;
            case TransactionReason.Season:
                {
                    e.event_label = "get coins for season unlock";
                }
                break;
            case TransactionReason.Simple:
                {
                    e.event_label = "get coins";
                }
                break;
            case TransactionReason.Action:
                {
                    e.event_label = "get coins for word";

                    // For the action reason, the screen depends on whether the sale was opened
                    // from a checkpoint.
                    if(UserDataHolder.SaleActionCheckpoint)
                    {
                        e.screen = "click checkpoint";
                    }
                    else
                    {
                        e.screen = "appstart";
                    }
                }
                break;
            case TransactionReason.Moves5:
                {
                    e.event_label = "get coins for moves";
                    e.screen = "5moves_button";
                }
                break;
            case TransactionReason.BribeExplosive:
                {
                    e.event_label = "get coins for tile timer";
                    e.screen = "end tile timer";
                }
                break;
            case TransactionReason.BribeSnail:
                {
                    e.event_label = "get coins for snail";
                    e.screen = "end snail";
                }
                break;
        }
        
        // Move values are filled only when a TaskController exists. For example, Terms.Moves 25
        // with GetCurrentMoves() 10 gives value2 15 and value4 25.
        var tc = FindObjectOfType(typeof(TaskController)) as TaskController;
        if (tc != null)
        {
            var td = tc.GetCurrentTask();

            e.value2 = td.Terms.Moves - tc.GetCurrentMoves();
            e.value4 = td.Terms.Moves;
        }
        e.value3 = UserDataHolder.GetCoinsFromPurchaseType(type);
        // The default price is multiplied by 100 and truncated to an int, so a price of 2.5 is
        // sent as 250.
        e.event_value = (int)(app.PaymentController.GetDefaultPrice(type) * 100);
        e.value5 = GetBonusCount(AnalyticsSender.Item);
        // value6 is set only for item purchases, from the opening price of the item in
        // AnalyticsSender.Item.
        if(AnalyticsSender.Reason == TransactionReason.Item)
        {
            e.value6 = AnalyticsSender.GetPriceOpenItem(AnalyticsSender.Item);
        }
        app.AnalyticsSender.SendEvent(e);
    }
    public int GetBonusCount(TransactionItem item)
    {
        // Returns a fixed count for each package or item; None and any value not listed return 0.
        switch(item)
        {
            case TransactionItem.None:
                return 0;
            case TransactionItem.Package1:              
                return 10;
            case TransactionItem.Package2:
                return 12;
            case TransactionItem.Package3:
                return 14;
            case TransactionItem.Hoop:
                return 1;
            case TransactionItem.Dolphin:
                return 1;
            case TransactionItem.Tornado:
                return 1;
            default:
                return 0;
        }
    }
}
