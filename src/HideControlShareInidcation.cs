/*
 * Share indication that shows Control from Start, hides it when a share begins and shows it again
 * once the share animation ends, whatever the result.
 */
using UnityEngine;

public class HideControlShareInidcation : BaseShareIndication 
{
	[SerializeField]
	protected GameObject Control;

	protected override void Start ()
	{
		base.Start ();

		Control.SetActive (true);
	}

	public override void StartShare ()
	{
		Control.SetActive(false);

		base.StartShare ();
	}

	protected override void OnShareAnimationEnds (bool result)
	{
		base.OnShareAnimationEnds (result);

		Control.SetActive (true);
	}
}
