/*
 * Shows a cross-promotion offer. Both buttons mark this promo type as consumed in UserDataHolder,
 * close the window and then call the optional callback: true for play, false for close. Play also
 * opens the store URL for the current platform. Start picks the play button sprite for the current
 * language.
 */
using System;
using UnityEngine;

public class CrossPromoWindow : BaseWindow
{
	public tk2dUIItem CloseButton;

	public tk2dUIItem PlayButton;

	public tk2dSprite PlayButtonGraphics;

	public tk2dSprite BackgroundGraphics;

	public string GooglePlayURL;

	public string AppStoreURL;

	[SerializeField]
	private CrossPromoType crossPromoType;

	private Action<bool> _callback;

	private void Start()
	{
		Refresh();
	}

	public void SetCallback(Action<bool> callback)
	{
		_callback = callback;
	}

	private void OnEnable()
	{
		CloseButton.OnClickUIItem += OnCloseButtonPressed;
		PlayButton.OnClickUIItem += OnPlayButtonPressed;
	}

	private void OnDisable()
	{
		CloseButton.OnClickUIItem -= OnCloseButtonPressed;
		PlayButton.OnClickUIItem -= OnPlayButtonPressed;
	}

	private void OnCloseButtonPressed(tk2dUIItem obj)
	{
		UserDataHolder.ConsumeCrossPromo(crossPromoType);
		OnWindowClose();
		if (_callback != null)
		{
			_callback(false);
		}
	}

	private void OnPlayButtonPressed(tk2dUIItem obj)
	{
		UserDataHolder.ConsumeCrossPromo(crossPromoType);
		// Platforms other than Android and iOS leave this empty. No URL opens, but the promo is
		// still consumed and the callback still gets true.
		string storeUrl = string.Empty;
		if (Application.platform == RuntimePlatform.Android)
		{
			storeUrl = GooglePlayURL;
		}
		else if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			storeUrl = AppStoreURL;
		}
		if (!string.IsNullOrEmpty(storeUrl))
		{
			Application.OpenURL(storeUrl);
		}
		OnWindowClose();
		if (_callback != null)
		{
			_callback(true);
		}
	}

	public virtual void Refresh()
	{
		// Does nothing when no play button sprite is assigned.
		if (PlayButtonGraphics == null)
		{
			return;
		}
		switch (LangManager.CurrentLanguage)
		{
		// Russian uses its own sprite name; every other language gets the default sprite.
		case LangType.RU:
			PlayButtonGraphics.SetSprite("Play_button_rus");
			break;
		default:
			PlayButtonGraphics.SetSprite("Play_button");
			break;
		}
	}

	public void SetPromoPicture(tk2dSpriteCollectionData collection)
	{
		// Uses sprite id 0 of the given collection and then hides the background renderer.
		BackgroundGraphics.SetSprite(collection, 0);
		BackgroundGraphics.GetComponent<MeshRenderer>().enabled = false;
	}
}
