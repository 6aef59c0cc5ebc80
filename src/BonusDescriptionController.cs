/*
 * Shows the description panel for a selected bonus. ShowDescription activates the panel, fills in
 * the quantity or price, the icon and the description text, and stores the type so the cancel
 * button can report it through OnCancelButtonPressed. The info button toggles a tip object, and
 * Update hides that tip after TIP_SHOW_TIME seconds. HideDescription only deactivates the panel.
 */
using System;
using UnityEngine;
public class BonusDescriptionController : MonoBehaviour
{
	private const float TIP_SHOW_TIME = 2f;

	[SerializeField]
	private GUILocalizedText _descriptionTextMesh;

	[SerializeField]
	private tk2dSprite _iconSprite;

	[SerializeField]
	private TextMeshController _priceTextMesh;

	[SerializeField]
	private TextMeshController _quantityTextMesh;

	[SerializeField]
	private tk2dUIItem _cancelButton;

	[SerializeField]
	private tk2dUIItem _infoButton;

	[SerializeField]
	private GameObject _tipGameObject;

	/// <summary>
	/// The bonus last passed to ShowDescription; both the cancel event and the tip text use it.
	/// </summary>
	private BonusTypes _type;

	private bool _isTipShowed;

	/// <summary>
	/// Seconds since the tip was shown; Update resets it to 0 when it hides the tip.
	/// </summary>
	private float _timer;

	public BonusDescriptionController()
	{
	}

	public event Action<BonusTypes> OnCancelButtonPressed;

	private void OnEnable()
	{
		this._cancelButton.OnClickUIItem += new Action<tk2dUIItem>(this._cancelButton_OnClickUIItem);
		this._infoButton.OnClickUIItem += new Action<tk2dUIItem>(this._infoButton_OnClickUIItem);
	}

	private void OnDisable()
	{
		this._cancelButton.OnClickUIItem -= new Action<tk2dUIItem>(this._cancelButton_OnClickUIItem);
		this._infoButton.OnClickUIItem -= new Action<tk2dUIItem>(this._infoButton_OnClickUIItem);
	}

	private void _cancelButton_OnClickUIItem(tk2dUIItem obj)
	{
		if (this.OnCancelButtonPressed != null)
		{
			this.OnCancelButtonPressed(this._type);
		}
	}

	private void _infoButton_OnClickUIItem(tk2dUIItem obj)
	{
		if (!this._isTipShowed)
		{
			this.ShowTip();
		}
		else
		{
			this.HideTip();
		}
	}

	public void ShowDescription(BonusTypes type)
	{
		base.gameObject.SetActive(true);
		this._type = type;
		int bonus = UserDataHolder.GetBonus(type);
		// With bonuses in stock, the count is shown and the price is hidden. With none, the
		// quantity shows "+" and the price text shows GetBonusPrice for the type.
		if (bonus > 0)
		{
			this._quantityTextMesh.Text = bonus.ToString();
			this._priceTextMesh.gameObject.SetActive(false);
		}
		else
		{
			this._priceTextMesh.gameObject.SetActive(true);
			this._quantityTextMesh.Text = "+";
			this._priceTextMesh.Text = UserDataHolder.GetBonusPrice(type).ToString();
			this._priceTextMesh.Commit();
		}
		// Commit runs on the quantity in both branches, and on the price only when the price is
		// visible.
		this._quantityTextMesh.Commit();
		// Any type other than the three listed keeps whatever sprite the icon already had.
		switch (type)
		{
		case BonusTypes.SingleTile:
			this._iconSprite.SetSprite("gameview_buster_hayfork");
			break;
		case BonusTypes.LineVertical:
			this._iconSprite.SetSprite("gameview_buster_plow");
			break;
		case BonusTypes.Mixer:
			this._iconSprite.SetSprite("gameview_buster_tornado");
			break;
		}
		this._descriptionTextMesh.Element = this.GetDescriptionElement(type);
		this._descriptionTextMesh.UpdateText(null);
	}

	public void HideDescription()
	{
		base.gameObject.SetActive(false);
	}

	private void Update()
	{
		if (this._isTipShowed)
		{
			// The tip stays up until _timer reaches 2 seconds, and the next frame hides it; at 60
			// frames per second that is about 120 frames.
			if (this._timer < TIP_SHOW_TIME)
			{
				this._timer += Time.deltaTime;
			}
			else
			{
				this.HideTip();
				this._timer = 0f;
			}
		}
	}

	private void ShowTip()
	{
		this._isTipShowed = true;
		this._tipGameObject.SetActive(true);
		this._descriptionTextMesh.Element = this.GetDescriptionElement(this._type);
		this._descriptionTextMesh.UpdateText(null);
	}

	private void HideTip()
	{
		this._isTipShowed = false;
		this._tipGameObject.SetActive(false);
	}

	private LangElement GetDescriptionElement(BonusTypes type)
	{
		if (type == BonusTypes.SingleTile)
		{
			return LangElement.bonus_pitchfork_tooltip;
		}
		if (type == BonusTypes.LineVertical)
		{
			return LangElement.bonus_plow_tooltip;
		}
		// Any type other than the three listed falls back to the pitchfork tooltip.
		if (type != BonusTypes.Mixer)
		{
			return LangElement.bonus_pitchfork_tooltip;
		}
		return LangElement.bonus_tornado_tooltip;
	}
}
