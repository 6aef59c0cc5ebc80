/*
 * Music toggle button: shows the saved Music option at start, and on each click flips it, saves
 * options, notifies AppController and redraws.
 */
using UnityEngine;

public class MusicSettingButton : BaseSingleSettingButton
{
	protected  override void Start()
	{
		base.Start();
		RefreshGraphics(UserDataHolder.Options.Music);
	}
	
	protected override void _button_OnClickUIItem (tk2dUIItem obj)
	{
		base._button_OnClickUIItem (obj);

		UserDataHolder.Options.Music = !UserDataHolder.Options.Music;
		UserDataHolder.SaveOptions();
		AppController.GetInstance().ReportMusicSettingsChanges();

		RefreshGraphics(UserDataHolder.Options.Music);
	}
}
