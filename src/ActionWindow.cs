/*
 * Shows a single coin offer chosen by PurchaseType. Init stores the type and an optional callback,
 * fills the price and coin labels, and sends a screen-view event. Both the purchase button and the
 * close button go through CloseWindow, which invokes the callback before closing. A purchase also
 * sends a "click buy" transaction event that includes move counts from the TaskController, when
 * one exists in the scene.
 */
using UnityEngine;

public class ActionWindow : BaseInfoWindow
{
    public tk2dUIItem PurchaseButton;
    public TextMeshController Price;
    public TextMeshController Coins;

    private PurchaseType _type;
    /// <summary>
    /// Optional; when it is set, it runs on every close path, both after a purchase and after the
    /// close button.
    /// </summary>
    private System.Action _callback;

    public void Init(PurchaseType type, System.Action callback = null)
    {
        PaymentController payment = AppController.GetInstance().PaymentController;
        string price = payment.GetPriceForPackage(type);
        string coins = UserDataHolder.GetCoinsFromPurchaseType(type).ToString();
        Price.Text = price;
        Price.Commit();
        Coins.Text = coins;
        Coins.Commit();
        _type = type;
        _callback = callback;
        SendViewStoreData(type);
    }

    private void SendViewStoreData(PurchaseType type)
    {
        AnalyticsSender analytics = AppController.GetAnalyticsSender();
        AnalyticsEvent analyticsEvent = new AnalyticsEvent();

        analyticsEvent.event_name = AnalyticsSender.SPECIAL_OFFER;
        analyticsEvent.event_category = AnalyticsSender.SCREEN_VIEW;
        analyticsEvent.screen = AnalyticsSender.COINS_OFFER;
        analyticsEvent.event_id = "6.3";
        PaymentController payment = AppController.GetInstance().PaymentController;
        analyticsEvent.event_value = (int)(payment.GetDefaultPrice(type) * 100f);

        // When no TaskController exists, value2 and value4 stay at their defaults and the event is
        // still sent.
        TaskController task = FindObjectOfType(typeof(TaskController)) as TaskController;
        if (task != null)
        {
            analyticsEvent.value2 = task.UsedSteps;// Счетчик ходов пользователя
            analyticsEvent.value4 = task.GetCurrentTask().Terms.Moves; // задача limit
        }
        analyticsEvent.value3 = UserDataHolder.GetCoinsFromPurchaseType(type);
        // Only the three listed offer types get a label; any other type sends the event without
        // event_label.
        switch (type)
        {
            case PurchaseType.ActionFirst:
                analyticsEvent.event_label = "special offer 1st";
                break;
            case PurchaseType.ActionSecond:
                analyticsEvent.event_label = "special offer 2nd";
                break;
            case PurchaseType.ActionVip:
                analyticsEvent.event_label = "VIP offer";
                break;
        }
        analytics.SendEvent(analyticsEvent);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        PurchaseButton.OnClickUIItem += OnPurchaseButtonPressed;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        PurchaseButton.OnClickUIItem -= OnPurchaseButtonPressed;
    }

    /// <summary>
    /// The purchase is started, the transaction event is sent, and the window closes, all in that
    /// order, with no wait for the purchase to finish.
    /// </summary>
    private void OnPurchaseButtonPressed(tk2dUIItem obj)
    {
        PaymentController payment = AppController.GetInstance().PaymentController;
        payment.PurchaseItem(_type);
        SendStartTransactionAnalytics(_type);
        CloseWindow();
    }

    private void CloseWindow()
    {
        if (_callback != null)
            _callback.Invoke();

        OnWindowClose();
    }

    /// <summary>
    /// The base close handling is replaced so the stored callback also runs when the player
    /// dismisses the offer.
    /// </summary>
    protected override void OnButtonClosePressed(tk2dUIItem obj)
    {
        CloseWindow();
    }

    private void SendStartTransactionAnalytics(PurchaseType type)
    {
        AnalyticsSender.Reason = TransactionReason.Action;
        AppController app = AppController.GetInstance();

        AnalyticsEvent analyticsEvent = new AnalyticsEvent();
        analyticsEvent.event_name = "click buy";
        analyticsEvent.event_category = AnalyticsSender.TRANSACTION;
        analyticsEvent.screen = AnalyticsSender.COIN_STORE;
        analyticsEvent.event_label = AnalyticsSender.TRANSACTION_REASON_BUY_COINS_BY_OFFER;
        analyticsEvent.event_id = "6.4";
        TaskController task = FindObjectOfType(typeof(TaskController)) as TaskController;
        if (task != null)
        {
            TaskData taskData = task.GetCurrentTask();
            // In this event value2 is the limit minus the current moves, whereas the view event
            // reports UsedSteps in value2.
            analyticsEvent.value2 = taskData.Terms.Moves - task.GetCurrentMoves();
            analyticsEvent.value4 = taskData.Terms.Moves;
        }
        if (type != PurchaseType.Unlimited)
            analyticsEvent.value3 = UserDataHolder.GetCoinsFromPurchaseType(type);

        analyticsEvent.event_value = (int)(app.PaymentController.GetDefaultPrice(type) * 100f);

        if (AnalyticsSender.Reason == TransactionReason.Item)
            analyticsEvent.value6 = AnalyticsSender.GetPriceOpenItem(AnalyticsSender.Item);

        // For the first and second offers these fixed values replace whatever value6 held before;
        // other types keep it.
        switch (type)
        {
            case PurchaseType.ActionFirst:
                analyticsEvent.value6 = 2000;
                break;
            case PurchaseType.ActionSecond:
                analyticsEvent.value6 = 3000;
                break;
        }

        app.AnalyticsSender.SendEvent(analyticsEvent);
    }
}
