/*
 * Coordinates the in-level bonuses. It listens to every bonus button and decides whether a press
 * uses a stocked bonus, buys one with coins, or opens the bank window. It then arms the matching
 * effect (Hoop, Dolphin or field tornado selection) while showing the description panel and hiding
 * the other GUI. Each effect gets a start callback that charges for the bonus and an end callback,
 * ShowButtons, that restores the GUI. In tutorial mode nothing is charged, and the first use ends
 * tutorial mode.
 */
using System;
using UnityEngine;
public class BonusesController : MonoBehaviour
{
	[SerializeField]
	private BonusButtonController[] buttons;

	public FieldController FieldController;

	public Dolphin Dolphin;

	public Hoop Hoop;

	public GameObject[] AnotherGUI;

	public FieldTutorialsContoller TutorialController;

	[SerializeField]
	private BonusDescriptionController _descriptionController;

	/// <summary>
	/// When set, every press proceeds as a coin use without input or stock checks, and the charge
	/// step is skipped; ConsumeBounsOrCoins clears it on the first use.
	/// </summary>
	private bool _tutorialMode;

	public BonusesController()
	{
	}

	public void StartTutorialMode()
	{
		this._tutorialMode = true;
	}

	public void EndTutorialMode()
	{
		this._tutorialMode = false;
	}

	private void Start()
	{
		foreach (BonusButtonController bonusButtonController in this.buttons)
		{
			bonusButtonController.Init(this.FieldController);
		}
		this.RefreshIcons();
	}

	private void RefreshIcons()
	{
		foreach (BonusButtonController bonusButtonController in this.buttons)
		{
			bonusButtonController.RefreshButton();
		}
	}

	/// <summary>
	/// Paired with OnDisable, so a disabled controller receives no presses or cancels.
	/// </summary>
	private void OnEnable()
	{
		foreach (BonusButtonController bonusButtonController in this.buttons)
		{
			bonusButtonController.OnBonusButtonPressed += new Action<BonusTypes>(this.CheckAndUse);
		}
		this._descriptionController.OnCancelButtonPressed += new Action<BonusTypes>(this.OnCancelButtonClick);
	}

	private void OnDisable()
	{
		foreach (BonusButtonController bonusButtonController in this.buttons)
		{
			bonusButtonController.OnBonusButtonPressed -= new Action<BonusTypes>(this.CheckAndUse);
		}
		this._descriptionController.OnCancelButtonPressed -= new Action<BonusTypes>(this.OnCancelButtonClick);
	}

	private bool IsHasMoney(int money)
	{
		return UserDataHolder.GetCoins() > money;
	}

	private void CheckAndUse(BonusTypes type)
	{
		if (!this._tutorialMode)
		{
			// Outside tutorial mode, presses are ignored while the field reports input as locked.
			if (this.FieldController.GetInputLockedState())
			{
				return;
			}
			// A stocked bonus is used first; coins are spent only when the stock is empty and
			// CheckCoins accepts the bonus price.
			if (UserDataHolder.CheckBonus(type))
			{
				this.PrepareUseBonus(type, false);
			}
			else if (UserDataHolder.CheckCoins(UserDataHolder.GetBonusPrice(type)))
			{
				this.PrepareUseBonus(type, true);
			}
			else
			{
				// Not enough coins: the analytics item is set from the bonus type (SingleTile as
				// Hoop, LineVertical as Dolphin, Mixer as Tornado). The bank window then opens,
				// and the price is passed to its not-enough-coins event.
				AnalyticsSender.Reason = TransactionReason.Item;
				switch (type)
				{
				case BonusTypes.SingleTile:
					AnalyticsSender.Item = TransactionItem.Hoop;
					break;
				case BonusTypes.LineVertical:
					AnalyticsSender.Item = TransactionItem.Dolphin;
					break;
				case BonusTypes.Mixer:
					AnalyticsSender.Item = TransactionItem.Tornado;
					break;
				}
				AnalyticsSender.Reason = TransactionReason.Item;
				BankWindow bankWindow = AppController.GetInstance().WindowsController.ShowWindow(WindowType.Bank) as BankWindow;
				bankWindow.SetReason(BankWindowReason.Items);
				bankWindow.SendNotEnoughCoinsAnalytics(UserDataHolder.GetBonusPrice(type));
			}
		}
		else
		{
			// In tutorial mode the press goes straight through as a coin use; ConsumeBounsOrCoins
			// then skips the charge.
			this.PrepareUseBonus(type, true);
		}
	}

