/*
 * Special offer window for a coin package that can also be shared to a social network for extra
 * coins. Init shows the localized price, sends a view event and lays out the buttons. OnEnable
 * caches the SocialWorker and subscribes to button clicks, post completion and shop purchase
 * success, and OnDisable removes each of these. The shared and purchased flags in UserDataHolder
 * drive the window: RefreshButtons rearranges the layout from them, the purchase handler picks the
 * bonus package once shared, and a successful share after a purchase grants 1000 coins and closes
 * the window.
 */
using UnityEngine;
using System;

public class PlantTreeSaleWindow : BaseInfoWindow
{
	/// <summary>
	/// Chooses the checkpoint variant of the screen name in both offer analytics events, and is
	/// stored as the sale checkpoint flag when a purchase starts.
	/// </summary>
	bool _fromCheckpoint = false;
	public tk2dUIItem PurchaseButton;
    public tk2dUIItem ShareButton;
    public BaseShareIndication Indication;
    public GameObject BonusCoins;
    public TextMeshController Price;

	/// <summary>
	/// Set in OnEnable and reused by the share handlers and by OnDisable to unsubscribe.
	/// </summary>
	SocialWorker sw;
	public void Init (bool fromCheckpoint)
	{
		_fromCheckpoint = fromCheckpoint;

		PaymentController paymentController = AppController.GetInstance().PaymentController;
		Price.Text = paymentController.GetPriceForPackage(PurchaseType.PlantTreeSale);
		Price.Commit();

		SendViewStoreData(PurchaseType.PlantTreeSale);
        RefreshButtons();
	}

    protected override void OnEnable()
    {
        base.OnEnable();
        
        sw = AppController.GetInstance().SocialWorker;

        PurchaseButton.OnClickUIItem += OnPurchaseButtonPressed;
        ShareButton.OnClickUIItem += OnShareButtonPressed;
        sw.OnPostFinished += OnPostFinished;
        ShopController.OnItemPurchaseSucceded += OnItemPurchased;

        foreach (GameObject go in windowTexts)
		{
			if (go != null)
			{
				go.GetComponent<TextMeshController>().ChangeFontOfText();
			}
		}
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        PurchaseButton.OnClickUIItem -= OnPurchaseButtonPressed;
        ShareButton.OnClickUIItem -= OnShareButtonPressed;
        sw.OnPostFinished -= OnPostFinished;
        ShopController.OnItemPurchaseSucceded -= OnItemPurchased;
    }

    void OnItemPurchased(PurchaseData data)
    {
        RefreshButtons();
    }

	void OnPurchaseButtonPressed(tk2dUIItem obj)
	{
		// Without network reachability nothing is bought and an info message opens; the buttons
		// are refreshed in every case.
		if (IsInternet()) {
			PaymentController paymentController = AppController.GetInstance().PaymentController;
			// Once shared, the bonus package is requested instead of the plain one; in both
			// branches the window closes only if the shared flag is set after the request.
			if (UserDataHolder.IsPlantTreeSaleShared ) {
				SendStartTransactionAnalytics (PurchaseType.PlantTreeSaleBonus);
				paymentController.PurchaseItem (PurchaseType.PlantTreeSaleBonus);
				if (UserDataHolder.IsPlantTreeSaleShared) {
					CloseWindow ();
				}
			} else {
				SendStartTransactionAnalytics (PurchaseType.PlantTreeSale);
				paymentController.PurchaseItem (PurchaseType.PlantTreeSale);
				if (UserDataHolder.IsPlantTreeSaleShared) {
					CloseWindow ();
				}
			}
		} else {
			ShowNoInternetMessage ();
		}
        RefreshButtons();
	}

    void RefreshButtons()
    {
        // Both checks can apply: a shared offer hides the share button and moves the purchase
        // button, and a purchased offer then hides the purchase button and moves the share button
        // into the same spot.
        if (UserDataHolder.IsPlantTreeSaleShared)
        {
            PurchaseButton.transform.localPosition = new Vector3(40, -220, -4f);
            ShareButton.gameObject.SetActive(false);
            BonusCoins.transform.localPosition = new Vector3(79, 50, -3);
        }
        if (UserDataHolder.IsPlantTreeSalePurchased)
        {
            ShareButton.transform.localPosition = new Vector3(40, -220, -4f);
            PurchaseButton.gameObject.SetActive(false);
        }
    }

