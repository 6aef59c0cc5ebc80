/*
 * Drives one bonus button: a click raises OnBonusButtonPressed with the button's Type, but only
 * when Init found the bonus allowed by the tutorial controller. Until Init runs, _isCanUse is
 * false, so RefreshButton shows the locked icon.
 */
using UnityEngine;
public class BonusButtonController : MonoBehaviour
{
	public BonusTypes Type;

	[SerializeField]
	private GameObject lockedIcon;

	[SerializeField]
	private TextMesh quantityTextMesh;

	[SerializeField]
	private tk2dUIItem bonusButton;

	[SerializeField]
	private tk2dUITweenItem tweenItem;

	private bool _isCanUse;

	public BonusButtonController()
	{
	}

	public event System.Action<BonusTypes> OnBonusButtonPressed;

	private void OnEnable()
	{
		this.bonusButton.OnClickUIItem += new System.Action<tk2dUIItem>(this.OnButtonPressed);
	}

	private void OnDisable()
	{
		this.bonusButton.OnClickUIItem -= new System.Action<tk2dUIItem>(this.OnButtonPressed);
	}

	private void OnButtonPressed(tk2dUIItem obj)
	{
		if (this._isCanUse)
		{
			this.FireOnBonusButtonPressedEvent();
		}
	}

	private void FireOnBonusButtonPressedEvent()
	{
		if (this.OnBonusButtonPressed != null)
		{
			this.OnBonusButtonPressed(this.Type);
		}
	}

	public void Init(FieldController fc)
	{
		// The allowed state is read only here. A locked bonus also has its tween item disabled.
		this._isCanUse = fc.TutorialsContoller.IsCanUseBonus(this.Type);
		if (!this._isCanUse)
		{
			this.tweenItem.enabled = false;
		}
		this.RefreshButton();
	}

	public void RefreshButton()
	{
		this.lockedIcon.SetActive(!this._isCanUse);
		int bonusCount = UserDataHolder.GetBonus(this.Type);
		// A count of zero or less shows "+" instead of a number; for example, 3 shows "3" and 0
		// shows "+".
		if (bonusCount > 0)
		{
			this.quantityTextMesh.text = bonusCount.ToString();
		}
		else
		{
			this.quantityTextMesh.text = "+";
		}
	}
}