	/// <summary>
	/// The effect is armed first, then the tutorial is notified and the panel shown. Charging
	/// happens later, when the effect's start callback fires.
	/// </summary>
	private void PrepareUseBonus(BonusTypes type, bool coins)
	{
		switch (type)
		{
		case BonusTypes.SingleTile:
			this.PrepareUseHoop(coins);
			break;
		case BonusTypes.LineVertical:
			this.PrepareUseDolphin(coins);
			break;
		case BonusTypes.Mixer:
			this.PrepareUseTornado(coins);
			break;
		}
		this.TutorialController.OnBonusSelected();
		this.ShowBonusDescription(type);
	}

	private void PrepareUseHoop(bool coins)
	{
		// Hoop receives ShowButtons as its end callback and the charge as its start callback;
		// Dolphin follows the same pattern.
		this.Hoop.Use(new Action(this.ShowButtons), delegate
		{
			this.ConsumeBounsOrCoins(BonusTypes.SingleTile, coins);
		});
	}

	private void PrepareUseDolphin(bool coins)
	{
		this.Dolphin.Use(new Action(this.ShowButtons), delegate
		{
			this.ConsumeBounsOrCoins(BonusTypes.LineVertical, coins);
		});
	}

	private void PrepareUseTornado(bool coins)
	{
		// The tornado uses field selection directly, with no separate component.
		this.FieldController.PrepareSelectionMode(delegate(BaseItem item)
		{
			this.OnTornadoSelectionFinished(item, coins);
		});
	}

	private void OnTornadoSelectionFinished(BaseItem item, bool coins)
	{
		// A null selection means aiming was cancelled: the buttons come back, nothing is charged.
		// Otherwise it charges as soon as the tornado item is selected, before the effect runs.
		if (item == null)
		{
			this.ShowButtons();
			return;
		}
		this.ConsumeBounsOrCoins(BonusTypes.Mixer, coins);
		this.FieldController.UseTornado(new Action(this.ShowButtons));
	}

	/// <summary>
	/// Charge step shared by all three bonuses. Outside tutorial mode it spends either coins or one
	/// stocked bonus and sends the matching analytics event; in tutorial mode it only ends the
	/// tutorial. The buttons are then refreshed so their counts match the new stock.
	/// </summary>
	private void ConsumeBounsOrCoins(BonusTypes type, bool coins)
	{
		if (!this._tutorialMode)
		{
			if (coins)
			{
				UserDataHolder.UseBonusWithCoins(type);
				this.SendUseBonusWithCoinsAnalytics(type);
			}
			else
			{
				UserDataHolder.UseBonus(type);
				this.SendUseBonusAnalytics(type);
			}
		}
		else
		{
			this.EndTutorialMode();
		}
		this.RefreshIcons();
		this.TutorialController.OnBonusUseStarted();
	}

