/*
 * A mole that cannot be selected, shown by a show animation in InitMole and toggled on or off by
 * SetUsed. Any kind of damage reports it to the task controller once per InitMole cycle, asks the
 * field to destroy it with false, and tells the destroyer the tile is not destroyed. When the hide
 * clip completes, the field is asked again with true.
 */
using UnityEngine;

public class Mole : SelectableItem {

    [SerializeField]
    private tk2dSpriteAnimator anim;

    // status of destroyer
    public bool IsUsed;

    #region MonoBehaviour

    private void Start()
    {
        // Subscribed once in Start; the handler checks the clip name, so other clips are ignored.
        anim.AnimationCompleted += OnHideAnimEnds;
    }

    #endregion

    protected override bool IsCanSelect()
    {
        return false;
    }

    public override void Damage(TilesDestroyer destroyer)
    {
        // _destroyReported is cleared by InitMole and by Deactivate, so repeated damage within one
        // appearance reports only once.
        if (!_destroyReported)
        {
            MyFieldController.TaskController.ReportMoleDestroyed(this);
            _destroyReported = true;
        }

        MyFieldController.DestroyMole(Coords, false);
		destroyer.OnSingleTileDamaged(this, false);

    }

    public override void DamageAsNearItem(TilesDestroyer destroyer)
    {
        Damage(destroyer);
    }

    public override void DamageAsCenter(TilesDestroyer destroyer)
    {
        Damage(destroyer);
    }

    public static bool CanDestroy(BaseItem item)
    {
        bool result = false;
        if (item is Tile)
        {
            // Only simple tiles without a red bug or a snail qualify; anything that is not a Tile
            // returns false.
            if ((item as Tile).IsSimpleTile() && !(item as Tile).IsWithRedBug() && !(item as Tile).isTileSnail())
            {
                    result = true;
            }
        }
        return result;
    }

    public void StartDestroyAnim()
    {
        anim.Play("mole_hide");
    }
    public void InitMole()
    {

        anim.Play("mole_show");
        SetUsed(true);
        _destroyReported = false;

    }

    public void OnHideAnimEnds(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
    {
        if (clip.name == "mole_hide")
            MyFieldController.DestroyMole(Coords, true);
    }


    public void SetUsed(bool isUsed)
    {
        IsUsed = isUsed;
        gameObject.SetActive(isUsed);
    }
}
