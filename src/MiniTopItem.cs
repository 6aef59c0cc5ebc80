/*
 * Leaderboard row that shows a person's name and score, or an invite prompt when given null. It
 * raises OnInviteButtonPressed when its invite button is clicked on a row without a person id.
 */
using System;
using UnityEngine;


public class MiniTopItem : BaseMiniTopItem 
{
	public event Action OnInviteButtonPressed;

	[SerializeField] private TextMeshController _nameTextMesh;
	[SerializeField] private GUILocalizedText _inviteButtonText;
	[SerializeField] private tk2dUIItem _inviteButton;
	[SerializeField] private GameObject _scoreParent;

	public override void Initialize (MiniTopPersonData person)
	{
		base.Initialize (person);


		// A null person switches the row to the placeholder: localized add text, a visible invite
		// button and a hidden score; _personId is not assigned in this branch.
		if(person == null)
		{
			_nameTextMesh.Text = LangManager.GetText(LangElement.level_dialog_add_msg);
			_nameTextMesh.Commit();
			_inviteButton.gameObject.SetActive(true);
			_inviteButtonText.UpdateText(null);
			_scoreParent.SetActive(false);
		}
		else
		{
			_nameTextMesh.Text = person.Name;
			_nameTextMesh.Commit();
			_inviteButton.gameObject.SetActive(false);
			_scoreParent.SetActive(true);
			_scoreTextMesh.Text = person.Score.ToString();
			_scoreTextMesh.Commit();
			_personId = person.Id;
		}
	}

	private void OnEnable()
	{
		_inviteButton.OnClickUIItem += InviteButton_OnClickUIItem;
	}

	private void OnDisable()
	{
		_inviteButton.OnClickUIItem -= InviteButton_OnClickUIItem;
	}

	private void InviteButton_OnClickUIItem (tk2dUIItem obj)
	{
		// Clicks are ignored whenever _personId holds a value.
		if(string.IsNullOrEmpty(_personId))
		{
			if(OnInviteButtonPressed != null)
			{
				OnInviteButtonPressed();
			}
		}
	}
}
