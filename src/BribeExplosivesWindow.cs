/*
 * Offers, during a level, to spend coins on the explosive-timer bribe instead of replaying. Each
 * button writes the outcome to the scene's TaskController through bribeResult and clears
 * openedBribeWindow before closing. When coins are short, the coin store opens on top of this
 * window, with the bribe as the analytics reason.
 */
using UnityEngine;

public class BribeExplosivesWindow : BaseWindow 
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

        // The price grows linearly with bribeExplosiveTimes: times 1 shows COINS_BRIBE_BOMB, and
        // times 3 adds two COINS_BRIBE_BOMB_ITERATION steps to it.
        AmountText.Text = (Constants.COINS_BRIBE_BOMB_ITERATION * (UserDataHolder.bribeExplosiveTimes - 1) + Constants.COINS_BRIBE_BOMB).ToString();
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
        CloseBribeExplWindow();
    }

    private void OnBribeButtonClick(tk2dUIItem obj)
    {
        // On success, the level's coin display is refreshed and the window closes. On failure,
        // this window stays open beneath the store.
        if (UserDataHolder.TryToConsumeBribeForExplosives())
        {
            TaskController taskController = FindObjectOfType(typeof(TaskController)) as TaskController;
            taskController.RefreshInGameCoins();
            taskController.bribeResult = true;
            CloseBribeExplWindow();
        }
        else
        {
            // The reason is set before the store opens, so the store's analytics use the tile
            // timer labels.
            AnalyticsSender.Reason = TransactionReason.BribeExplosive;
            BankWindow wind = AppController.GetInstance().WindowsController.ShowWindow(WindowType.Bank) as BankWindow;
            wind.SetReason(BankWindowReason.OpenStore);
            wind.SendNotEnoughCoinsAnalytics(UserDataHolder.priceOfExplosivesAttempt);
        }
    }

    private void OnCloseButtonPressed(tk2dUIItem obj)
    {
        TaskController taskController = FindObjectOfType(typeof(TaskController)) as TaskController;
        // Unlike replay, closing also clears the field's explosion timeout flag.
        taskController.FieldController.bribeExplosionTimeout = false;
        taskController.bribeResult = false;
        CloseBribeExplWindow();
    }

    private void CloseBribeExplWindow()
    {
        TaskController taskController = FindObjectOfType(typeof(TaskController)) as TaskController;
        taskController.openedBribeWindow = false;
        OnWindowClose();
    }
}
