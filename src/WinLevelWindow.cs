/*
 * Victory window shown after a level. Init fills the title, score, stars and top list for the
 * current season and level, and prepares the map for the next season. The share button posts a
 * level-complete message to the social wall and starts a share animation. When the social worker
 * reports on that post, the result goes to the animation. Only a successful animation sends the
 * 7.1 analytics event and closes the window. Both ways of closing pass a VictoryWindowResult to
 * the callback set by AddCallback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WinLevelWindow : BaseLevelWindow
{


    [SerializeField]
    tk2dUIItem shareButton;

    private System.Action<VictoryWindowResult> _callback;

    [SerializeField]
    private BaseShareIndication _shareInidcation;

    [SerializeField]
    private tk2dUIItem _shareButton;

    private PostWallData _postWallData;

    public GameObject[] windowTexts;

    /// <summary>
    /// Season and level are taken from AppController rather than from the result, so Init must run
    /// while those still name the finished level.
    /// </summary>
    public void Init(EndBattleResult result)
    {
        _season = AppController.GetInstance().currentSeason;
        _level = AppController.GetInstance().currentLevel;

        UserDataHolder.CheckForFirstLevelDone(_season, _level);
        RefreshMiniTop();
        RefreshText(result);
        RefreshStarsGraphics(result.levelWinData.Stars);
        MapGUIController.PrepareMapController(result.IsNewSeason, result.IsNextSeasonLocked);
    }

    private void RefreshText(EndBattleResult result)
    {
        string caption = LangManager.GetText(LangElement.victoryDialogTitle);
        // The localized title is a format string whose placeholder receives the readable level
        // number.
        _headerTextMesh.Text = string.Format(caption, AppController.GetInstance().GetCurrentReadableLevelNumber());
        _headerTextMesh.Commit();

        scoreText.Text = result.levelWinData.Points.ToString();
        scoreText.Commit();
        foreach (GameObject tm in windowTexts)
            tm.GetComponent<TextMeshController>().ChangeFontOfText();
    }


    protected override void OnEnable()
    {
        base.OnEnable();
        _shareButton.OnClickUIItem += _shareButton_OnClickUIItem;
        _shareInidcation.OnShareAnimationFinished += _shareInidcation_OnShareAnimationFinished;
        _socialWorker.OnPostFinished += _socialWorker_OnPostFinished;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        _shareButton.OnClickUIItem -= _shareButton_OnClickUIItem;
        _shareInidcation.OnShareAnimationFinished -= _shareInidcation_OnShareAnimationFinished;
        _socialWorker.OnPostFinished -= _socialWorker_OnPostFinished;
    }

    public void AddCallback(System.Action<VictoryWindowResult> callback)
    {
        _callback = callback;
    }

    protected override void OnCloseButtonPressed(tk2dUIItem obj)
    {
        CloseWindow(VictoryWindowResult.Close);
    }

    private void SendShareData()
    {
        /*  Событие “boast of victory“ category: wall post, id:7.1, screen: level win
            event_count=x (уникальный id; отправляется всегда по id возрастанию - с 0)*/

        AppController controller = AppController.GetInstance();
        AnalyticsEvent evn = new AnalyticsEvent();
        evn.event_name = "boast of victory";
        evn.event_category = "wall post";
        evn.screen = "level win";
        evn.event_id = "7.1";
        evn.event_count = controller.AnalyticsSender.GetViralId();
        controller.AnalyticsSender.IncreaseViralId();

        controller.AnalyticsSender.SendEvent(evn);
    }

    /// <summary>
    /// Waits one second and then reports the given result to the indication, the same call a
    /// finished post makes.
    /// </summary>
    System.Collections.IEnumerator TestInidcation(bool result)
    {
        yield return new WaitForSeconds(1.0f);
        _shareInidcation.OnShareFinished(result);
    }

    private void CloseWindow(VictoryWindowResult result)
    {
        if (_callback != null)
            _callback(result);

        OnWindowClose();
    }

    /// <summary>
    /// The constructor gets the Facebook values as defaults. LinkSet and PictureSet then add
    /// entries for Facebook, OK and VK, and only Facebook gets a caption. The instance is kept so
    /// that _socialWorker_OnPostFinished can recognize the reply to this post.
    /// </summary>
    private void _shareButton_OnClickUIItem(tk2dUIItem obj)
    {
        string message = LangManager.GetText(LangElement.post_level_complete);
        string pic = PostWallPictures.GetLevelCompleteCommonPicture(SocialNetworkType.Facebook);
        string link =  "https://apps.facebook.com/funnyfarmgame/";
        string levelmessage = string.Format(message, AppController.GetInstance().GetCurrentReadableLevelNumber());


        _postWallData = new PostWallData(levelmessage, link, pic);

        _postWallData.LinkSet.Add(SocialNetworkType.Facebook, "https://apps.facebook.com/funnyfarmgame/");
        _postWallData.LinkSet.Add(SocialNetworkType.OK, "http://ok.ru/game/gardengame");
        _postWallData.LinkSet.Add(SocialNetworkType.VK, "http://vk.com/appYOUR_VK_APP_ID");

        _postWallData.PictureSet.Add(SocialNetworkType.Facebook, pic);
        _postWallData.PictureSet.Add(SocialNetworkType.VK, PostWallPictures.GetLevelCompleteCommonPicture(SocialNetworkType.VK));
        _postWallData.PictureSet.Add(SocialNetworkType.OK, PostWallPictures.GetLevelCompleteCommonPicture(SocialNetworkType.OK));

        _postWallData.CaptionSet.Add(SocialNetworkType.Facebook, LangManager.GetText(LangElement.appTitle));

        _shareInidcation.StartShare();
        _socialWorker.PostWall(_postWallData);
    }

    /// <summary>
    /// A failed share leaves the window open, and no share event is sent.
    /// </summary>
    private void _shareInidcation_OnShareAnimationFinished(bool success)
    {
        if (success)
        {
            SendShareData();
            CloseWindow(VictoryWindowResult.Close);
        }
    }

    /// <summary>
    /// The reference comparison ignores results for posts started elsewhere. A null _postWallData
    /// means this window has not shared yet.
    /// </summary>
    private void _socialWorker_OnPostFinished(bool success, PostWallData data)
    {
        if (_postWallData != null && _postWallData == data)
        {
            _shareInidcation.OnShareFinished(success);
        }
    }
}
