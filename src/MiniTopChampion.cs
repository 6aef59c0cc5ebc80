/*
 * Podium view of the top persons. After base setup it sorts _persons and puts the first into the
 * middle column (index 1), the second into column 0 and the third into column 2. It then starts
 * loading avatars. Every loaded avatar goes to all columns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MiniTopChampion : MiniTopController
{
	[SerializeField] private ChampionColumn[] _columns;

	public override void Init (MiniTopPersonData player, MiniTopPersonData[] others = null)
	{
		base.Init (player, others);
		Array.Sort (_persons);
		RefreshGraphics ();
		LoadAvatars ();
		StartCoroutine (StartAnimations ());
	}

	protected override void RefreshGraphics ()
	{
		// At least one person is required here; the second and third columns are filled only when
		// those persons exist.
		_columns [1].Initialize(_persons[0] );

		if(_persons.Length > 1)
		{
			_columns [0].Initialize(_persons[1] );
		}

		if(_persons.Length > 2)
		{
			_columns [2].Initialize(_persons[2] );
		}
	}

	private IEnumerator StartAnimations()
	{
		// After one frame the columns animate left, right, then middle, 0.5 seconds apart.
		yield return null;

		_columns[0].StartAnimation();

		yield return new WaitForSeconds(0.5f);

		_columns[2].StartAnimation();

		yield return new WaitForSeconds(0.5f);

		_columns[1].StartAnimation();
	}

	protected override void OnAvatarLoaded (LoadedAvatarData data)
	{
		for(int a =0;a < _columns.Length ;a++)
		{
			_columns[a].OnAvatarLoaded(data);
		}
	}
}
