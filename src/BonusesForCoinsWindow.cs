/*
 * Shows progress toward a 1500-coin goal with an animated bar and a countdown to the end of the
 * day. When the stored total reaches 1500, the window caps the value, hides its buttons, plays the
 * bar animation and then gives the next of three gifts in rotation, opening a reward window. The
 * last total shown is saved, so the next opening animates from it. The timer coroutine runs while
 * _timerControl is true and closes the window once the end time has passed.
 */
using UnityEngine;
using System.Collections;
using System;

public class BonusesForCoinsWindow : BaseInfoWindow
{
    private bool _fromCheckpoint;

    private SocialWorker sw;

    public tk2dSlicedSprite barSprite;
    public tk2dUIItem PurchaseButton;
    public tk2dSprite BonusPic;
    public TextMeshController Price;
    public TextMeshController TimerText;

    private bool _timerControl;

    /// <summary>
    /// Sends the view event at once, so the checkpoint flag must be passed here and cannot be set
    /// later.
    /// </summary>
    public void Init(bool fromCheckpoint)
    {
        _fromCheckpoint = fromCheckpoint;
        SendViewWindowData();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        sw = AppController.GetInstance().SocialWorker;

        PurchaseButton.OnClickUIItem += OnPurchaseButtonPressed;

        foreach (var curText in windowTexts)
        {
            if (curText != null)
            {
                curText.GetComponent<TextMeshController>().ChangeFontOfText();
            }
        }

        // Set before the timer coroutine starts; OnDisable clears it, so the loop ends at its next
        // check.
        _timerControl = true;
        UpdatePicture();
        StartCoroutine(CalculateSumOfCoins());
        StartCoroutine(EndActionTimer());
    }
    
    protected override void OnDisable()
    {
        base.OnDisable();

        _timerControl = false;
        PurchaseButton.OnClickUIItem -= OnPurchaseButtonPressed;
    }

    private void OnPurchaseButtonPressed(tk2dUIItem item)
    {
        CloseWindow();
    }

    private IEnumerator CalculateSumOfCoins()
    {
        // Totals above the goal are capped to 1500, and the close and purchase buttons are hidden
        // so the gift sequence runs to its end.
        int sumOfCoins = UserDataHolder.GetBonusesForCoinsCoins();
        if (sumOfCoins >= 1500)
        {
            sumOfCoins = 1500;
            CloseButton.gameObject.SetActive(false);
            PurchaseButton.gameObject.SetActive(false);
        }
        Price.Text = sumOfCoins.ToString();
        Price.Commit();

        // The gift is given only after the bar animation has finished.
        yield return StartCoroutine(BarAnimation(sumOfCoins));
        if (sumOfCoins >= 1500)
        {
            GiveAGift();
        }
        // Saved so that the next opening animates from this total, for example from 600 to 900
        // rather than from zero.
        UserDataHolder.BonusesForCoinsPreviousCoins = sumOfCoins;
        yield return null;
    }

    private IEnumerator BarAnimation(int max)
    {
        // With no coins, the bar renderer is hidden and nothing animates.
        if (max == 0)
        {
            Price.Text = max.ToString();
            Price.Commit();
            barSprite.GetComponent<Renderer>().enabled = false;
        }
        else
        {
            barSprite.GetComponent<Renderer>().enabled = true;

        
            int frames = 30;
            int startCoins = UserDataHolder.BonusesForCoinsPreviousCoins;
            int finishCoins = max;
            float barGradeSize = 3.54f;
            // Bar width is 50 plus 354 for a full goal. For example, 750 coins give 0.5 * 100 *
            // 3.54 + 50 = 227, and 1500 coins give 404.
            float startPos = startCoins / 1500f * 100f * barGradeSize + 50f;
            float finishPos = finishCoins / 1500f * 100f * barGradeSize + 50f;
            float deltaPos = (finishPos - startPos) / frames;
            float currentPos = startPos;
            float currentCoins = (float)startCoins;
            float deltaCoins = ((float)finishCoins - startCoins) / frames;

            if (startCoins == finishCoins)
            {
                Price.Text = finishCoins.ToString();
                Price.Commit();
                barSprite.dimensions = new Vector2(finishPos, 43);
            }
            else
            {
                // Runs 29 of the 30 steps by adding the deltas. The final step below writes the
                // exact finish values, so float rounding cannot leave the bar or the price short.
                for (int i = 0; i < frames - 1; i++)
                {
                    currentCoins += deltaCoins;
                    Price.Text = ((int)currentCoins).ToString();
                    Price.Commit();
                    currentPos += deltaPos;
                    barSprite.dimensions = new Vector2(currentPos, 43);
                    // When the goal is reached, the bar steps every 0.03 s, about 0.9 s in all,
                    // instead of once per frame.
                    if (max == 1500)
                    {
                        yield return new WaitForSeconds(0.03f);
                    }
                    else
                    {
                        yield return new WaitForEndOfFrame();
                    }
                }
                currentCoins += deltaCoins;
                Price.Text = finishCoins.ToString();
                Price.Commit();
                currentPos += deltaPos;
                barSprite.dimensions = new Vector2(finishPos, 43);
            }
        }
        yield return null;
    }

