/*
 * Connects the game's purchase types to the billing layer's shop item types. It starts purchases
 * through ShopController and reacts to that class's static success and failure events. On success
 * it clears the processing flag, sends a transaction analytics event, records the purchase with
 * UserDataHolder and opens a reward window showing the coins. On failure it clears the flag, shows
 * an info window and sends a canceled-transaction event. Price lookups prefer the values the store
 * reports and fall back to the fixed table in GetDefaultPrice.
 */
using System;
using UnityEngine;
public class PaymentController : MonoBehaviour
{
	private const float PRICE_1 = 1.99f;

	private const float PRICE_2 = 3.99f;

	private const float PRICE_3 = 19.99f;

	private const float PRICE_4 = 64.99f;

	private const float PRICE_UNLIMITED = 3f;

	private const float PRICE_ACTION_1 = 1.99f;

	private const float PRICE_ACTION_2 = 3.99f;

	private const float PRICE_PURSE = 0.99f;

	private const float PRICE_39 = 9.99f;

	private const float PRICE_VIP = 69.99f;

	private const float PRICE_5 = 1.99f;

	private const float PRICE_6 = 8.99f;

	private const float PRICE_7 = 16.99f;

	private const float PRICE_8 = 49.99f;

	private const float ACTION_3 = 0.99f;

	private const float ACTION_4 = 4.99f;

	private const float ACTION_VIP_2 = 39.99f;

	private const float CHRISTMAS_SALE = 6.99f;

	private const float VALENTINE_SALE = 6.99f;

	private const float SPRINGCOME_SALE = 7f;

	private const float FOOLSDAY_SALE = 7f;

	private const float PLANTTREE_SALE = 7f;

	private const float PARENTS_DAY_3k = 7f;

	private const float PARENTS_DAY_12k = 25f;

	private const string DEFAULT_CURRENCY = "$";

	public event Action OnQueryInventorySucceded;

	/// <summary>
	/// Hands billing setup to ShopController; this class keeps no billing state of its own.
	/// </summary>
	public void Init()
	{
		ShopController.Init();
	}

	/// <summary>
	/// Asks ShopController to start billing again through its TryInitBilling path, separate from
	/// the full Init.
	/// </summary>
	public void TryInit()
	{
		ShopController.TryInitBilling();
	}

	/// <summary>
	/// ShopController's events are static, so they outlive this component. Unsubscribing in
	/// OnDisable keeps a disabled or destroyed controller from still receiving purchase callbacks,
	/// and re-enabling subscribes it again.
	/// </summary>
	private void OnEnable()
	{
		ShopController.OnItemPurchaseSucceded += OnItemPurchaseSucceded;
		ShopController.OnItemPurchaseFailed += OnItemPurchaseFailed;
	}

	private void OnDisable()
	{
		ShopController.OnItemPurchaseSucceded -= OnItemPurchaseSucceded;
		ShopController.OnItemPurchaseFailed -= OnItemPurchaseFailed;
	}

	/// <summary>
	/// Runs when the store reports a failed or canceled purchase for the given shop type. Clearing
	/// IsProcessingPayment first lets a new purchase start even if the window or analytics steps
	/// below throw.
	/// </summary>
	private void OnItemPurchaseFailed(ShopTypes obj)
	{
		ShopController.IsProcessingPayment = false;
		// Relies on ShowWindow returning an InfoWindow for WindowType.Info; the as-cast gives null
		// for any other window type, and the next line would then throw.
		InfoWindow infoWindow = AppController.GetInstance().WindowsController.ShowWindow(WindowType.Info) as InfoWindow;
		infoWindow.Init(LangElement.information_dialog_title, LangElement.PurchaseFailedMessage);
		SendFailedTransactionAnalytics(obj);
	}

