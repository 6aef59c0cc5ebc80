/*
 * Base for windows that register with a WindowsController and, on close, notify it and destroy
 * their own object.
 */
using UnityEngine;

public class BaseWindow : MonoBehaviour
{
    protected WindowsController _windowsController;

    protected bool _isActive;

	public void SetController(WindowsController wc)
	{
		_windowsController = wc;
        _isActive = true;
	}

	protected void OnWindowClose()
	{
        _isActive = false;
		_windowsController.OnWindowClose(this);
		GameObject.Destroy(gameObject);
	}
}
