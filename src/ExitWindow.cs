/*
 * Confirms leaving either the current level or the whole app, chosen by the serialized _levelExit
 * flag. In level mode, Start sends a view event and keeps it in _startEvent. Confirming then
 * closes with true and resends that same event object, rewritten as the exit event. In app mode,
 * confirming logs a close-app event and quits. Decline and close both close with false.
 */
using System;
using UnityEngine;

public class ExitWindow : BaseWindow
{
    public tk2dUIItem DeclineButton;
    public tk2dUIItem ConfirmButton;
    public tk2dUIItem CloseButton;
    
    private AnalyticsEvent _startEvent;
    [SerializeField]
    private bool _levelExit;
    private Action<Boolean> _callback;
    public GameObject[] windowTexts;

    public void Init(Action<Boolean> callback)
    {
        _callback = callback;
    }

    public void Start()
    {
        if (_levelExit)
        {
            TaskController tc = FindObjectOfType(typeof(TaskController)) as TaskController;
            if (tc != null)
            {
                SendAnalytics(tc);
            }
        }
        foreach (GameObject windowText in windowTexts)
        {
            windowText.GetComponent<TextMeshController>().ChangeFontOfText();
        }
    }
    private void SendAnalytics(TaskController tc) 
    {
        AppController ac = AppController.GetInstance();
        TaskData taskData = tc.GetCurrentTask();
        AnalyticsEvent analyticsEvent = new AnalyticsEvent();

        analyticsEvent.event_name = "view exit level screen";
        analyticsEvent.event_category = "screen view";
        analyticsEvent.screen = "level exit";
        analyticsEvent.event_id = "2.8";
        // The view event counts earlier attempts (attempt minus one), while the exit event sends
        // the attempt itself. value2 is the move limit minus GetCurrentMoves, so 25 and 7 give 18.
        // value5 is the season counted from one.
        analyticsEvent.event_count = UserDataHolder.GetLevelAttempt(ac.currentSeason, ac.currentLevel) - 1;
        analyticsEvent.value2 = taskData.Terms.Moves - tc.GetCurrentMoves();
        analyticsEvent.value4 = taskData.Terms.Moves;
        analyticsEvent.value5 = ac.currentSeason + 1;
        _startEvent = analyticsEvent;
        ac.AnalyticsSender.SendEvent(analyticsEvent);
    }

    private void OnEnable()
    {
        DeclineButton.OnClickUIItem += OnDeclineButtonPressed;
        ConfirmButton.OnClickUIItem += OnConfirmButtonPressed;
        CloseButton.OnClickUIItem += OnDeclineButtonPressed;
    }

    private void OnDisable()
    {
        DeclineButton.OnClickUIItem -= OnDeclineButtonPressed;
        ConfirmButton.OnClickUIItem -= OnConfirmButtonPressed;
        CloseButton.OnClickUIItem -= OnDeclineButtonPressed;
    }

    private void OnConfirmButtonPressed(tk2dUIItem obj)
    {
        if (_levelExit)
        {
            // The window closes and the callback runs before the exit analytics are sent.
            CloseWindow(true);
            EndExitLevelAnalytics(FindObjectOfType(typeof(TaskController)) as TaskController);
        }
        else
        {
            SendExit();
            Application.Quit();
        }
    }

    private void EndExitLevelAnalytics(TaskController tc) 
    {

        AppController ac = AppController.GetInstance();
        TaskData taskData = tc.GetCurrentTask();

        // The stored view event is overwritten in place. Any field not set here keeps the value
        // from the view event.
        _startEvent.event_name = "exit game";
        _startEvent.event_category = "end game";
        _startEvent.screen = "level lose";
        _startEvent.event_id = "2.9";
        _startEvent.event_count = UserDataHolder.GetLevelAttempt(ac.currentSeason, ac.currentLevel);
        _startEvent.value2 = taskData.Terms.Moves - tc.GetCurrentMoves();
        _startEvent.value4 = taskData.Terms.Moves;
        _startEvent.value5 = ac.currentSeason + 1;
        ac.AnalyticsSender.SendEvent(_startEvent);
    }

    private void SendExit() 
    {
        AppController ac = AppController.GetInstance();
        AnalyticsEvent analyticsEvent = new AnalyticsEvent();
        analyticsEvent.event_name = "close app";
        analyticsEvent.event_category = "navigation";
        analyticsEvent.screen = "settings";
        analyticsEvent.event_id = "10.18";
        
        ac.AnalyticsSender.SendEvent(analyticsEvent);
    }

    private void OnDeclineButtonPressed(tk2dUIItem obj)
    {
        CloseWindow(false);
    }

    /// <summary>
    /// OnWindowClose runs first. The callback is optional and gets true for confirm, false for
    /// decline or close.
    /// </summary>
    private void CloseWindow(Boolean result)
    {
        OnWindowClose();
        if (_callback != null)
        {
            _callback(result);
        }

    }
}