	void CloseWindow()
	{
		OnWindowClose();
	}


	void ShowNoInternetMessage()
	{
		InfoWindow infoWindow = AppController.GetInstance().WindowsController.ShowWindow(WindowType.Info) as InfoWindow;
		infoWindow.Init(LangElement.NoInternetHeader, LangElement.NoInternetMessage);
	}

	private void SendStartTransactionAnalytics(PurchaseType type)
	{
		// Records whether the sale came from the checkpoint and sets the transaction reason before
		// the event is built.
		UserDataHolder.SaleActionCheckpoint = _fromCheckpoint;
		AnalyticsSender.Reason = TransactionReason.Action;
		AppController aController = AppController.GetInstance();
		AnalyticsEvent analyticsEvent = new AnalyticsEvent();
		analyticsEvent.event_name = "click buy";
		analyticsEvent.event_category = "transaction";
		if (_fromCheckpoint) {
			analyticsEvent.screen = "coins offer from checkpoint";
		} else {
			analyticsEvent.screen = "coins offer";
		}
		analyticsEvent.event_label = "get coins by offer";
		analyticsEvent.event_id = "6.4";
		analyticsEvent.coin_operations = Constants.ACTION_PLANTTREE_SALE;
		// The reported coins are the sale amount, plus 1000 once the offer has been shared.
		if ( UserDataHolder.IsPlantTreeSaleShared)
		{
			analyticsEvent.coin_operations += 1000;
		}
		if (type != PurchaseType.Unlimited)
		{
			analyticsEvent.value3 = UserDataHolder.GetCoinsFromPurchaseType(type);
		}
		// The price in cents, as SendViewStoreData reports it.
		analyticsEvent.event_value = (int) (aController.PaymentController.GetDefaultPrice(type) * 100);
		if (AnalyticsSender.Reason == TransactionReason.Item)
		{
			analyticsEvent.value6 = AnalyticsSender.GetPriceOpenItem(AnalyticsSender.Item);
		}

		analyticsEvent.text1 = ShopController.GetNameOfItemFromPurchaseType(type);
		analyticsEvent.text2 = "parent's days";
		aController.AnalyticsSender.SendEvent(analyticsEvent);
	}

	bool IsInternet()
	{
		return Application.internetReachability != NetworkReachability.NotReachable;
	}

    void OnShareButtonPressed(tk2dUIItem obj)
    {

        Resources.UnloadUnusedAssets();
        string picture = PostWallPictures.GetPlantTreeSalePicture(sw.GetCurrentType());
        // Literal backslash-n sequences in the localized text become real line breaks for the
        // per-network messages; the default message passed to the constructor keeps them
        // unchanged.
        string message = LangManager.GetText(LangElement.PlantTreeActionPost).Replace("\\n", '\n'.ToString());

        // Fallback text, link and picture are followed by per-network overrides; the post result
        // arrives through OnPostFinished.
        PostWallData data = new PostWallData(LangManager.GetText(LangElement.PlantTreeActionPost), "https://apps.facebook.com/APP_NAMESPACE/", picture);

	        data.LinkSet.Add(SocialNetworkType.Facebook, "https://apps.facebook.com/APP_NAMESPACE/");
	        data.LinkSet.Add(SocialNetworkType.OK, "http://ok.ru/game/APP_NAME");
	        data.LinkSet.Add(SocialNetworkType.VK, "http://vk.com/appAPP_ID");

			data.MessageSet.Add (SocialNetworkType.Facebook, message);
			data.MessageSet.Add (SocialNetworkType.OK, message);
			data.MessageSet.Add (SocialNetworkType.VK, message);

			data.PictureSet.Add (SocialNetworkType.Facebook, PostWallPictures.GetPlantTreeSalePicture (SocialNetworkType.Facebook));
			data.PictureSet.Add (SocialNetworkType.OK, PostWallPictures.GetPlantTreeSalePicture (SocialNetworkType.OK));
			data.PictureSet.Add (SocialNetworkType.VK, PostWallPictures.GetPlantTreeSalePicture (SocialNetworkType.VK));




			data.CaptionSet.Add (SocialNetworkType.Facebook, LangManager.GetText(LangElement.PlantTreeActionPostHeader));
	        sw.PostWall(data);
        // The indicator starts here and is stopped in OnShareEnds with the post result.
        Indication.StartShare();
    }

