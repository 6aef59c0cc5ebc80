/*
 * Offer button that, on RefreshButtonState, shows itself only while UserDataHolder reports an
 * offer, writes the remaining offer time and picks a Russian or English background. While enabled
 * it rewrites the time on every OnTimersChanged and forwards clicks through OnButtonPressed.
 */
using System;
using UnityEngine;

public class OfferButtonController : MonoBehaviour 
{
	[SerializeField] private TextMesh TimerTextMesh;
	[SerializeField] private tk2dSprite background;
	[SerializeField] private tk2dUIItem button;

	public event Action OnButtonPressed;

	public void RefreshButtonState()
	{
		CalculateState();
		RefreshTimer();
		LocalizeButton();
	}

	private void CalculateState()
	{
		if(UserDataHolder.IsAnyOfferAvaliable() == false)
		{
			if(this.gameObject.activeInHierarchy == true)
			{
				// Deactivating runs OnDisable, which drops the timer and click subscriptions until
				// the object is enabled again.
				this.gameObject.SetActive(false);
			}
		}
		else
		{
			if(this.gameObject.activeInHierarchy == false)
			{
				this.gameObject.SetActive(true);
			}
		}
	}

	private void OnEnable()
	{
		UserDataHolder.OnTimersChanged += UserDataHolder_OnTimersChanged;
		button.OnClickUIItem += Button_OnClickUIItem;
	}

	private void OnDisable()
	{
		UserDataHolder.OnTimersChanged -= UserDataHolder_OnTimersChanged;
		button.OnClickUIItem -= Button_OnClickUIItem;
	}

	private void UserDataHolder_OnTimersChanged ()
	{
		RefreshTimer();
	}

	private void RefreshTimer()
	{
		TimerTextMesh.text = FormatTimer(Constants.MAX_OFFER_TIMER - UserDataHolder.GetOfferTimer());
	}

	private string FormatTimer(float timerValue)
	{
		// The cast applies before the division: 3599.4 seconds left becomes 3599, shown as
		// "59:59".
		int minsMax = (int)timerValue / 60;
		int secondsMax = (int)timerValue % 60;
		return string.Format("{0}:{1}",minsMax.ToString("D2"),secondsMax.ToString("D2"));
	}

	private void LocalizeButton()
	{
		// Any language other than RU uses the English sprite.
		if(LangManager.CurrentLanguage == LangType.RU)
		{
			background.SetSprite("offer_rus");
		}
		else
		{
			background.SetSprite("offer_eng");
		}
	}

	private void FireOnButtonPressedEvent()
	{
		if(OnButtonPressed != null)
		{
			OnButtonPressed();
		}
	}

	private void Button_OnClickUIItem (tk2dUIItem obj)
	{
		FireOnButtonPressedEvent();
	}

}
