/*
 * Friend-help window whose close and play buttons both run the optional callback, then close.
 */
using System;
using UnityEngine;

public class FriendTiredWindow : BaseFriendHelpWindow
{
	private Action _callback;

	public FriendTiredWindow()
	{

	}

	public void Init(Int32 season, Action callback)
	{
		// Looks up the season's helper friend before storing the callback.
		GetHelperFriend(season);
		_callback = callback;
	}

	private void CloseWindow()
	{
		if (_callback != null)
		{
			_callback();
		}
		OnWindowClose();
	}

	protected override void OnButtonClosePressed(tk2dUIItem obj)
	{
		CloseWindow();
	}

	protected override void OnPlayButtonPressed(tk2dUIItem obj)
	{
		CloseWindow();
	}
}
