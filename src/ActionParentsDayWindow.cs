/*
 * Shows a timed offer window with two coin packages. Init fills the price and savings labels from
 * PaymentController and sends a screen-view analytics event. Update counts down the offer time
 * stored in UserDataHolder and closes the window when it runs out. Either buy button starts the
 * purchase, sends a "click buy" transaction event, then closes the window.
 */
using System;
using UnityEngine;

public class ActionParentsDayWindow : BaseWindow
{
    /// <summary>
    /// The four constants only feed the savings labels in Init, as pairs of ratios: 3/7 for the 3k
    /// package and 9/25 for the 12k package.
    /// </summary>
    private const float DolsBuy3k = 7f;
    private const float DolsBuy12k = 25f;
    private const float DolsEconomy3k = 3f;
    private const float DolsEconomy12k = 9f;
    [SerializeField]
    private tk2dUIItem CloseButton;
    [SerializeField]
    private tk2dUIItem Buy3kButton;
    [SerializeField]
    private tk2dUIItem Buy12kButton;

    [SerializeField]
    private TextMeshController Buy3kLabel;
    [SerializeField]
    private TextMeshController Buy12kLabel;
    [SerializeField]
    private TextMeshController Economy3kLabel;
    [SerializeField]
    private TextMeshController Economy12kLabel;
    [SerializeField]
    private TextMeshController ActionTimeLabel;

    /// <summary>
    /// Seconds remaining, recomputed every frame in Update from Constants.MAX_PARENTS_DAY_TIMER
    /// minus the elapsed offer time.
    /// </summary>
    private float TimeLeft;
    private string TimeLeftText;
    /// <summary>
    /// Localized format string with one placeholder; Init loads it and Update fills it. Update
    /// needs Init to have run first so this is not null.
    /// </summary>
    private string TimeText;
    /// <summary>
    /// Remembered from Init so the purchase analytics can tell a checkpoint-opened window from a
    /// normal one.
    /// </summary>
    private bool _isCheckpoint = false;

    /// <summary>
    /// Handlers are added here and removed in OnDisable in matching pairs, so re-enabling the
    /// window never attaches a second copy.
    /// </summary>
    void OnEnable()
    {
        Buy3kButton.OnClick += Buy3KButtonClick;
        Buy12kButton.OnClick += Buy12KButtonClick;
        CloseButton.OnClick += CloseClick;
    }

    void OnDisable()
    {
        Buy3kButton.OnClick -= Buy3KButtonClick;
        Buy12kButton.OnClick -= Buy12KButtonClick;
        CloseButton.OnClick -= CloseClick;
    }

    private void Buy3KButtonClick()
    {
        BuyAction(PurchaseType.ParentsDay3k);
    }

    private void Buy12KButtonClick()
    {
        BuyAction(PurchaseType.ParentsDay12k);
    }

    private void CloseClick()
    {
        OnWindowClose();
    }

    public void Init(bool ischeckpoint, System.Action callback = null)
    {
        // A start time still at DateTime.MinValue counts as unset. The offer is reset first so
        // Update's elapsed-time countdown has a real starting point.
        if (UserDataHolder.GetParentsDayTimeStart() == DateTime.MinValue)
            UserDataHolder.ResetParentsDay();

        PaymentController payment = AppController.GetInstance().PaymentController;
        Buy3kLabel.Text = string.Format(LangManager.GetText(LangElement.ActionParentsDayButton), payment.GetPriceValueForPackage(PurchaseType.ParentsDay3k) + " " + payment.GetCurrencyForPackage(PurchaseType.ParentsDay3k));
        Buy12kLabel.Text = string.Format(LangManager.GetText(LangElement.ActionParentsDayButton), payment.GetPriceValueForPackage(PurchaseType.ParentsDay12k) + " " + payment.GetCurrencyForPackage(PurchaseType.ParentsDay12k));
        Buy3kLabel.Commit();
        Buy12kLabel.Commit();
        // The saving is the numeric price scaled by the package's ratio. For example, a 3k price
        // value of 14 gives 14 / 7 * 3 = 6, shown with the package currency.
        Economy3kLabel.Text = (payment.GetPriceValueForPackage(PurchaseType.ParentsDay3k) / DolsBuy3k * DolsEconomy3k) + " " + payment.GetCurrencyForPackage(PurchaseType.ParentsDay3k);
        Economy12kLabel.Text = (payment.GetPriceValueForPackage(PurchaseType.ParentsDay12k) / DolsBuy12k * DolsEconomy12k) + " " + payment.GetCurrencyForPackage(PurchaseType.ParentsDay12k);
        Economy3kLabel.Commit();
        Economy12kLabel.Commit();
        TimeText = LangManager.GetText(LangElement.ActionParentsDayTime);
        // The view event always reports the 3k package's price and coins, even though both
        // packages are on screen.
        SendViewStoreData(PurchaseType.ParentsDay3k, ischeckpoint);
        _isCheckpoint = ischeckpoint;
        // Static flags on AnalyticsSender are shared state, so later analytics code sees whether
        // this offer was opened from a checkpoint.
        AnalyticsSender.ActionOnStart = !ischeckpoint;
    }

