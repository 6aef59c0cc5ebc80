/*
 * Shows the collection item found for a season and lets the player post it to a social wall. Init
 * sets every item icon and sends a screen-view analytics event; AddCallback registers what runs
 * when the window closes. The share button builds per-network pictures, captions and links, posts
 * them and starts the share indication. The social worker's post result is forwarded to the
 * indication, and its finished-animation event, on success, sends a wall-post analytics event and
 * closes the window.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ItemFoundWindow : BaseWindow
{

    [SerializeField]
    private tk2dUIItem _closeButton;

    [SerializeField]
    private tk2dUIItem _shareButton;

    [SerializeField]
    private tk2dSprite[] _itemIcon;

    [SerializeField]
    private BaseShareIndication _shareIndication;

    private int _season;
    private System.Action _callback;

    private SocialWorker _socialWorker;
    /// <summary>
    /// Null until the share button is pressed; the post result handler waits for it.
    /// </summary>
    private PostWallData _postWallData;


    public GameObject[] windowTexts;

    public void Init(int season)
    {
        _season = season;

        RefreshItem();

        foreach (GameObject go in windowTexts)
        {
            go.GetComponent<TextMeshController>().ChangeFontOfText();
        }

        SendAchievmentWindowData();
    }

    public void AddCallback(System.Action callback)
    {
        _callback = callback;
    }

    private void RefreshItem()
    {
        foreach (tk2dSprite sprite in _itemIcon)
        {
            // Every icon gets the same sprite name for the season, so all copies show one item.
            sprite.SetSprite(AppController.GetInstance().GetItemStorageName(_season));
        }
        
    }


    void OnEnable()
    {
        if (_socialWorker == null)
        {
            _socialWorker = AppController.GetInstance().SocialWorker;
        }

        _closeButton.OnClickUIItem += _closeButton_OnClickUIItem;
        _socialWorker.OnPostFinished += _socialWorker_OnPostFinished;
        _shareIndication.OnShareAnimationFinished += _shareIndication_OnShareAnimationFinished;
        _shareButton.OnClickUIItem += _shareButton_OnClickUIItem;
    }

    void OnDisable()
    {
        _closeButton.OnClickUIItem -= _closeButton_OnClickUIItem;
        _socialWorker.OnPostFinished -= _socialWorker_OnPostFinished;
        _shareIndication.OnShareAnimationFinished -= _shareIndication_OnShareAnimationFinished;
        _shareButton.OnClickUIItem -= _shareButton_OnClickUIItem;
    }



    private void _closeButton_OnClickUIItem(tk2dUIItem obj)
    {
        Close();
    }

    private void _shareIndication_OnShareAnimationFinished(bool success)
    {
        if (success)
        {
            SendSharePressedData();
            Close();
        }
    }

    private void _socialWorker_OnPostFinished(bool success, PostWallData data)
    {
        // A result is forwarded only after this window has posted, and only when the event carries
        // data.
        if (_postWallData != null && data != null)
        {
            _shareIndication.OnShareFinished(success);
        }
    }

    private void _shareButton_OnClickUIItem(tk2dUIItem obj)
    {
        string message = LangManager.GetText(LangElement.itemFoundTellMsg);
        PostPictureData picData = PostWallPictures.GetCollectionItemPicture(_season);

        Debug.Log("Post URL " + picData.url);
        _postWallData = new PostWallData(message, "https://apps.facebook.com/exampleapp/", picData.url);

        // Each network gets its own picture; only Facebook gets a caption, while all three get a
        // link.
        _postWallData.PictureSet.Add(SocialNetworkType.Facebook, picData.GetLocalizedFacebookPicture());
        _postWallData.PictureSet.Add(SocialNetworkType.VK, picData.vk);
        _postWallData.PictureSet.Add(SocialNetworkType.OK, picData.ok);

        _postWallData.CaptionSet.Add(SocialNetworkType.Facebook, LangManager.GetText(LangElement.appTitle));

        _postWallData.LinkSet.Add(SocialNetworkType.Facebook, "https://apps.facebook.com/exampleapp/");
        _postWallData.LinkSet.Add(SocialNetworkType.OK, "http://ok.ru/game/exampleapp");
        _postWallData.LinkSet.Add(SocialNetworkType.VK, "http://vk.com/app0000000");
        _socialWorker.PostWall(_postWallData);
        // The post is sent before the indication starts, unlike InviteWindow, which starts its
        // indication first.
        _shareIndication.StartShare();
    }

    IEnumerator TestShareIndication(bool success)
    {
        yield return new WaitForSeconds(1);
        _shareIndication.OnShareFinished(success);
    }

    private void Close()
    {
        // The callback is optional; the window closes whether or not one was set.
        if (_callback != null)
        {
            _callback();
        }
        OnWindowClose();
    }

    private void SendAchievmentWindowData()
    {
        AppController appController = AppController.GetInstance();
        AnalyticsSender analSender = AppController.GetAnalyticsSender();

        AnalyticsEvent analEvent = new AnalyticsEvent();
        analEvent.event_id = "7.9";
        analEvent.event_name = "achievments";
        analEvent.event_category = "screen view";
        int gardenLength = 0;
        // Counts the seasons below Constants.MAX_SEASON_COUNT whose level index 19 is passed; with
        // seasons 0 and 1 passed the value is 2.
        for (int i = 0; i < Constants.MAX_SEASON_COUNT; i++)
        {
            if (UserDataHolder.IsLevelPassed(i, 19))
                gardenLength++;
        }
        analEvent.event_value = gardenLength;
        // currentSeason is zero-based, so season 0 is sent as 1.
        analEvent.value4 = appController.currentSeason + 1;
        analEvent.screen = "new achievement";
        analSender.SendEvent(analEvent);
    }

    private void SendSharePressedData()
    {
        AppController appController = AppController.GetInstance();
        AnalyticsSender analSender = AppController.GetAnalyticsSender();

        AnalyticsEvent analEvent = new AnalyticsEvent();
        analEvent.event_id = "7.10";
        analEvent.event_name = "achievments";
        analEvent.event_category = "wall post";
        int gardenLength = 0;
        for (int i = 0; i < Constants.MAX_SEASON_COUNT; i++)
        {
            if (UserDataHolder.IsLevelPassed(i, 19))
                gardenLength++;
        }
        analEvent.event_value = gardenLength;
        analEvent.value4 = appController.currentSeason + 1;
        analEvent.screen = "new achievement";
        // The viral id is read and then increased, so each wall post reports its own id.
        analEvent.event_count = appController.AnalyticsSender.GetViralId();
        appController.AnalyticsSender.IncreaseViralId();
        analSender.SendEvent(analEvent);
    }


}
