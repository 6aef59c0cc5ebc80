/*
 * Package button that calls RefreshTimer after the base Init and on each
 * UserDataHolder.OnTimersChanged, subscribing alongside the base OnEnable and unsubscribing in
 * OnDisable.
 */
using UnityEngine;

public class SpecialOfferPackageButton : BasePackageButton 
{
	[SerializeField] private TextMeshController timeLeft;

	public override void Init ()
	{
		base.Init ();

		RefreshTimer ();
	}

	private void RefreshTimer()
	{
	}

	protected override void OnEnable ()
	{
		base.OnEnable ();

		UserDataHolder.OnTimersChanged += UserDataHolder_OnTimersChanged;
	}

	protected override void OnDisable ()
	{
		base.OnDisable ();
		UserDataHolder.OnTimersChanged -= UserDataHolder_OnTimersChanged;
	}

	private void UserDataHolder_OnTimersChanged ()
	{
		RefreshTimer ();
	}


}
