/*
 * Sorts the persons, starts avatar loading and fills _items in sorted order, one item per person,
 * so _items needs at least as many entries as _persons; each loaded avatar is passed to every
 * item.
 */
using System;
using UnityEngine;

public class MiniTopStart : MiniTopController
{
	[SerializeField] private MiniTopItem[] _items;

	public override void Init (MiniTopPersonData player, MiniTopPersonData[] others = null)
	{
		base.Init (player, others);

		Array.Sort (_persons);
		LoadAvatars ();
		RefreshGraphics ();
	}

	protected override void RefreshGraphics ()
	{
		for(int a =0;a< _persons.Length;a++)
		{
			_items[a].Initialize(_persons[a] );
		}
	}

	protected override void OnAvatarLoaded (LoadedAvatarData data)
	{
		for(int a = 0; a < _items.Length;a++)
		{
			_items[a].OnAvatarLoaded(data);
		}
	}
}