    /// <summary>
    /// The purchase call comes first, then the analytics, then the close; the window closes without
    /// waiting for the purchase result.
    /// </summary>
    private void BuyAction(PurchaseType type)
    {
        PaymentController paymentController = AppController.GetInstance().PaymentController;
        paymentController.PurchaseItem(type);
        SendStartTransactionAnalytics(type);
        OnWindowClose();
    }

    private void SendViewStoreData(PurchaseType type, bool fromCheckpoint)
    {
        AnalyticsSender analytics = AppController.GetAnalyticsSender();
        AnalyticsEvent analyticsEvent = new AnalyticsEvent();

        analyticsEvent.event_name = AnalyticsSender.SPECIAL_OFFER;
        analyticsEvent.event_category = AnalyticsSender.SCREEN_VIEW;
        analyticsEvent.screen = fromCheckpoint ? AnalyticsSender.COINS_OFFER_FROM_CHECKPOINT : AnalyticsSender.COINS_OFFER;
        analyticsEvent.event_id = "6.3";
        analyticsEvent.event_label = "parent's days";
        PaymentController payment = AppController.GetInstance().PaymentController;
        // The default price becomes an integer scaled by 100 and truncated, so 2.5 gives 250.
        analyticsEvent.event_value = (int)(payment.GetDefaultPrice(type) * 100f);
        analyticsEvent.value3 = UserDataHolder.GetCoinsFromPurchaseType(type);
        analyticsEvent.value6 = 0;
        analytics.SendEvent(analyticsEvent);
    }

    private void SendStartTransactionAnalytics(PurchaseType type)
    {
        // The checkpoint flag and the Action transaction reason are stored in static state before
        // the event is built, where later purchase handling can read them.
        UserDataHolder.SaleActionCheckpoint = _isCheckpoint;
        AnalyticsSender.Reason = TransactionReason.Action;
        AppController app = AppController.GetInstance();

        AnalyticsEvent analyticsEvent = new AnalyticsEvent();
        analyticsEvent.event_name = "click buy";
        analyticsEvent.event_category = AnalyticsSender.TRANSACTION;
        analyticsEvent.screen = _isCheckpoint ? AnalyticsSender.COINS_OFFER_FROM_CHECKPOINT : AnalyticsSender.COINS_OFFER;
        analyticsEvent.event_label = AnalyticsSender.TRANSACTION_REASON_BUY_COINS_BY_OFFER;
        analyticsEvent.event_id = "6.4";
        // Any type other than ParentsDay3k reports the 12K constant.
        analyticsEvent.coin_operations = (type == PurchaseType.ParentsDay3k) ? Constants.PARENTS_DAY_3K : Constants.PARENTS_DAY_12K;

        if (type != PurchaseType.Unlimited)
            analyticsEvent.value3 = UserDataHolder.GetCoinsFromPurchaseType(type);

        analyticsEvent.event_value = (int)(app.PaymentController.GetDefaultPrice(type) * 100f);

        if (AnalyticsSender.Reason == TransactionReason.Item)
            analyticsEvent.value6 = AnalyticsSender.GetPriceOpenItem(AnalyticsSender.Item);

        analyticsEvent.text1 = ShopController.GetNameOfItemFromPurchaseType(type);
        analyticsEvent.text2 = "parent's days";

        app.AnalyticsSender.SendEvent(analyticsEvent);
    }

    void Update()
    {
        TimeLeft = Constants.MAX_PARENTS_DAY_TIMER - UserDataHolder.GetParentsDayTime();
        // Hitting zero clears the show flag in UserDataHolder and closes the window. The rest of
        // the frame still formats and commits the label.
        if (TimeLeft <= 0)
        {
            UserDataHolder.SetIsCanShowParentsDayTime(false);
            OnWindowClose();
        }
        // Hours come from TotalHours, not Hours, so a span over a day does not wrap: 108000
        // seconds shows as "30:00:00".
        TimeLeftText = TimeForm((int)System.TimeSpan.FromSeconds(TimeLeft).TotalHours) + ":" + TimeForm(System.TimeSpan.FromSeconds(TimeLeft).Minutes) + ":" + TimeForm(System.TimeSpan.FromSeconds(TimeLeft).Seconds);
        ActionTimeLabel.Text = string.Format(TimeText, TimeLeftText);
        ActionTimeLabel.Commit();
    }

    /// <summary>
    /// Pads a value below 10 with one leading zero, so 5 becomes "05" while 12 stays "12".
    /// </summary>
    private string TimeForm(int value)
    {
        if (value < 10)
        {
            return "0" + value;
        }
        return value.ToString();
    }
}