    private IEnumerator EndActionTimer()
    {
        // The end time is read once, when the coroutine starts.
        System.DateTime endTime = UserDataHolder.BonusesForCoinsGetDayEnd();
        while (_timerControl)
        {
            TimeSpan span = endTime - DateTime.Now;
            // Fires once every part of the remaining span is zero or negative. It then resets the
            // coin total and closes the window.
            if (span.Days <= 0 && span.Hours <= 0 && span.Minutes <= 0 && span.Seconds <= 0)
            {
                UserDataHolder.ResetAmountsOfCoins();
                CloseWindow();
            }
            // Days are folded into hours, and each part under 10 gets a leading zero, so 1 day 2 h
            // 5 min 9 s shows 26:05:09.
            int hours = span.Days * 24 + span.Hours;
            string myHours;
            if (hours / 10 == 0)
            {
                myHours = "0" + hours;
            }
            else
            {
                myHours = "" + hours;
            }
            string myMinutes;
            if (span.Minutes / 10 == 0)
            {
                myMinutes = "0" + span.Minutes;
            }
            else
            {
                myMinutes = "" + span.Minutes;
            }
            string mySeconds;
            if (span.Seconds / 10 == 0)
            {
                mySeconds = "0" + span.Seconds;
            }
            else
            {
                mySeconds = "" + span.Seconds;
            }
            TimerText.Text = myHours + ":" + myMinutes + ":" + mySeconds;
            TimerText.Commit();
            yield return new WaitForSeconds(1f);
        }
        yield return null;
    }

    private void CloseWindow()
    {
        OnWindowClose();
    }

    private void GiveAGift()
    {
        // The gift index cycles 0, 1, 2, 0, and the new index drives both the analytics label and
        // the reward consumed.
        if (UserDataHolder.BonusesForCoinsLastGift == 2)
        {
            UserDataHolder.BonusesForCoinsLastGift = 0;
        }
        else
        {
            UserDataHolder.BonusesForCoinsLastGift++;
        }
        CloseWindow();
        SendGetBonusAnalytics(UserDataHolder.BonusesForCoinsLastGift);
        RewardData reward = UserDataHolder.BonusesForCoinsConsumeGift(UserDataHolder.BonusesForCoinsLastGift);
        // A reward window opens only when a reward was returned for that index.
        if (reward != null)
        {
            var rewardWindow = AppController.GetInstance().WindowsController.ShowWindow(WindowType.Reward) as RewardWindow;
            rewardWindow.Init(reward, null);
        }
    }

    private void UpdatePicture()
    {
        // Computes the next index the same way GiveAGift does, but without storing it, so the
        // picture shows the gift that will be given. For example, a stored 2 gives index 0.
        int presentNumber = UserDataHolder.BonusesForCoinsLastGift;
        if (presentNumber == 2)
        {
            presentNumber = 0;
        }
        else
        {
            presentNumber++;
        }
        switch (presentNumber)
        {
            case 0:
                BonusPic.SetSprite("Vily");
                break;
            case 1:
                BonusPic.SetSprite("Plug");
                break;
            case 2:
                BonusPic.SetSprite("Tornado");
                break;
        }
    }

    private void SendViewWindowData()
    {
        AnalyticsSender analytics = AppController.GetAnalyticsSender();
        AnalyticsEvent mainAnalyticsEvent = new AnalyticsEvent();
        mainAnalyticsEvent.event_id = "10.38";
        mainAnalyticsEvent.event_name = "spend coins";
        mainAnalyticsEvent.event_category = "screen view";
        mainAnalyticsEvent.event_label = "popup";
        if (_fromCheckpoint)
        {
            mainAnalyticsEvent.screen = "click checkpoint";
        }
        else
        {
            mainAnalyticsEvent.screen = "appstart";
        }
        analytics.SendEvent(mainAnalyticsEvent);
    }

    private void SendGetBonusAnalytics(int presentNumber)
    {
        // Sets the static reason that BankWindow reads when it builds purchase events.
        AnalyticsSender.Reason = TransactionReason.Action;
        AppController app = AppController.GetInstance();
        AnalyticsEvent e = new AnalyticsEvent();
        e.event_id = "10.39";
        e.event_name = "spend coins";
        e.event_category = "app gift";
        // Labels follow the same index order as the pictures in UpdatePicture.
        switch (presentNumber)
        {
            case 0:
                e.event_label = "get pitchfork";
                break;
            case 1:
                e.event_label = "get plow";
                break;
            case 2:
                e.event_label = "get tornado";
                break;
        }
        e.item_operations = 1;
        e.screen = "spend coins gift";
        app.AnalyticsSender.SendEvent(e);
    }
}