	/// <summary>
	/// Purchase event 4.2: event_count takes the current inner transaction id, which is then
	/// advanced, so each purchase gets the next id.
	/// </summary>
	private void SendUseBonusWithCoinsAnalytics(BonusTypes type)
	{
		AppController instance = AppController.GetInstance();
		int bonusPrice = UserDataHolder.GetBonusPrice(type);
		AnalyticsEvent analyticsEvent = new AnalyticsEvent();
		analyticsEvent.event_name = "get item";
		analyticsEvent.event_category = "purchase";
		analyticsEvent.screen = "level";
		analyticsEvent.event_id = "4.2";
		switch (type)
		{
		case BonusTypes.LineVertical:
			analyticsEvent.event_label = "plow";
			break;
		case BonusTypes.SingleTile:
			analyticsEvent.event_label = "pitchfork";
			break;
		case BonusTypes.Mixer:
			analyticsEvent.event_label = "tornado";
			break;
		}
		analyticsEvent.event_count = instance.AnalyticsSender.GetInnerTransactionId();
		instance.AnalyticsSender.IncreaseInnerTransactionId();
		analyticsEvent.coin_operations = bonusPrice;
		analyticsEvent.item_operations = 1;
		// value2 is the task's Moves minus GetCurrentMoves (for example, 20 and 5 give 15), and
		// value4 is the task's Moves. If no TaskController is found in the scene, both stay unset.
		TaskController taskController = UnityEngine.Object.FindObjectOfType(typeof(TaskController)) as TaskController;
		if (taskController != null)
		{
			TaskData currentTask = taskController.GetCurrentTask();
			analyticsEvent.value2 = currentTask.Terms.Moves - taskController.GetCurrentMoves();
			analyticsEvent.value4 = currentTask.Terms.Moves;
		}
		instance.AnalyticsSender.SendEvent(analyticsEvent);
	}

	/// <summary>
	/// Use event 4.1 counts with the consume id instead of the transaction id. It takes value2 from
	/// UsedSteps through the field's TaskController rather than searching the scene.
	/// </summary>
	private void SendUseBonusAnalytics(BonusTypes type)
	{
		AnalyticsSender analyticsSender = AppController.GetAnalyticsSender();
		AnalyticsEvent analyticsEvent = new AnalyticsEvent();
		analyticsEvent.event_name = "use item";
		analyticsEvent.event_category = "spend resource";
		analyticsEvent.event_id = "4.1";
		analyticsEvent.screen = "level";
		switch (type)
		{
		case BonusTypes.LineVertical:
			analyticsEvent.event_label = "plow";
			break;
		case BonusTypes.SingleTile:
			analyticsEvent.event_label = "pitchfork";
			break;
		case BonusTypes.Mixer:
			analyticsEvent.event_label = "tornado";
			break;
		}
		analyticsEvent.event_count = analyticsSender.GetConsumeId();
		analyticsSender.IncreaseConsumeId();
		analyticsEvent.item_operations = 1;
		analyticsEvent.value2 = this.FieldController.TaskController.UsedSteps;
		analyticsEvent.value4 = this.FieldController.TaskController.GetCurrentTask().Terms.Moves;
		analyticsSender.SendEvent(analyticsEvent);
	}

	private void ShowBonusDescription(BonusTypes type)
	{
		this._descriptionController.ShowDescription(type);
		this.EnableAnotherGUI(false);
	}

	/// <summary>
	/// End callback for every effect: it refreshes the counts, hides the panel, restores the other
	/// GUI and tells the tutorial the use has ended.
	/// </summary>
	private void ShowButtons()
	{
		this.RefreshIcons();
		this._descriptionController.HideDescription();
		this.EnableAnotherGUI(true);
		this.TutorialController.OnBonusUseEnded();
	}

	private void EnableAnotherGUI(bool enabled)
	{
		for (int i = 0; i < this.AnotherGUI.Length; i++)
		{
			this.AnotherGUI[i].SetActive(enabled);
		}
	}

	/// <summary>
	/// Only selection mode is ended here; unlike ShowButtons, this does not refresh the buttons or
	/// notify the tutorial.
	/// </summary>
	private void OnCancelButtonClick(BonusTypes type)
	{
		if (this.FieldController.GetSelectionModeState())
		{
			this.FieldController.EndSelectionMode();
		}
		this.EnableAnotherGUI(true);
		this._descriptionController.HideDescription();
	}
}
