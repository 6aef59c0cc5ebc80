/*
 * Base for a toggle button that swaps its sprite between two named sprites by a setting's state,
 * leaving click handling and setting logic to subclasses.
 */
using UnityEngine;

public class BaseSingleSettingButton : MonoBehaviour
{
	[SerializeField]
	private string _enabledSpriteName;
	
	[SerializeField]
	private string _disabledSpriteName;
	
	[SerializeField]
	private tk2dBaseSprite _graphics;
	
	[SerializeField]
	private tk2dUIItem _button;
	
	
	
	protected virtual void Start()
	{
	}
	
	
	
	private void OnEnable()
	{
		// Pairing with OnDisable keeps one click subscription while active; _button must be
		// assigned.
		_button.OnClickUIItem += _button_OnClickUIItem;
	}
	
	
	
	private void OnDisable()
	{
		_button.OnClickUIItem -= _button_OnClickUIItem;
	}
	
	
	
	protected void RefreshGraphics(bool settingEnabled)
	{
		if (settingEnabled)
		{
			_graphics.SetSprite(_enabledSpriteName);
		}
		else
		{
			_graphics.SetSprite(_disabledSpriteName);
		}
	}
	
	
	
	/// <summary>
	/// Empty here; subclasses override it to react to clicks.
	/// </summary>
	protected virtual void _button_OnClickUIItem (tk2dUIItem obj)
	{
	}
}
