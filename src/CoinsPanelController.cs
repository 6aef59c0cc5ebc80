/*
 * Shows the player's coin count and opens the bank window when the coins button is clicked. The
 * text refreshes at start, on every UserDataHolder coin change and, in the "game" scene only,
 * after a TaskController purchase.
 */
using System;
using UnityEngine;

public class CoinsPanelController : MonoBehaviour
{
	public TextMeshController CoinsText;

	public tk2dUIItem CoinsButton;

	private TaskController tc;

	private void Start()
	{
		tc = UnityEngine.Object.FindObjectOfType(typeof(TaskController)) as TaskController;
		if (Application.loadedLevelName.Equals("game"))
		{
			// Only the "game" scene subscribes here, and OnDisable unsubscribes under the same
			// check.
			tc.OnBuySomething += RefreshCoinsText;
		}
		RefreshCoinsText();
	}

	private void RefreshCoinsText()
	{
		CoinsText.Text = UserDataHolder.GetCoins().ToString();
		CoinsText.Commit();
	}

	private void OnEnable()
	{
		CoinsButton.OnClickUIItem += OnCoinsButtonPressed;
		UserDataHolder.OnCoinsChanged += OnCoinsChanged;
	}

	private void OnDisable()
	{
		CoinsButton.OnClickUIItem -= OnCoinsButtonPressed;
		UserDataHolder.OnCoinsChanged -= OnCoinsChanged;
		if (Application.loadedLevelName.Equals("game"))
		{
			tc.OnBuySomething -= RefreshCoinsText;
		}
	}

	private void OnCoinsButtonPressed(tk2dUIItem obj)
	{
		// The analytics reason is set before the bank window opens.
		AnalyticsSender.Reason = TransactionReason.Simple;
		BankWindow bankWindow = AppController.GetInstance().WindowsController.ShowWindow(WindowType.Bank) as BankWindow;
		bankWindow.SetReason(BankWindowReason.OpenStore);
	}

	private void OnCoinsChanged()
	{
		RefreshCoinsText();
	}
}
