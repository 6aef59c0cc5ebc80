/*
 * Window shown after a lost level, offering back or replay and reporting the choice to the caller
 * as a bool through the callback from AddCallback. Replay reports true only when lives remain;
 * with none it opens the buy-lives window for a retry and stays open.
 */
using UnityEngine;

public class LooseWindow : BaseWindow
{
    public tk2dUIItem BackButton;
    public tk2dUIItem ReplayButton;

    private System.Action<bool> _callback;

    public GameObject[] windowTexts;

    public void AddCallback(System.Action<bool> callback)
    {
        _callback = callback;
    }

    void Start()
    {
        foreach (GameObject go in windowTexts)
        {
            go.GetComponent<TextMeshController>().ChangeFontOfText();
        }
    }

    void OnEnable()
    {
        BackButton.OnClickUIItem += OnBackButtonClick;
        ReplayButton.OnClickUIItem += OnReplayButtonClick;
    }

    void OnDisable()
    {
        BackButton.OnClickUIItem -= OnBackButtonClick;
        ReplayButton.OnClickUIItem -= OnReplayButtonClick;
    }

    private void OnBackButtonClick(tk2dUIItem obj)
    {
        // Back clears the replay statistics flag before closing with false.
        UserDataHolder.statisticsPlayerReplay = false;
        CloseWindow(false);
    }

    private void OnReplayButtonClick(tk2dUIItem obj)
    {
        // With the ingameReplayButtonTimes flag set, replay acts like back and closes with false,
        // though without clearing statisticsPlayerReplay.
        if (!UserDataHolder.ingameReplayButtonTimes)
        {
            if (UserDataHolder.GetLives() > 0)
            {
                CloseWindow(true);
            }
            else
            {
                BuyLivesWindow window = AppController.GetInstance().WindowsController.ShowWindow(WindowType.BuyLives) as BuyLivesWindow;
                // This window is not closed here, so the player returns to it after the buy-lives
                // window.
                window.Init(BuyLivesReason.Retry);
            }
        }
        else
        {
            CloseWindow(false);
        }
    }

    private void CloseWindow(bool replay)
    {
        Debug.Log("CloseWindow _callback is null? " + (_callback == null) + " replay = " + replay);

        // The callback is optional; the window closes even when none was set.
        if (_callback != null)
        {
            _callback(replay);
        }

        OnWindowClose();
    }
}
