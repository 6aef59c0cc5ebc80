/*
 * Switch whose off state shows the English slider sprite and whose on state shows the Russian one.
 */
using UnityEngine;

public class SettingLanguageButton : SettingButton 
{
	protected override void RefreshGraphics ()
	{
		if(!_isEnabled)
		{
			_sliderback.SetSprite("Eng_slider");
		}
		else
		{
			_sliderback.SetSprite("Rus_slider");
		}
	}


}
