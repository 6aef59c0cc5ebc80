/*
 * Base for small leaderboards of three slots: Init puts a copy of the player in slot 0 and fills
 * slots 1 and 2 from the sorted others, using dummies where there are too few. Subclasses override
 * RefreshGraphics and OnAvatarLoaded; LoadAvatars asks the shared avatar loader for each slot with
 * a picture URL, and results arrive through OnAvatarLoaded while the component is enabled.
 */
using System;
using UnityEngine;

public class MiniTopController : MonoBehaviour
{
    protected MiniTopPersonData[] _persons;

    protected AvatarLoader _loader;

    public virtual void Init(MiniTopPersonData player, MiniTopPersonData[] others = null)
    {
        FindAvatarLoader();

        _persons = new MiniTopPersonData[3];

        _persons[0] = new MiniTopPersonData();
        _persons[0].Copy(player);
        if (others != null)
        {
            // Array.Sort reorders the caller's array in place, using the ordering
            // MiniTopPersonData defines.
            Array.Sort(others);
        }

        for (int i = 1; i < _persons.Length; i++)
        {
            _persons[i] = new MiniTopPersonData();
            // Each slot starts as a dummy and is overwritten only when a sorted other exists; with
            // one other, slot 1 copies it and slot 2 stays a dummy.
            _persons[i].MakeDummy(i);
            if (others != null)
            {
                int idx = i - 1;
                if (idx >= 0 && idx < others.Length)
                {
                    _persons[i].Copy(others[idx]);
                }
            }
        }
    }

    protected void LoadAvatars()
    {
        for (int i = 0; i < _persons.Length; i++)
        {
            // Slots with a null or empty URL, such as dummies without pictures, are not requested.
            if (!string.IsNullOrEmpty(_persons[i].PictureUrl))
            {
                _loader.LoadAvatar(_persons[i].PictureUrl, _persons[i].Id, true);
            }
        }
    }

    protected virtual void RefreshGraphics()
    {
    }

    protected virtual void OnAvatarLoaded(LoadedAvatarData data)
    {

    }

    protected virtual void OnEnable()
    {
        FindAvatarLoader();
        _loader.OnAvatarLoaded += OnAvatarLoaded;
    }

    protected virtual void OnDisable()
    {
        _loader.OnAvatarLoaded -= OnAvatarLoaded;
    }

    protected void FindAvatarLoader()
    {
        if (_loader == null)
        {
            _loader = AppController.GetInstance().AvatarLoader;
        }
    }
}
