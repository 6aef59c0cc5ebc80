/*
 * Debug screen that builds a scrollable list with one button per WindowType. Pressing a button
 * opens that window through the app's WindowsController and gives some window types fixed sample
 * arguments. The buttons are built once, on the first OnEnable; handlers are attached on every
 * enable and removed on disable.
 */
using UnityEngine;
using System.Collections.Generic;

public class WindowsTester : MonoBehaviour {
	#region Variables
	[SerializeField] private tk2dUIScrollableArea 	_area;
	[SerializeField] private Transform				_content;

	[SerializeField] private Transform				_windowPoint;

	[SerializeField] private GameObject				_buttonPrefab;

	[SerializeField] private tk2dUIItem				_exitButton;

	/// <summary>
	/// Local position of the next button; each new button moves it 100 units down.
	/// </summary>
	private Vector3									_spawnPosition = new Vector3(0, -71, 0);

	private WindowsController						_windowsController;

	private List<string>							_itemNames;
	private WindowsTestButton[]						_buttons;

	private bool									_initalized;
	#endregion

	void OnEnable() {
		if (!_initalized) {
			_windowsController = AppController.GetInstance().WindowsController;
			
			_windowsController.SetWindowPoint(_windowPoint.position);

			_itemNames = new List<string>(System.Enum.GetNames(typeof(WindowType)));
			
			_buttons = new WindowsTestButton[_itemNames.Count];
			for (int i = 0; i < _itemNames.Count; i++) {
				GameObject buttonObject = GameObject.Instantiate(_buttonPrefab) as GameObject;
				
				_buttons[i] = buttonObject.GetComponent<WindowsTestButton>();
				// Casts the loop index to WindowType, which matches _itemNames[i] only if the
				// enum's values run 0, 1, 2 and so on in declaration order.
				_buttons[i].Initalize((WindowType)i, _itemNames[i]);
				
				Transform tf = buttonObject.GetComponent<Transform>();
				
				tf.parent = _content;
				tf.localPosition = _spawnPosition;   
				
				_spawnPosition += new Vector3(0, -100, 0);
			}

			// After n buttons, _spawnPosition.y is -71 - 100n, so the scroll content grows by 71 +
			// 100n; for 3 buttons that is 371.
			_area.ContentLength -= _spawnPosition.y;

			_initalized = true;
		}

		if (_buttons != null) {
			foreach (WindowsTestButton b in _buttons) {
				b.OnButtonPressed += OnButtonPressed;
			}
		}

		_exitButton.OnClickUIItem += OnExitButtonPressed;
	}

	void OnDisable() {
		foreach (WindowsTestButton b in _buttons) {
			b.OnButtonPressed -= OnButtonPressed;
		}

		_exitButton.OnClickUIItem -= OnExitButtonPressed;
	}

	void OnExitButtonPressed(tk2dUIItem obj) {
		// Leaves the tester by loading the scene named menu.
		Application.LoadLevel("menu");
	}
	
	/// <summary>
	/// Types not listed in the switch are shown without an Init call; the listed ones get fixed
	/// sample values.
	/// </summary>
	private void OnButtonPressed(WindowType type) {
		BaseWindow win = _windowsController.ShowWindow(type);

		switch (type) {
			case WindowType.EndMoves:
				(win as EndMovesWindow).Init(LooseReason.Steps, 300, Callback);
				break;
			
			case WindowType.Info: 
				(win as InfoWindow).Init(LangElement.NoInternetHeader, LangElement.NoInternetMessage);
				break;
			
			case WindowType.EverydayGift:
				(win as EverydayGiftWindow).Init(1);
				break;
			
			case WindowType.ItemFound:
				(win as ItemFoundWindow).Init(3);
				break;
			
			case WindowType.OpenSeason:
				(win as OpenSeasonWindow).Init(2, null);
				break;

			case WindowType.ParentsDay:
				(win as ActionParentsDayWindow).Init(false, null);
				break;
		}
	}

	/// <summary>
	/// Receives the EndMoves window's result, which this tester does nothing with.
	/// </summary>
	private void Callback(EndMovesWindowResut result) {
	}
}