	/// <summary>
	/// Turns the store's shop type back into a purchase type, then does four things in order: sends
	/// analytics, records the purchase, reports it for the current action, and shows the reward.
	/// </summary>
	private void OnItemPurchaseSucceded(PurchaseData obj)
	{
		ShopController.IsProcessingPayment = false;
		PurchaseType purchaseTypeFromShopType = GetPurchaseTypeFromShopType(obj.Type);
		SendSuccessTransactionAnalytics(obj);
		UserDataHolder.AddPurchase(purchaseTypeFromShopType);
		// The action report uses the fixed table price from GetDefaultPrice, not the store's
		// localized price. For example, CoinsPackage3 is reported as 19.99 whatever the store
		// charged.
		UserDataHolder.ReportPurchaseForAction(GetDefaultPrice(purchaseTypeFromShopType), purchaseTypeFromShopType);
		RewardWindow rewardWindow = AppController.GetInstance().WindowsController.ShowWindow(WindowType.Reward) as RewardWindow;
		// The reward window gets the coin amount UserDataHolder assigns to this purchase type; the
		// second argument is passed as null.
		rewardWindow.Init(new RewardData(UserDataHolder.GetCoinsFromPurchaseType(purchaseTypeFromShopType)), null);
		// The Unlimited purchase also switches the reward window to its unlimited-lives display,
		// on top of the coin reward set just above.
		if (purchaseTypeFromShopType == PurchaseType.Unlimited)
		{
			rewardWindow.InitUnlimLives();
		}
	}

	/// <summary>
	/// Builds the "successful transaction" event. The label and extra text come from the static
	/// AnalyticsSender.Reason, which is read here but set outside this class.
	/// </summary>
	private void SendSuccessTransactionAnalytics(PurchaseData obj)
	{
		PurchaseType purchaseTypeFromShopType = GetPurchaseTypeFromShopType(obj.Type);
		AppController app = AppController.GetInstance();
		AnalyticsEvent analyticsEvent = new AnalyticsEvent();
		analyticsEvent.event_name = "successful transaction";
		analyticsEvent.event_category = "transaction";
		bool isUnlimitedReason = false;
		// A reason not listed here leaves event_label and text3 unset. Only the three Unlimited
		// reasons switch the event onto the attempts branch further down.
		switch (AnalyticsSender.Reason)
		{
		case TransactionReason.Moves:
			analyticsEvent.event_label = "get coins for moves";
			analyticsEvent.text3 = "end moves";
			break;
		case TransactionReason.Moves5:
			analyticsEvent.event_label = "get coins for moves";
			analyticsEvent.text3 = "5moves_button";
			break;
		case TransactionReason.Item:
			analyticsEvent.event_label = "get coins for item";
			break;
		case TransactionReason.Lives:
			analyticsEvent.event_label = "get coins for attempts";
			analyticsEvent.text3 = "level";
			break;
		case TransactionReason.Season:
			analyticsEvent.event_label = "get coins for season unlock";
			break;
		case TransactionReason.BribeExplosive:
			analyticsEvent.event_label = "get coins for tile timer";
			analyticsEvent.text3 = "end tile timer";
			break;
		case TransactionReason.BribeSnail:
			analyticsEvent.event_label = "get coins for snail";
			analyticsEvent.text3 = "end snail";
			break;
		case TransactionReason.Simple:
			analyticsEvent.event_label = "get coins";
			break;
		case TransactionReason.Action:
			analyticsEvent.event_label = "parent's days";
			// The Action reason is split further by UserDataHolder.SaleActionCheckpoint, telling
			// apart an offer opened from a checkpoint from the plain offer.
			if (UserDataHolder.SaleActionCheckpoint)
			{
				analyticsEvent.text3 = "coins offer from checkpoint";
			}
			else
			{
				analyticsEvent.text3 = "coins offer";
			}
			break;
		case TransactionReason.UnlimitedMap:
			analyticsEvent.event_label = "get attempts unlim - block start from map";
			isUnlimitedReason = true;
			break;
		case TransactionReason.UnlimitedRetry:
			analyticsEvent.event_label = "get attempts unlim - block retry level";
			isUnlimitedReason = true;
			break;
		case TransactionReason.UnlimitedStore:
			analyticsEvent.event_label = "get attempts unlim - open store click";
			isUnlimitedReason = true;
			break;
		}
		// Coin purchases get id 6.5 and coin and level details; unlimited-attempt purchases take
		// the else branch with id 6.8.
		if (!isUnlimitedReason)
		{
			// FindObjectOfType returns null when no TaskController exists in the scene, such as
			// outside a level. In that case value2 and value4 keep their defaults.
			TaskController taskController = UnityEngine.Object.FindObjectOfType(typeof(TaskController)) as TaskController;
			if (taskController != null)
			{
				TaskData currentTask = taskController.GetCurrentTask();
				// value2 is the moves already used. For example, a task allowing 30 moves with
				// GetCurrentMoves returning 25 gives 5, and value4 records the 30.
				analyticsEvent.value2 = currentTask.Terms.Moves - taskController.GetCurrentMoves();
				analyticsEvent.value4 = currentTask.Terms.Moves;
			}
			analyticsEvent.text1 = ShopController.GetNameOfItemFromPurchaseType(purchaseTypeFromShopType);
			if (AnalyticsSender.Reason == TransactionReason.Action)
			{
				analyticsEvent.text2 = "parent's days";
			}
			else
			{
				analyticsEvent.text2 = "bank";
			}
			analyticsEvent.event_id = "6.5";
			if (obj.TransactionID != null)
			{
				// Trim removes leading and trailing characters found in the given set of uppercase
				// letters and dots; characters inside the ID are kept. A null ID falls back to the
				// "coin store" screen name.
				analyticsEvent.screen = obj.TransactionID.Trim("ABCDEFGHIKLMNOPQRSTVXYZ.".ToCharArray());
			}
			else
			{
				analyticsEvent.screen = "coin store";
			}
			// value3 and coin_operations both carry the coin amount for the purchased type.
			analyticsEvent.value3 = UserDataHolder.GetCoinsFromPurchaseType(purchaseTypeFromShopType);
			analyticsEvent.coin_operations = UserDataHolder.GetCoinsFromPurchaseType(purchaseTypeFromShopType);
		}
		else
		{
			// The unlimited branch fixes balance_attempts at 999 and value3 at 3. It does not look
			// up the TaskController.
			analyticsEvent.event_id = "6.8";
			analyticsEvent.balance_attempts = 999;
			// value2 is the time left before a life restores, truncated toward zero. For example,
			// a restore time of 1800 and a timer of 600.7 give 1199.3, which is sent as 1199.
			analyticsEvent.value2 = (int)(Constants.LIVE_RESTORE_TIME - UserDataHolder.GetTimer());
			analyticsEvent.value3 = 3;
			analyticsEvent.screen = "attempt store";
		}
		// The counter is read before it is increased, so this event carries the current number and
		// the next event sent gets the following one.
		analyticsEvent.event_count = app.AnalyticsSender.GetOutTransactionId();
		app.AnalyticsSender.IncreaseOutTransactionId();
		// The table price is sent in cents, truncated by the int cast. For example, 3.99 becomes
		// 399. Types missing from the table give 0.
		analyticsEvent.event_value = (int)(app.PaymentController.GetDefaultPrice(purchaseTypeFromShopType) * 100f);
		Debug.Log(analyticsEvent.event_value);
		// Only the two first-action packs set value6; every other type leaves it at its default.
		switch (purchaseTypeFromShopType)
		{
		case PurchaseType.ActionFirst:
			analyticsEvent.value6 = 2000;
			break;
		case PurchaseType.ActionSecond:
			analyticsEvent.value6 = 3000;
			break;
		}
		analyticsEvent.text3 = ((!AnalyticsSender.ActionOnStart) ? "click checkpoint" : "appstart");
		app.AnalyticsSender.SendEvent(analyticsEvent);
	}

