/*
 * Reveals the _hiddenObjects group after repeated clicks on _button: the first 47 clicks only
 * count, and the 48th and later clicks activate it. The count survives disabling and re-enabling
 * the component.
 */
using UnityEngine;

public class HiddenObjects : MonoBehaviour 
{
	[SerializeField] private tk2dUIItem _button;
	[SerializeField] private GameObject _hiddenObjects;

	private int _pressCounts;

	private void OnEnable()
	{
		_button.OnClickUIItem += _button_OnClickUIItem;
	}

	private void _button_OnClickUIItem(tk2dUIItem obj)
	{
		if(_pressCounts <47)
		{
			_pressCounts++;
		}
		else
		{
			_hiddenObjects.SetActive(true);
		}
	}

	private void OnDisable()
	{
		_button.OnClickUIItem -= _button_OnClickUIItem;
	}
}