	void OnPostFinished (bool result, PostWallData data)
	{
		OnShareEnds (result);
	}

	public void OnShareEnds(bool result)
	{
	    Indication.OnShareFinished(result);
        // A successful share sets the shared flag; if the package was already bought, the 1000
        // bonus coins are consumed and shown in a reward window and this window closes. A failed
        // share changes only the indicator and layout.
        if (result)
        {
			UserDataHolder.IsPlantTreeSaleShared = true;
			if (UserDataHolder.IsPlantTreeSalePurchased)
			{
				UserDataHolder.ConsumePlantTreeBonus();
				RewardWindow rewardWindow = AppController.GetInstance().WindowsController.ShowWindow(WindowType.Reward) as RewardWindow;
				rewardWindow.Init(new RewardData(1000), null);
				UserDataHolder.FireOnCoinsChangedEvent();
				OnWindowClose();
			}
			SendPlantTreePostAnalytics();
        }
        RefreshButtons();
	}

	protected override void OnButtonClosePressed(tk2dUIItem obj)
	{
		CloseWindow();
	}

	void SendViewStoreData (PurchaseType type)
	{
		AnalyticsSender analyticsSender = AppController.GetAnalyticsSender();
		AnalyticsEvent analyticsEvent = new AnalyticsEvent();
		analyticsEvent.event_name = "special offer";
		analyticsEvent.event_category = "screen view";
		if (_fromCheckpoint) {
			analyticsEvent.screen = "coins offer from checkpoint";
		} else {
			analyticsEvent.screen = "coins offer";
		}
		analyticsEvent.event_id = "6.3";
		analyticsEvent.event_label = "parent's days";
	
		PaymentController paymentController = AppController.GetInstance().PaymentController;
	
		// Price in cents, with any fraction cut by the int cast; e.g. a default price of 2.5 gives
		// 250.
		analyticsEvent.event_value = (int)(paymentController.GetDefaultPrice(type) * 100);
	
		analyticsEvent.value3 = UserDataHolder.GetCoinsFromPurchaseType(type);
		analyticsEvent.value6 = 0;
		// Reports the shared or unshared package size depending on the current flag.
		analyticsEvent.coin_operations =  UserDataHolder.IsPlantTreeSaleShared ? Constants.ACTION_PLANTTREE_SALE_SHARED : Constants.ACTION_PLANTTREE_SALE;


	
		analyticsSender.SendEvent(analyticsEvent);
	}

	private void SendPlantTreePostAnalytics()
	{
		AnalyticsSender.Reason = TransactionReason.Action;
		AppController aController = AppController.GetInstance();
		AnalyticsEvent analyticsEvent = new AnalyticsEvent();
		analyticsEvent.event_name = "parent's days";
		analyticsEvent.event_category = "wall post";
		string screen = string.Empty;
		// Screen is a short code for the current network and stays empty for any other type.
		switch (sw.GetCurrentType())
		{
		case SocialNetworkType.Facebook:
			screen = "fb";
			break;
		case SocialNetworkType.OK:
			screen = "ok";
			break;
		case SocialNetworkType.VK:
			screen = "vk";
			break;
		}
		analyticsEvent.screen = screen;
		analyticsEvent.event_label = "get coins";
		analyticsEvent.event_id = "9.18";
		aController.AnalyticsSender.IncreaseViralId();
		// The viral id is advanced before it is read, so the event carries the new value.
		analyticsEvent.event_count = aController.AnalyticsSender.GetViralId();

		// Bonus coins are reported only when the package was already bought.
		analyticsEvent.coin_operations = UserDataHolder.IsPlantTreeSalePurchased ? 1000 : 0;

		aController.AnalyticsSender.SendEvent(analyticsEvent);
	}

}
