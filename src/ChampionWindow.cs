/*
 * Shows the level champion window. Init stores a close callback, fills the mini leaderboard and
 * sends a view event, and Start writes the level number into the header. Share builds a
 * PostWallData with a link, message and picture for each network, posts it through SocialWorker
 * and starts the progress indicator. SocialWorker reports back through OnPostFinished. The
 * indicator's animation-finished event closes the window on success. Closing runs the callback
 * before OnWindowClose.
 */
using System;
using System.Collections;
using UnityEngine;

public class ChampionWindow : BaseInfoWindow
{
	public tk2dUIItem ShareButton;

	/// <summary>
	/// May be null. CloseWindow runs it before OnWindowClose.
	/// </summary>
	private Action _callback;

	public TextMeshController Header;

	public MiniTopController TopController;

	public BaseShareIndication ShareProgressIndicator;

	private PostWallData _data;

	private SocialWorker _socialWorker;

	/// <summary>
	/// Identifies this window's latest post, so OnPostWallFinished ignores results for other posts.
	/// </summary>
	private PostWallData _postWallData;

	public void Init(Action callback, MiniTopPersonData player, MiniTopPersonData[] others)
	{
		_callback = callback;
		TopController.Init(player, others);
		SendViewData();
	}

	private void SendViewData()
	{
		AnalyticsSender analyticsSender = AppController.GetAnalyticsSender();
		AnalyticsEvent analyticsEvent = new AnalyticsEvent();
		analyticsEvent.event_id = "7.2";
		analyticsEvent.event_name = "level champion";
		analyticsEvent.event_category = "screen view";
		analyticsEvent.screen = "level champion";
		analyticsSender.SendEvent(analyticsEvent);
	}

	private void FindSocialWorker()
	{
		_socialWorker = AppController.GetInstance().SocialWorker;
	}

	private void Start()
	{
		string titleFormat = LangManager.GetText(LangElement.championLevelDialogTitle);
		// The index is zero-based, so the title shows it plus one: index 4 is formatted into the
		// title as 5.
		Header.Text = string.Format(titleFormat, AppController.GetInstance().GetCurrentLevelEnumeration() + 1);
		Header.Commit();
		foreach (GameObject windowText in windowTexts)
		{
			windowText.GetComponent<TextMeshController>().ChangeFontOfText();
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		// This must run before the subscription below, because _socialWorker is assigned only
		// here; OnDisable unsubscribes from that same instance.
		FindSocialWorker();
		ShareButton.OnClickUIItem += OnShareButtonPressed;
		_socialWorker.OnPostFinished += OnPostWallFinished;
		ShareProgressIndicator.OnShareAnimationFinished += ShareProgressIndicator_OnShareAnimationFinished;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		ShareButton.OnClickUIItem -= OnShareButtonPressed;
		_socialWorker.OnPostFinished -= OnPostWallFinished;
		ShareProgressIndicator.OnShareAnimationFinished -= ShareProgressIndicator_OnShareAnimationFinished;
	}

	protected override void OnButtonClosePressed(tk2dUIItem obj)
	{
		CloseWindow();
	}

	private void OnShareButtonPressed(tk2dUIItem obj)
	{
		SocialWorker socialWorker = AppController.GetInstance().SocialWorker;
		string messageFormat = LangManager.GetText(LangElement.post_champion);
		string message = string.Format(messageFormat, AppController.GetInstance().GetCurrentReadableLevelNumber());
		// The picture for the current network is the default; PictureSet below holds one picture
		// per network.
		string championPicture = PostWallPictures.GetChampionPicture(socialWorker.GetCurrentType());
		_postWallData = new PostWallData(message, "https://apps.facebook.com/YOUR_FB_APP_NAMESPACE/", championPicture);
		_postWallData.LinkSet.Add(SocialNetworkType.Facebook, "https://apps.facebook.com/YOUR_FB_APP_NAMESPACE/");
		_postWallData.LinkSet.Add(SocialNetworkType.OK, "http://ok.ru/game/YOUR_OK_APP_NAME");
		_postWallData.LinkSet.Add(SocialNetworkType.VK, "http://vk.com/appYOUR_VK_APP_ID");
		_postWallData.MessageSet.Add(SocialNetworkType.Facebook, message);
		_postWallData.MessageSet.Add(SocialNetworkType.OK, message);
		_postWallData.MessageSet.Add(SocialNetworkType.VK, message);
		_postWallData.PictureSet.Add(SocialNetworkType.Facebook, PostWallPictures.GetChampionPicture(SocialNetworkType.Facebook));
		_postWallData.PictureSet.Add(SocialNetworkType.OK, PostWallPictures.GetChampionPicture(SocialNetworkType.OK));
		_postWallData.PictureSet.Add(SocialNetworkType.VK, PostWallPictures.GetChampionPicture(SocialNetworkType.VK));
		_postWallData.CaptionSet.Add(SocialNetworkType.Facebook, LangManager.GetText(LangElement.appTitle));
		_postWallData.AdditionalData.Add(AdditionalPostDataType.AppTitle, LangManager.GetText(LangElement.appTitle));
		// Each press replaces the stored data, so a result from an earlier press no longer
		// matches.
		_data = _postWallData;
		// The post is sent before the analytics event and the indicator start; its result arrives
		// later through OnPostWallFinished.
		socialWorker.PostWall(_postWallData);
		SendShareData();
		ShareProgressIndicator.StartShare();
	}

	private IEnumerator TestShareIndication()
	{
		yield return new WaitForSeconds(1f);
		ShareProgressIndicator.OnShareFinished(true);
	}

	private void SendShareData()
	{
		AppController appController = AppController.GetInstance();
		AnalyticsEvent analyticsEvent = new AnalyticsEvent();
		analyticsEvent.event_name = "level champion";
		analyticsEvent.event_category = "wall post";
		analyticsEvent.screen = "level champion";
		analyticsEvent.event_id = "7.3";
		// Reads the viral id and then increments it, so each share event carries a distinct count.
		analyticsEvent.event_count = appController.AnalyticsSender.GetViralId();
		appController.AnalyticsSender.IncreaseViralId();
		appController.AnalyticsSender.SendEvent(analyticsEvent);
	}

	public void OnPostWallFinished(bool result, PostWallData data)
	{
		// Forwards the result only when the finished post is the one this window last sent.
		if (_postWallData != null && data == _postWallData)
		{
			ShareProgressIndicator.OnShareFinished(result);
		}
	}

	private void CloseWindow()
	{
		if (_callback != null)
		{
			_callback();
		}
		OnWindowClose();
	}

	protected void OnAvatarLoaded(LoadedAvatarData data)
	{
	}

	private void ShareProgressIndicator_OnShareAnimationFinished(bool success)
	{
		// A failed share leaves the window open.
		if (success)
		{
			CloseWindow();
		}
	}
}
