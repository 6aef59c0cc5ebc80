/*
 * Sound toggle button: shows the saved Sound option at start, and on each click flips it, saves
 * options and redraws.
 */
using UnityEngine;

public class SoundSettingButton : BaseSingleSettingButton
{
	protected override void Start()
	{
		base.Start();	
		RefreshGraphics(UserDataHolder.Options.Sound);
	}
	
	protected override void _button_OnClickUIItem (tk2dUIItem obj)
	{
		base._button_OnClickUIItem (obj);
		UserDataHolder.Options.Sound = !UserDataHolder.Options.Sound;
		UserDataHolder.SaveOptions();

		RefreshGraphics(UserDataHolder.Options.Sound);
	}
}
