/*
 * Shows a star-rating prompt. Each star button reports its weight, the chosen weight lights that
 * many stars and unlocks the confirm button, and confirming while online opens either a support
 * email (ratings up to 3) or the platform store page (above 3). Until a star is picked, a
 * coroutine started on enable keeps pulsing the hollow stars and keeps the confirm button grey and
 * unclickable. Every exit goes through CloseWindow, which runs the Init callback before the base
 * close. Start sends an open event, and rating and closing send their own analytics events.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RateWindow : BaseInfoWindow
{
    public tk2dUIItem LaterButton;
    public tk2dUIItem LikeButton;

    public GameObject[] stars;

    /// <summary>
    /// Set by the first star click. It stops the pulse loop, and a later re-enable then skips the
    /// pulse setup entirely.
    /// </summary>
    bool rateWasDone = false;
    Vector3 startLaterButtonPosition;
    /// <summary>
    /// Weight of the last clicked star; stays 0 until a star is clicked.
    /// </summary>
    int rateResult;

    System.Action _callback;

    public void Init(System.Action callback)
    {
        _callback = callback;
    }

    /// <summary>
    /// Unlike Later, the close button also asks UserDataHolder to block the rate window, and it
    /// reports the label "close" instead of "later".
    /// </summary>
    protected override void OnButtonClosePressed(tk2dUIItem obj)
    {
        UserDataHolder.RequestBlockRateWindow();
        SendCloseWindowData(false);
        CloseWindow();
    }

    public void Start()
    {
        foreach (GameObject text in windowTexts)
        {
            text.GetComponent<TextMeshController>().ChangeFontOfText();
        }
        SendShowWindowData();
    }

    void OnButtonLaterPressed(tk2dUIItem obj)
    {
        SendCloseWindowData(true);
        CloseWindow();
    }

    /// <summary>
    /// The callback runs before OnWindowClose, so it still sees the window open.
    /// </summary>
    void CloseWindow()
    {
        if (_callback != null)
        {
            _callback();
        }
        OnWindowClose();
    }

    /// <summary>
    /// Handlers are attached before base.OnEnable and removed again in OnDisable, so each
    /// enable/disable pair leaves one subscription per button.
    /// </summary>
    protected override void OnEnable()
    {
        LaterButton.OnClickUIItem += OnButtonLaterPressed;
        LikeButton.OnClickUIItem += SendLetter;

        RegisterButtons();

        base.OnEnable();

        // Restarted on each enable; if a star was already picked, it only yields and ends.
        StartCoroutine(AnimateHollowStars());
    }

    protected override void OnDisable()
    {
        LaterButton.OnClickUIItem -= OnButtonLaterPressed;
        LikeButton.OnClickUIItem -= SendLetter;

        UnRegisterButtons();

        base.OnDisable();
    }

    private void RegisterButtons()
    {
       
        foreach (GameObject star in stars)
        {
            // The handler hangs on the child named "StarButton", and UnRegisterButtons must find
            // the same child to detach it.
            star.transform.Find("StarButton").GetComponent<tk2dUIItem>().OnClickUIItem += RateWasPressed;
        }
    }

    void SendLetter(tk2dUIItem obj)
    {
        // The rate event is sent on every press, even offline, so pressing again while offline
        // reports the rating again.
        SendShowWindowData(rateResult);


        // Offline, the rating is not saved and the window stays open behind an info window, so the
        // user can press again later.
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            UserDataHolder.RateWasDone();
            // Ratings up to 3 go to a support email prefilled with device id, app version and
            // model; higher ratings go to the store page.
            if (rateResult <= 3)
            {
                string mailTo = string.Empty;

                // The editor takes the Android address.
                if (Application.platform == RuntimePlatform.Android || Application.isEditor)
                {
                    mailTo = "android.support@support.example";
                }
                else if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    mailTo = "apple.support@support.example";
                }

                if (!string.IsNullOrEmpty(mailTo))
                {
                    string subject = "Funny Farm -" + LangManager.GetText(LangElement.NewRateFeedbackHeader);
                    string body = string.Format("Id: {0}\nVersion: {1}\nDevice: {2}\n" + LangManager.GetText(LangElement.NewRateStartFiller) + ":\n", AppController.GetInstance().AnalyticsSender.IdBridge.GetAndroidID(), AppController.GetInstance().AnalyticsSender.bundle_version, SystemInfo.deviceModel);
                    AppController.SendEmail(mailTo, subject, body);
                }
                else
                {
                    // On a platform with no address no mail is sent, but the window still closes
                    // below.
                    Debug.LogError("support email on exitst for this platform!");
                }
                
                CloseWindow();
            }
            else
            {
                if (Application.platform==RuntimePlatform.IPhonePlayer)
                {
                    Application.OpenURL("itms-apps://itunes.apple.com/app/idYOUR_APP_ID");
                }
                else
                {
                    Application.OpenURL("market://details?id=YOUR_PACKAGE_NAME");
                }
               
                // The store path also reports the press to ViralController before closing.
                ViralController.ReportAppRatePressed();
                CloseWindow();
            }
        }
        else
        {
            InfoWindow infoWindow = _windowsController.ShowWindow(WindowType.Info) as InfoWindow; 
            infoWindow.Init(LangElement.NoInternetHeader, LangElement.NoInternetMessage);
        }        
    }

   

    private void UnRegisterButtons()
    {
        foreach (GameObject star in stars)
        {
            star.transform.Find("StarButton").GetComponent<tk2dUIItem>().OnClickUIItem -= RateWasPressed;
        }
    }

    /// <summary>
    /// Turns the confirm button green and clickable. With rateWasDone set, the pulse coroutine
    /// leaves its loop after the current cycle and resets the stars.
    /// </summary>
    private void RateWasPressed(tk2dUIItem obj)
    {
        rateWasDone = true;
        LikeButton.gameObject.transform.Find("Sliced Sprite").GetComponent<tk2dSlicedSprite>().SetSprite("green_button");
        LikeButton.gameObject.GetComponent<BoxCollider>().enabled = true;

        rateResult = obj.gameObject.GetComponent<RateWindowButton>().buttonWeight;
        RefreshStarsGraphics(rateResult);        
    }

    /// <summary>
    /// Fills every star whose weight is at or below the chosen one: choosing weight 3 lights the
    /// stars weighted 1, 2 and 3 and hides the rest.
    /// </summary>
    private void RefreshStarsGraphics(int weight)
    {
        foreach (GameObject child in stars)
        {
            if (child.transform.Find("StarButton").GetComponent<RateWindowButton>().buttonWeight <= weight)
            {
                child.transform.Find("StarButton").transform.Find("StarSprite").GetComponent<MeshRenderer>().enabled = true;
            }
            else
            {
                child.transform.Find("StarButton").transform.Find("StarSprite").GetComponent<MeshRenderer>().enabled = false;  
            }
        }
    }

    /// <summary>
    /// Pulses the hollow sprites on each star's root object; the filled StarSprite children are
    /// switched separately by RefreshStarsGraphics.
    /// </summary>
    IEnumerator AnimateHollowStars()
    {
        if (!rateWasDone)
        {
            LikeButton.gameObject.transform.Find("Sliced Sprite").GetComponent<tk2dSlicedSprite>().SetSprite("Grey");
            LikeButton.gameObject.GetComponent<BoxCollider>().enabled = false;

            List<tk2dSprite> hollowStarsGraphic = new List<tk2dSprite>();
            foreach (GameObject star in stars)
            {
                hollowStarsGraphic.Add(star.GetComponent<tk2dSprite>());
            }

            float transp = 1f;
            int deltaSprite = 0;
            // rateWasDone is only checked here, so a click mid-fade takes effect after the current
            // fade-out and fade-in both finish.
            while(!rateWasDone)
            {                
                // Alpha falls by 0.035 per frame from 1, and the loop stops once it dips below 0,
                // after 29 frames at about -0.015.
                while(transp >= 0)
                {                    
                    transp -= 0.035f;
                    for (int i = 0; i < hollowStarsGraphic.Count; i++)
                    {
                        hollowStarsGraphic[i].color = new Color(hollowStarsGraphic[i].color.r, hollowStarsGraphic[i].color.g, hollowStarsGraphic[i].color.b, transp);

                       // The star at index deltaSprite is drawn in front (z -1) and the rest
                       // behind (z 1).
                       if(deltaSprite == i)
                        {
                            hollowStarsGraphic[i].transform.localPosition = new Vector3(hollowStarsGraphic[i].transform.localPosition.x, hollowStarsGraphic[i].transform.localPosition.y, -1);
                        }
                       else
                        {
                            hollowStarsGraphic[i].transform.localPosition = new Vector3(hollowStarsGraphic[i].transform.localPosition.x, hollowStarsGraphic[i].transform.localPosition.y, 1);
                        }
                        
                    }
                    yield return new WaitForEndOfFrame();
                }

                // Moves the front star on while all stars are invisible, cycling 0 to 4. Stars
                // past index 4 never come forward, and with fewer than five stars some steps bring
                // none forward.
                deltaSprite += 1;
                if(deltaSprite == 5)
                {
                    deltaSprite = 0;
                }

                // The fade-in mirrors the fade-out and ends once alpha passes 1.
                while (transp <= 1)
                {
                    transp += 0.035f;      
                    for (int i = 0; i < hollowStarsGraphic.Count; i++)
                    {
                        hollowStarsGraphic[i].color = new Color(hollowStarsGraphic[i].color.r, hollowStarsGraphic[i].color.g, hollowStarsGraphic[i].color.b, transp);
                        if (deltaSprite == i)
                        {
                            hollowStarsGraphic[i].transform.localPosition = new Vector3(hollowStarsGraphic[i].transform.localPosition.x, hollowStarsGraphic[i].transform.localPosition.y, -1);
                        }
                        else
                        {
                            hollowStarsGraphic[i].transform.localPosition = new Vector3(hollowStarsGraphic[i].transform.localPosition.x, hollowStarsGraphic[i].transform.localPosition.y, 1);
                        }
                    }
                    yield return new WaitForEndOfFrame();
                }
            }

            // After rating, every hollow star gets full alpha and the front z, so none is left
            // half faded or behind.
            foreach(tk2dSprite star in hollowStarsGraphic)
            {
                star.color = new Color(star.color.r, star.color.g, star.color.b, 1f);
                star.transform.localPosition = new Vector3(star.transform.localPosition.x, star.transform.localPosition.y, -1);
            }

            yield return new WaitForEndOfFrame();
        }

        yield return null;      

    }


    /// <summary>
    /// This overload reports the window opening; the overload below reports the rating choice, with
    /// the weight as the event value.
    /// </summary>
    private void SendShowWindowData()
    {
        var analytics = AppController.GetAnalyticsSender();
        var rateGA = new AnalyticsEvent();

        rateGA.event_id = "10.35";
        rateGA.event_name = "rating window";
        rateGA.event_category = "screen view";
        rateGA.event_label = "open";
        rateGA.screen = "rating window";

        analytics.SendEvent(rateGA);
    }

    private void SendShowWindowData(int rate)
    {
        var analytics = AppController.GetAnalyticsSender();
        var rateGA = new AnalyticsEvent();

        rateGA.event_id = "10.36";
        rateGA.event_name = "rating window";
        rateGA.event_category = "click";
        rateGA.event_label = "rate";
        rateGA.event_value = rate;
        rateGA.screen = "rating window";

        analytics.SendEvent(rateGA);
    }

    /// <summary>
    /// later picks the event label: true for the Later button, false for the close button.
    /// </summary>
    private void SendCloseWindowData(bool later)
    {
        var analytics = AppController.GetAnalyticsSender();
        var rateGA = new AnalyticsEvent();

        rateGA.event_id = "10.37";
        rateGA.event_name = "rating window";
        rateGA.event_category = "click";
        rateGA.event_label = later ? "later" : "close";
        rateGA.screen = "rating window";

        analytics.SendEvent(rateGA);
    }
}
