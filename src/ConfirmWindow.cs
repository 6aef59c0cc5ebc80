using System;
using UnityEngine;
using UnityEngine.UI;

public class ConfirmWindow : BaseWindow {
	public tk2dUIItem ButtonYes;
	public tk2dUIItem ButtonClose;

	public tk2dSprite SocialIcon;

	/// <summary>
	/// Set by Init. ButtonYes_OnClickUIItem calls it without a null check, so Init must run before
	/// the Yes button is clicked.
	/// </summary>
	public Action<tk2dUIItem> ButtonYesClick;

	public GameObject[] windowTexts; 
	
	void OnEnable()
	{
		// Handlers are added on enable and removed on disable, so a re-enabled window doesn't fire
		// them twice.
		ButtonYes.OnClickUIItem += ButtonYes_OnClickUIItem;
		ButtonClose.OnClickUIItem += ButtonNo_OnClickUIItem;
	}
	void OnDisable()
	{
		ButtonYes.OnClickUIItem -= ButtonYes_OnClickUIItem;
		ButtonClose.OnClickUIItem -= ButtonNo_OnClickUIItem;
	}
	void ButtonYes_OnClickUIItem(tk2dUIItem obj)
	{
		// The caller's callback runs before the window closes.
		ButtonYesClick(obj);
		OnWindowClose();
	}
	void ButtonNo_OnClickUIItem(tk2dUIItem obj)
	{
		OnWindowClose();
	}



	public void Init(SocialNetworkType GoingType ,Action<tk2dUIItem> YesCallback)
	{
		ButtonYesClick = YesCallback;

		// None leaves SocialIcon's current sprite unchanged, and any value not listed throws.
		switch (GoingType) {
		case SocialNetworkType.None:
			break;
		case SocialNetworkType.Facebook:
			SocialIcon.SetSprite("FB_icon");
			break;
		case SocialNetworkType.VK:
			SocialIcon.SetSprite("VK_icon");
			break;
		case SocialNetworkType.OK:
			SocialIcon.SetSprite("OK_icon");
			break;
		default:
			throw new ArgumentOutOfRangeException("GoingType");
		}

		
		// Each entry must carry a TextMeshController.
		foreach (var windowText in windowTexts) {
			windowText.GetComponent<TextMeshController>().ChangeFontOfText();
		}
		
	}
}
