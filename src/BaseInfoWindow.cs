/*
 * Gives a window a close button that calls OnWindowClose while the window is enabled, and changes
 * the font of each listed text once at Start.
 */
using UnityEngine;

public class BaseInfoWindow : BaseWindow
{
	public tk2dUIItem CloseButton;
	public GameObject[] windowTexts;
	
	#region monobehaviour functions
	void Start ()
    {
        // Each entry must carry a TextMeshController, or the call fails.
        foreach (GameObject item in windowTexts)
        {
            item.GetComponent<TextMeshController>().ChangeFontOfText();
        }
    }
	#endregion
	
	#region object functions
	protected virtual void OnEnable()
	{
		CloseButton.OnClickUIItem += OnButtonClosePressed;
	}

	protected virtual void OnDisable()
	{
		// Pairing this with OnEnable stops a disabled window from reacting and keeps re-enabling
		// from adding a second handler.
		CloseButton.OnClickUIItem -= OnButtonClosePressed;
	}
	
	protected virtual void OnButtonClosePressed(tk2dUIItem obj)
	{
		OnWindowClose();
	}
	#endregion
}
