using System;
using UnityEngine;

/// <summary>
/// A button of the lives store: Init(false) greys it out (the Disabled look shows) and its clicks
/// then raise nothing; Init(true) shows it normal and clicks raise OnButtonPressed.
/// </summary>
public class BaseBuyLiveButton : MonoBehaviour
{
    public event Action OnButtonPressed;

    [SerializeField] private tk2dUIItem _button;
    [SerializeField] private GameObject _enabledLook;
    [SerializeField] private GameObject _disabledLook;

    private bool _isEnabled;

    public void Init(bool isEnabled)
    {
        _isEnabled = isEnabled;
        _enabledLook.SetActive(isEnabled);
        _disabledLook.SetActive(!isEnabled);
    }

    private void OnEnable()
    {
        _button.OnClickUIItem += Button_OnClickUIItem;
    }

    private void OnDisable()
    {
        _button.OnClickUIItem -= Button_OnClickUIItem;
    }

    private void Button_OnClickUIItem(tk2dUIItem obj)
    {
        if (_isEnabled && OnButtonPressed != null)
        {
            OnButtonPressed();
        }
    }
}
