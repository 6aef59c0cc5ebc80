/*
 * Slides this transform's local position toward a target at 300 units per second and calls a
 * callback once on arrival. StartMove arms a move, and GetMovingState reports whether one is still
 * running.
 */
using UnityEngine;
using System;

public class MermaidIndicator : MonoBehaviour {
	private const float SPEED = 300f;
	private Transform _transform;
	private Vector3 _target;
	private Action _callback;
	private bool _isMoveEnded;
	private bool _isNeedMove;
	
	// Use this for initialization
	void Start () {
		_transform = transform;
	}
	
	public void StartMove(Vector3 target, Action callback) {
		this._target = target;
		this._isMoveEnded = false;
		this._callback = callback;
		_isNeedMove = true;
	}
	
	public bool GetMovingState() {
		return _isNeedMove;
	}
	
	// Update is called once per frame
	void Update () {
		if(_isNeedMove) {
			float distance = (_transform.localPosition - _target).magnitude;
			// MoveTowards lands exactly on the target once a step covers the remaining gap, so
			// distance reaches 0 and the callback fires on the following frame.
			if(distance > 0) {
				_transform.localPosition = Vector3.MoveTowards(_transform.localPosition, _target, Time.deltaTime * SPEED);
			}else {
				if(!_isMoveEnded) {
					if(_callback != null) {
						_callback();
					}
					_isMoveEnded = true;
					_isNeedMove = false;
				}
			}
		}
	}
}
