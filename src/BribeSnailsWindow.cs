/*
 * Offers, during a level, to spend coins on the snail bribe instead of replaying. Each button
 * writes the outcome to the scene's TaskController through bribeResult and clears
 * openedBribeWindow before closing. When coins are short, the coin store opens on top of this
 * window, with the snail bribe as the analytics reason.
 */
using UnityEngine;

public class BribeSnailsWindow : BaseWindow
{
    public tk2dUIItem CloseButton;
    public tk2dUIItem buyButton;
    public tk2dUIItem replayButton;
    public TextMeshController AmountText;
    public GameObject[] windowTexts;

    private void OnEnable()
    {
        CloseButton.OnClickUIItem += OnCloseButtonPressed;
        replayButton.OnClickUIItem += OnReplayButtonClick;
        buyButton.OnClickUIItem += OnBribeButtonClick;

        foreach (var curText in windowTexts)
        {
            curText.GetComponent<TextMeshController>().ChangeFontOfText();
        }

        // The price grows linearly with bribeSnailsTimes: times 1 shows COINS_BRIBE_SNAIL, and
        // times 3 adds two COINS_BRIBE_SNAIL_ITERATION steps to it.
        AmountText.Text = (Constants.COINS_BRIBE_SNAIL_ITERATION * (UserDataHolder.bribeSnailsTimes - 1) + Constants.COINS_BRIBE_SNAIL).ToString();
        AmountText.Commit();
    }

    private void OnDisable()
    {
        CloseButton.OnClickUIItem -= OnCloseButtonPressed;
        replayButton.OnClickUIItem -= OnReplayButtonClick;
        buyButton.OnClickUIItem -= OnBribeButtonClick;
    }

    private void OnReplayButtonClick(tk2dUIItem obj)
    {
        TaskController taskController = FindObjectOfType(typeof(TaskController)) as TaskController;
        taskController.bribeResult = false;
        CloseBribeSnailWindow();
    }

    private void OnBribeButtonClick(tk2dUIItem obj)
    {
        // On success, the level's coin display is refreshed and the window closes. On failure,
        // this window stays open beneath the store.
        if (UserDataHolder.TryToConsumeBribeForSnails())
        {
            TaskController taskController = FindObjectOfType(typeof(TaskController)) as TaskController;
            taskController.RefreshInGameCoins();
            taskController.bribeResult = true;
            CloseBribeSnailWindow();
        }
        else
        {
            // The reason is set before the store opens, so the store's analytics use the snail
            // labels.
            AnalyticsSender.Reason = TransactionReason.BribeSnail;
            BankWindow wind = AppController.GetInstance().WindowsController.ShowWindow(WindowType.Bank) as BankWindow;
            wind.SetReason(BankWindowReason.OpenStore);
            wind.SendNotEnoughCoinsAnalytics(UserDataHolder.priceOfSnailAttempt);
        }
    }

    private void OnCloseButtonPressed(tk2dUIItem obj)
    {
        // Closing reports the same result as replay, setting bribeResult to false.
        TaskController taskController = FindObjectOfType(typeof(TaskController)) as TaskController;
        taskController.bribeResult = false;
        CloseBribeSnailWindow();
    }

    public void CloseBribeSnailWindow()
    {
        TaskController taskController = FindObjectOfType(typeof(TaskController)) as TaskController;
        taskController.openedBribeWindow = false;
        OnWindowClose();
    }
}
