/*
 * Simple message window: Init fills the header and message, and the close button only closes it.
 */
using System;
using UnityEngine;

public class InfoWindow : BaseWindow
{
	public tk2dUIItem CloseButton;
	public TextMeshController Header;
	public TextMeshController Message;

    public GameObject[] windowTexts;

	public InfoWindow()
	{

	}

	/// <summary>
	/// Resolves both localized strings and passes them to the string overload. Only this overload
	/// runs ChangeFontOfText, so callers passing raw strings skip the font change.
	/// </summary>
	public void Init(LangElement header, LangElement message)
	{
		Init(LangManager.GetText(header), LangManager.GetText(message));
        foreach (GameObject windowText in windowTexts)
        {
            windowText.GetComponent<TextMeshController>().ChangeFontOfText();
        }
	}

	public void Init(String header, String message)
	{
		Header.Text = header;
		Header.Commit();
		
		Message.Text = message;
		Message.Commit();
	}

	private void OnEnable()
	{
		CloseButton.OnClickUIItem += OnCloseButtonPressed;
	}

	private void OnDisable()
	{
		CloseButton.OnClickUIItem -= OnCloseButtonPressed;
	}

	private void OnCloseButtonPressed(tk2dUIItem obj)
	{
		OnWindowClose();
	}
}
