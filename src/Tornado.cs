using System;
using UnityEngine;

/// <summary>
/// The tornado booster's whirl: shown while the field is mixed, it calls back once both the field
/// reports the mix finished and it has spun for at least SPIN_TIME seconds.
/// </summary>
public class Tornado : MonoBehaviour
{
    private const float SPIN_TIME = 1f;

    private Action _onDone;
    private bool _isActive;
    private bool _isFieldMixed;
    private float _timer;

    public void Activate(Action onDone)
    {
        _onDone = onDone;
        _isFieldMixed = false;
        _timer = 0f;
        _isActive = true;
        gameObject.SetActive(true);
    }

    public void ReportFieldMixed()
    {
        _isFieldMixed = true;
    }

    private void Update()
    {
        if (!_isActive)
        {
            return;
        }
        _timer += Time.deltaTime;
        if (_isFieldMixed && _timer >= SPIN_TIME)
        {
            _isActive = false;
            gameObject.SetActive(false);
            _onDone();
        }
    }
}
