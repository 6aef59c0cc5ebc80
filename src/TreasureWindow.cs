/*
 * Coin-bag reward window: shows a bag's coin reward, logs analytics, and lets the user share the
 * prize to a social wall. Init must run first so _bagIndex and the callback are set. Sharing
 * builds a PostWallData with links, messages and pictures for each network. It posts through
 * SocialWorker and starts Indication's animation. The post result is matched to this window's data
 * before being passed on, and a successful animation closes the window. Closing always runs the
 * stored callback first.
 */
using System.Collections;
using UnityEngine;

public class TreasureWindow : BaseWindow {
    private const string FB_GAME_LINK = "https://apps.facebook.com/funnyfarmgame/";
    private const string OK_GAME_LINK = "http://ok.ru/game/gardengame";
    private const string VK_GAME_LINK = "http://vk.com/app4207803";

    public tk2dUIItem CloseButton;
    public tk2dUIItem ShareButton;
    /// <summary>
    /// Set by Init and invoked by CloseWindow whenever the window closes by button or after a
    /// successful share.
    /// </summary>
    private System.Action _callback;
    public TextMeshController RewardText;

    public BaseShareIndication Indication;

    private SocialWorker _socialWorker;
    private PostWallData _postWallData;

    /// <summary>
    /// Selects which bag reward UserDataHolder reports for the label and both analytics events.
    /// </summary>
    private int _bagIndex;

    public GameObject[] windowTexts;

    /// <summary>
    /// Stores the inputs before RefreshText and SendStartData, because both read _bagIndex.
    /// </summary>
    public void Init(System.Action callback, int bagIndex) {
        _callback = callback;
        _bagIndex = bagIndex;
        RefreshText();
        SendStartData();
    }

    private void Start() {
        // Raises the coins-changed event when the window starts, so coin displays can update after
        // the reward.
        UserDataHolder.FireOnCoinsChangedEvent();
        foreach (GameObject windowText in windowTexts) {
            windowText.GetComponent<TextMeshController>().ChangeFontOfText();
        }
    }

    private void SendStartData() {
        AppController app = AppController.GetInstance();
        AnalyticsEvent _event = new AnalyticsEvent();
        _event.event_name = "bag with coins";
        _event.event_category = "app gift";
        _event.event_label = "get coins";
        _event.screen = "bag with coins";
        _event.event_id = "7.4";
        _event.coin_operations = UserDataHolder.GetBagReward(_bagIndex);
        _event.event_value = UserDataHolder.GetStarsForSeason(app.currentSeason);
        // currentSeason is zero-based here and sent one-based: season 0 is sent as 1.
        _event.value4 = app.currentSeason + 1;
        _event.value5 = 60;
        app.AnalyticsSender.SendEvent(_event);
    }

    private void FindSocialWorker() {
        if (_socialWorker == null) {
            _socialWorker = AppController.GetInstance().SocialWorker;
        }
    }

    /// <summary>
    /// Subscriptions are mirrored in OnDisable; FindSocialWorker must run first so _socialWorker is
    /// set before its event is used.
    /// </summary>
    private void OnEnable() {
        FindSocialWorker();
        _socialWorker.OnPostFinished += OnShareFinished;
        CloseButton.OnClickUIItem += OnCloseButtonPressed;
        ShareButton.OnClickUIItem += OnShareButtonPressed;
        Indication.OnShareAnimationFinished += OnShareAnimationFinished;
    }

    private void OnDisable() {
        CloseButton.OnClickUIItem -= OnCloseButtonPressed;
        _socialWorker.OnPostFinished -= OnShareFinished;
        ShareButton.OnClickUIItem -= OnShareButtonPressed;
        Indication.OnShareAnimationFinished -= OnShareAnimationFinished;
    }

    private void CancelButton_OnClickUIItem(tk2dUIItem obj) {
        CloseWindow();
    }

    /// <summary>
    /// The callback runs before OnWindowClose.
    /// </summary>
    private void CloseWindow() {
        if (_callback != null) {
            _callback();
        }
        OnWindowClose();
    }

    private void OnCloseButtonPressed(tk2dUIItem obj) {
        CloseWindow();
    }

    private void OnShareButtonPressed(tk2dUIItem obj) {
        string message = LangManager.GetText(LangElement.post_prize_bag);

        string postSourcePath = PostWallPictures.GetCoinsPrizePicture(_socialWorker.GetCurrentType());
        // The Facebook link is the default link; the network sets below add per-network values.
        _postWallData = new PostWallData(message, FB_GAME_LINK, postSourcePath);

        _postWallData.LinkSet.Add(SocialNetworkType.Facebook, FB_GAME_LINK);
        _postWallData.LinkSet.Add(SocialNetworkType.OK, OK_GAME_LINK);
        _postWallData.LinkSet.Add(SocialNetworkType.VK, VK_GAME_LINK);

        _postWallData.MessageSet.Add(SocialNetworkType.Facebook, message);
        _postWallData.MessageSet.Add(SocialNetworkType.OK, message);
        _postWallData.MessageSet.Add(SocialNetworkType.VK, message);

        _postWallData.PictureSet.Add(SocialNetworkType.Facebook, PostWallPictures.GetCoinsPrizePicture(SocialNetworkType.Facebook));
        _postWallData.PictureSet.Add(SocialNetworkType.OK, PostWallPictures.GetCoinsPrizePicture(SocialNetworkType.OK));
        _postWallData.PictureSet.Add(SocialNetworkType.VK, PostWallPictures.GetCoinsPrizePicture(SocialNetworkType.VK));

        // Only Facebook gets a caption.
        _postWallData.CaptionSet.Add(SocialNetworkType.Facebook, LangManager.GetText(LangElement.appTitle));

        _postWallData.AdditionalData.Add(AdditionalPostDataType.AppTitle, LangManager.GetText(LangElement.appTitle));

        // The post result arrives later through OnPostFinished, which is why _postWallData is
        // kept.
        _socialWorker.PostWall(_postWallData);
        Indication.StartShare();
        SendShareData();
    }

    private void SendShareData() {
        AppController app = AppController.GetInstance();

        AnalyticsEvent _event = new AnalyticsEvent();
        _event.event_name = "bag with coins";
        _event.event_category = "wall post";
        _event.screen = "bag with coins";
        _event.event_id = "7.5";
        _event.value5 = 60;
        _event.value2 = UserDataHolder.GetBagReward(_bagIndex);
        // The current viral id is read for this event and then increased, so the next share
        // reports the next id.
        _event.event_count = app.AnalyticsSender.GetViralId();
        _event.value4 = app.currentSeason + 1;
        _event.event_value = UserDataHolder.GetStarsForSeason(app.currentSeason);

        app.AnalyticsSender.IncreaseViralId();

        app.AnalyticsSender.SendEvent(_event);
    }

    private IEnumerator Test() {
        yield return new WaitForSeconds(3);
        Indication.OnShareFinished(true);
    }

    /// <summary>
    /// Reference equality keeps results for other posts from driving this window's indication.
    /// </summary>
    private void OnShareFinished(bool result, PostWallData data) {
        if (_postWallData != null && data == _postWallData) {
            Indication.OnShareFinished(result);
        }
    }

    private void RefreshText() {
        RewardText.Text = UserDataHolder.GetBagReward(_bagIndex).ToString();
        RewardText.Commit();
    }

    /// <summary>
    /// A failed share leaves the window open; only success closes it and runs the callback.
    /// </summary>
    private void OnShareAnimationFinished(bool success) {
        if (success) {
            CloseWindow();
        }
    }
}
