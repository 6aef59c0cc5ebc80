/*
 * Two-state slider switch. Each click flips _isEnabled, raises OnSettingChange at once, and moves
 * _slider toward _positions[0] when on or _positions[1] when off, updating the sprite on arrival.
 * Init sets the state without raising the event and snaps the slider into place. Subclasses can
 * change the sprites and react to animation start and end.
 */
using System;
using UnityEngine;

public class SettingButton : MonoBehaviour 
{
	[SerializeField] private Transform _slider;
	[SerializeField] private tk2dUIItem _button;
	[SerializeField] private Vector3 [] _positions;
	[SerializeField] private float _sliderSpeed = 700;
	[SerializeField] protected tk2dBaseSprite _sliderback;

	protected bool _isEnabled;
	private bool _isAnimationEnabled;
	private Vector3 _targetPosition;

	public event Action<bool> OnSettingChange;

	public void Init(bool defaultState)
	{
		_isEnabled = defaultState;

		RefreshGraphics();
		ForceRefreshState();
	}

	private void OnEnable()
	{
		_button.OnClickUIItem +=OnButtonPressed;
	}

	private void OnDisable()
	{
		_button.OnClickUIItem -=OnButtonPressed;
	}

	private void OnButtonPressed(tk2dUIItem sender)
	{
		// Clicks during a running animation are ignored, so state and slider cannot get out of
		// step.
		if(_isAnimationEnabled == false)
		{
			_isAnimationEnabled = true;
			_isEnabled = !_isEnabled;
			FireOnSettingChangeEvent();

			if(_isEnabled)
			{
				_targetPosition = _positions[0];
			}
			else
			{
				_targetPosition = _positions[1];
			}

			OnAnimationStarted();
		}
	}

	private void Update()
	{
		if(_isAnimationEnabled)
		{
			float distance = (_slider.localPosition - _targetPosition).magnitude;
			// Movement stops once within 1 unit of the target, so the slider may rest just short
			// of it; at the default speed of 700 and 60 frames per second it moves about 11.7
			// units per frame.
			if(distance > 1)
			{
				_slider.localPosition = Vector3.MoveTowards(_slider.localPosition,_targetPosition,Time.deltaTime * _sliderSpeed);
			}
			else
			{
				_isAnimationEnabled = false;
				OnAnimationEnded();
			}
		}
	}

	protected virtual void OnAnimationEnded()
	{
		RefreshGraphics();
	}

	protected virtual void RefreshGraphics()
	{
		if(_isEnabled)
		{
			_sliderback.SetSprite("Enabled");
		}
		else
		{
			_sliderback.SetSprite("Disabled");
		}
	}

	protected virtual void ForceRefreshState()
	{
		if(_isEnabled)
		{
			_slider.localPosition = _positions[0];
		}
		else
		{
			_slider.localPosition = _positions[1];
		}
	}

	protected virtual void OnAnimationStarted()
	{

	}

	private void FireOnSettingChangeEvent()
	{
		if(OnSettingChange != null)
		{
			OnSettingChange(_isEnabled);
		}
	}
}