	/// <summary>
	/// Builds the "canceled transaction" event. It mirrors the success event but uses ids 6.6 and
	/// 6.9 and sets no text3 or coin_operations.
	/// </summary>
	private void SendFailedTransactionAnalytics(ShopTypes shType)
	{
		PurchaseType purchaseTypeFromShopType = GetPurchaseTypeFromShopType(shType);
		AppController app = AppController.GetInstance();
		AnalyticsEvent analyticsEvent = new AnalyticsEvent();
		analyticsEvent.event_name = "canceled transaction";
		analyticsEvent.event_category = "transaction";
		bool isUnlimitedReason = false;
		// Only event_label and the unlimited flag are chosen here; the extra text set on the
		// success path is not set on this path.
		switch (AnalyticsSender.Reason)
		{
		case TransactionReason.Moves:
			analyticsEvent.event_label = "get coins for moves";
			break;
		case TransactionReason.Moves5:
			analyticsEvent.event_label = "get coins for moves";
			break;
		case TransactionReason.Item:
			analyticsEvent.event_label = "get coins for item";
			break;
		case TransactionReason.Lives:
			analyticsEvent.event_label = "get coins for attempts";
			break;
		case TransactionReason.Season:
			analyticsEvent.event_label = "get coins for season unlock";
			break;
		case TransactionReason.BribeExplosive:
			analyticsEvent.event_label = "get coins for tile timer";
			break;
		case TransactionReason.BribeSnail:
			analyticsEvent.event_label = "get coins for snail";
			break;
		case TransactionReason.Simple:
			analyticsEvent.event_label = "get coins";
			break;
		case TransactionReason.Action:
			analyticsEvent.event_label = "parent's days";
			break;
		case TransactionReason.UnlimitedMap:
			analyticsEvent.event_label = "get attempts unlim - block start from map";
			isUnlimitedReason = true;
			break;
		case TransactionReason.UnlimitedRetry:
			analyticsEvent.event_label = "get attempts unlim - block retry level";
			isUnlimitedReason = true;
			break;
		case TransactionReason.UnlimitedStore:
			analyticsEvent.event_label = "get attempts unlim - open store click";
			isUnlimitedReason = true;
			break;
		}
		if (!isUnlimitedReason)
		{
			// Same lookup as on the success path; with no TaskController in the scene, the move
			// fields stay at their defaults.
			TaskController taskController = UnityEngine.Object.FindObjectOfType(typeof(TaskController)) as TaskController;
			if (taskController != null)
			{
				TaskData currentTask = taskController.GetCurrentTask();
				analyticsEvent.value2 = currentTask.Terms.Moves - taskController.GetCurrentMoves();
				analyticsEvent.value4 = currentTask.Terms.Moves;
			}
			switch (AnalyticsSender.Reason)
			{
			case TransactionReason.Item:
				analyticsEvent.screen = "level";
				break;
			case TransactionReason.Moves:
				analyticsEvent.screen = "end moves";
				break;
			case TransactionReason.Moves5:
				analyticsEvent.screen = "5moves_button";
				break;
			case TransactionReason.Action:
				if (UserDataHolder.SaleActionCheckpoint)
				{
					analyticsEvent.screen = "coins offer from checkpoint";
				}
				else
				{
					analyticsEvent.screen = "coins offer";
				}
				break;
			case TransactionReason.BribeSnail:
				analyticsEvent.screen = "end snail";
				break;
			case TransactionReason.BribeExplosive:
				analyticsEvent.screen = "end tile timer";
				break;
			default:
				analyticsEvent.screen = "coin store";
				break;
			}
			analyticsEvent.text1 = ShopController.GetNameOfItemFromPurchaseType(purchaseTypeFromShopType);
			if (AnalyticsSender.Reason == TransactionReason.Action)
			{
				analyticsEvent.text2 = "parent's days";
			}
			else
			{
				analyticsEvent.text2 = "bank";
			}
			analyticsEvent.event_id = "6.6";
			analyticsEvent.screen = ((!AnalyticsSender.ActionOnStart) ? "click checkpoint" : "appstart");
			analyticsEvent.value3 = UserDataHolder.GetCoinsFromPurchaseType(purchaseTypeFromShopType);
		}
		else
		{
			// Same time-left calculation as on the success path, truncated when stored in value2.
			float restoreSeconds = Constants.LIVE_RESTORE_TIME - UserDataHolder.GetTimer();
			analyticsEvent.event_id = "6.9";
			analyticsEvent.value2 = (int)restoreSeconds;
			analyticsEvent.value3 = 3;
			analyticsEvent.screen = "attempt store";
		}
		// The counter is read but not increased here, so a cancel event carries the same number
		// that the next successful event will use.
		analyticsEvent.event_count = app.AnalyticsSender.GetOutTransactionId();
		// Price in cents from the fixed table, as on the success path.
		analyticsEvent.event_value = (int)(app.PaymentController.GetDefaultPrice(purchaseTypeFromShopType) * 100f);
		switch (purchaseTypeFromShopType)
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

	/// <summary>
	/// Starts a store purchase for the shop item mapped from the given purchase type. The result
	/// arrives later through the success or failure handlers, not as a return value.
	/// </summary>
	public void PurchaseItem(PurchaseType type)
	{
		ShopController.BuyItem(GetShopTypeFromPurchaseType(type));
	}

	/// <summary>
	/// Maps each purchase type to its store item. Every type not listed, including the Christmas,
	/// Valentine, Springcome and FoolsDay sales and their bonus types, falls to the default and
	/// maps to Coins1.
	/// </summary>
	private ShopTypes GetShopTypeFromPurchaseType(PurchaseType type)
	{
		switch (type)
		{
		case PurchaseType.Action3:
			return ShopTypes.Action3;
		case PurchaseType.Action4:
			return ShopTypes.Action4;
		case PurchaseType.ActionFirst:
			return ShopTypes.ActionFirst;
		case PurchaseType.ActionPurse:
			return ShopTypes.ActionPurse;
		case PurchaseType.ActionSecond:
			return ShopTypes.ActionSecond;
		case PurchaseType.ActionVip:
			return ShopTypes.ActionVip;
		case PurchaseType.ActionVip2:
			return ShopTypes.ActionVip2;
		case PurchaseType.Action39:
			return ShopTypes.Action39;
		case PurchaseType.CoinsPackage1:
			return ShopTypes.Coins1;
		case PurchaseType.CoinsPackage2:
			return ShopTypes.Coins2;
		case PurchaseType.CoinsPackage3:
			return ShopTypes.Coins3;
		case PurchaseType.CoinsPackage4:
			return ShopTypes.Coins4;
		case PurchaseType.CoinsPackage5:
			return ShopTypes.Coins5;
		case PurchaseType.CoinsPackage6:
			return ShopTypes.Coins6;
		case PurchaseType.CoinsPackage7:
			return ShopTypes.Coins7;
		case PurchaseType.CoinsPackage8:
			return ShopTypes.Coins8;
		case PurchaseType.ParentsDay3k:
			return ShopTypes.ParentsDaySale3k;
		case PurchaseType.ParentsDay12k:
			return ShopTypes.ParentsDaySale12k;
		case PurchaseType.PlantTreeSale:
			return ShopTypes.PlantTreeSale;
		case PurchaseType.PlantTreeSaleBonus:
			return ShopTypes.PlantTreeSaleBonus;
		case PurchaseType.Unlimited:
			return ShopTypes.Unlimited;
		default:
			return ShopTypes.Coins1;
		}
	}

	/// <summary>
	/// The inverse of GetShopTypeFromPurchaseType for the same 21 pairs. Any other shop type
	/// becomes CoinsPackage1, so it is recorded and priced as that package.
	/// </summary>
	private PurchaseType GetPurchaseTypeFromShopType(ShopTypes type)
	{
		switch (type)
		{
		case ShopTypes.Action3:
			return PurchaseType.Action3;
		case ShopTypes.Action4:
			return PurchaseType.Action4;
		case ShopTypes.ActionFirst:
			return PurchaseType.ActionFirst;
		case ShopTypes.ActionPurse:
			return PurchaseType.ActionPurse;
		case ShopTypes.ActionSecond:
			return PurchaseType.ActionSecond;
		case ShopTypes.ActionVip:
			return PurchaseType.ActionVip;
		case ShopTypes.ActionVip2:
			return PurchaseType.ActionVip2;
		case ShopTypes.Action39:
			return PurchaseType.Action39;
		case ShopTypes.Coins1:
			return PurchaseType.CoinsPackage1;
		case ShopTypes.Coins2:
			return PurchaseType.CoinsPackage2;
		case ShopTypes.Coins3:
			return PurchaseType.CoinsPackage3;
		case ShopTypes.Coins4:
			return PurchaseType.CoinsPackage4;
		case ShopTypes.Coins5:
			return PurchaseType.CoinsPackage5;
		case ShopTypes.Coins6:
			return PurchaseType.CoinsPackage6;
		case ShopTypes.Coins7:
			return PurchaseType.CoinsPackage7;
		case ShopTypes.Coins8:
			return PurchaseType.CoinsPackage8;
		case ShopTypes.ParentsDaySale3k:
			return PurchaseType.ParentsDay3k;
		case ShopTypes.ParentsDaySale12k:
			return PurchaseType.ParentsDay12k;
		case ShopTypes.PlantTreeSale:
			return PurchaseType.PlantTreeSale;
		case ShopTypes.PlantTreeSaleBonus:
			return PurchaseType.PlantTreeSaleBonus;
		case ShopTypes.Unlimited:
			return PurchaseType.Unlimited;
		default:
			return PurchaseType.CoinsPackage1;
		}
	}

	/// <summary>
	/// Returns the store's price string when it is non-empty. Otherwise it builds one from the
	/// table price followed by " $". For example, CoinsPackage2 with no store data gives 3.99 then
	/// " $".
	/// </summary>
	public string GetPriceForPackage(PurchaseType type)
	{
		ShopTypes shopTypeFromPurchaseType = GetShopTypeFromPurchaseType(type);
		string priceForItem = ShopController.GetPriceForItem(shopTypeFromPurchaseType);
		if (!string.IsNullOrEmpty(priceForItem))
		{
			return priceForItem;
		}
		// The float is formatted with the current culture, so the decimal separator can differ
		// between devices.
		return GetDefaultPrice(type) + " $";
	}

	/// <summary>
	/// The store value is used only when it is above zero; zero or a negative number counts as
	/// missing and falls back to the table price.
	/// </summary>
	public double GetPriceValueForPackage(PurchaseType type)
	{
		ShopTypes shopTypeFromPurchaseType = GetShopTypeFromPurchaseType(type);
		double priceValueForItem = ShopController.GetPriceValueForItem(shopTypeFromPurchaseType);
		if (priceValueForItem > 0.0)
		{
			return priceValueForItem;
		}
		return GetDefaultPrice(type);
	}

	/// <summary>
	/// Uses the store's currency code when it is non-empty, otherwise the dollar sign.
	/// </summary>
	public string GetCurrencyForPackage(PurchaseType type)
	{
		ShopTypes shopTypeFromPurchaseType = GetShopTypeFromPurchaseType(type);
		string currencyCodeForItem = ShopController.GetCurrencyCodeForItem(shopTypeFromPurchaseType);
		return string.IsNullOrEmpty(currencyCodeForItem) ? "$" : currencyCodeForItem;
	}

	/// <summary>
	/// Fixed fallback prices, matched by purchase type. Any type not listed returns 0, and then the
	/// analytics value is 0 and the fallback price string starts with 0.
	/// </summary>
	public float GetDefaultPrice(PurchaseType type)
	{
		switch (type)
		{
		case PurchaseType.CoinsPackage1:
			return 1.99f;
		case PurchaseType.CoinsPackage2:
			return 3.99f;
		case PurchaseType.CoinsPackage3:
			return 19.99f;
		case PurchaseType.CoinsPackage4:
			return 64.99f;
		case PurchaseType.ActionFirst:
			return 1.99f;
		case PurchaseType.ActionSecond:
			return 3.99f;
		case PurchaseType.ActionVip:
			return 69.99f;
		case PurchaseType.ActionPurse:
			return 0.99f;
		case PurchaseType.Action39:
			return 9.99f;
		case PurchaseType.Unlimited:
			return 3f;
		case PurchaseType.CoinsPackage5:
			return 1.99f;
		case PurchaseType.CoinsPackage6:
			return 8.99f;
		case PurchaseType.CoinsPackage7:
			return 16.99f;
		case PurchaseType.CoinsPackage8:
			return 49.99f;
		case PurchaseType.Action3:
			return 0.99f;
		case PurchaseType.Action4:
			return 4.99f;
		case PurchaseType.ActionVip2:
			return 39.99f;
		case PurchaseType.CristmasSale:
			return 6.99f;
		case PurchaseType.CristmasSaleBonus:
			return 6.99f;
		case PurchaseType.ValentineSale:
			return 6.99f;
		case PurchaseType.ValentineSaleBonus:
			return 6.99f;
		case PurchaseType.SpringcomeSale:
			return 7f;
		case PurchaseType.SpringcomeSaleBonus:
			return 7f;
		case PurchaseType.FoolsDaySale:
			return 7f;
		case PurchaseType.FoolsDaySaleBonus:
			return 7f;
		case PurchaseType.PlantTreeSale:
			return 7f;
		case PurchaseType.PlantTreeSaleBonus:
			return 7f;
		case PurchaseType.ParentsDay3k:
			return 7f;
		case PurchaseType.ParentsDay12k:
			return 25f;
		default:
			return 0f;
		}
	}

	/// <summary>
	/// Builds the struck-through "old" price from the price of CoinsPackage5 times a per-type
	/// multiplier. Types not listed use 1, so their old price is just that base price. For example,
	/// CoinsPackage7 with no store price gives 1.99 × 15, about 29.85.
	/// </summary>
	public double GetOldPrice(PurchaseType type)
	{
		int multiplier = 1;
		switch (type)
		{
		case PurchaseType.CoinsPackage6:
			multiplier = 5;
			break;
		case PurchaseType.CoinsPackage7:
			multiplier = 15;
			break;
		case PurchaseType.CoinsPackage8:
			multiplier = 35;
			break;
		case PurchaseType.Action3:
			multiplier = 1;
			break;
		case PurchaseType.Action4:
			multiplier = 15;
			break;
		case PurchaseType.ActionVip2:
			multiplier = 35;
			break;
		}
		// The base comes from GetPriceValueForPackage, so the old price uses the store's value for
		// CoinsPackage5 when one is reported, and the table's 1.99 otherwise.
		return GetPriceValueForPackage(PurchaseType.CoinsPackage5) * multiplier;
	}
}
