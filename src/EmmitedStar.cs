/*
 * Moves a star from its spawn point toward a target. Each frame it steers by lerping its current
 * direction toward the target, spins by one curve and scales by another. When it arrives it
 * reports to its emitter and destroys itself. Init must run before the first Update, since the
 * controller and the cached transform are set there.
 */
using UnityEngine;

public class EmmitedStar : MonoBehaviour {

    private const float LERP_FACTOR = .6f;

    private Vector3 _target;
    private TaskStarEmmiter _controller;
    private Transform _transform;
    private Vector3 _targetDirection;
    private Vector3 _resultDirection;
    private Vector3 _randomDirection;
    public Transform StarTransform;
    public AnimationCurve RotationSpeedCurve;
    public float RotationAmp;
    private float _rotationSpeed;
    private float _rotationTime;

    [SerializeField] private AnimationCurve _scaleAnimationCurve;
    [SerializeField] private tk2dSprite _mainSprite;

    public void Init(Vector3 target, TaskStarEmmiter emmitter) {
        _target = target;
        _controller = emmitter;
        _transform = transform;
        _resultDirection = _randomDirection;

        _mainSprite.color = Color.white;
    }


	void Update () {
        float distance = (transform.position - _target).magnitude;

        // The star finishes when it is within 1 unit of the target or no longer above the target's
        // y.
        if (distance > 1f && _transform.position.y > _target.y) {
            // The direction is clamped to unit length, so the movement stays at most 750 units per
            // second.
            _targetDirection = Vector3.ClampMagnitude(_target - _transform.position, 1);
            _resultDirection = Vector3.Lerp(_resultDirection, _targetDirection, Time.deltaTime);
            _transform.Translate(_resultDirection * Time.deltaTime * 750);

            _rotationSpeed = RotationSpeedCurve.Evaluate(_rotationTime) * RotationAmp;
            StarTransform.Rotate(Vector3.forward, Time.deltaTime * _rotationSpeed);
            _mainSprite.scale = Vector3.one * _scaleAnimationCurve.Evaluate(_rotationTime);

            // Time stops advancing once it passes 1, so both curves are then evaluated just past
            // 1.
            if (_rotationTime < 1f) {
                _rotationTime += Time.deltaTime;
            }
        }
        else {
            _controller.ReportStarFinished();
            Destroy(gameObject);
        }
	}
}
