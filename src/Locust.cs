/*
 * A locust at level 1 or 2 whose sprite depends on its level and on whether it is jumping. It
 * lists the relative offsets it may jump to and checks whether a target can be stepped on.
 * AnimateJump shows the moving sprite, and the move-finished callback switches it back. Both
 * damage paths remove it through the field controller, but only direct damage reports its level to
 * the task controller.
 */
using UnityEngine;
using System.Collections.Generic;

public class Locust : MovingItem
{
    public int LocustLevel;
    public bool IsMoving;

    public override void Damage(TilesDestroyer destroyer)
    {
        destroyer.OnSingleTileDamaged(this, true);
        MyFieldController.DestroyLocust(this);
        MyFieldController.TaskController.ReportLocustDamaged(this, LocustLevel);
    }

    public override void DamageAsCenter(TilesDestroyer destroyer)
    {
        destroyer.OnSingleTileDamaged(this, true);
        MyFieldController.DestroyLocust(this);
    }

    protected override void RefreshGraphics()
    {
        // A level other than 1 or 2 leaves the sprite unchanged.
        if (LocustLevel == 1)
        {
            if (IsMoving)
                MainSprite.SetSprite("locust1_2");
            else
                MainSprite.SetSprite("locust1_1");
        }
        if (LocustLevel == 2)
        {
            if (IsMoving)
                MainSprite.SetSprite("locust2_2");
            else
                MainSprite.SetSprite("locust2_1");
        }
    }

    /// <summary>
    /// Gets all possible moves.
    /// </summary>
    /// <returns>The all possible moves.</returns>
    public List<ItemCoords> GetAllPossibleMoves()
    {
        // A level other than 1 or 2 keeps this empty list, so such a locust has no moves.
        List<ItemCoords> availableCoords = new List<ItemCoords>();
        if(LocustLevel == 1)
        {
            availableCoords = new List<ItemCoords>
            { new ItemCoords(1, 0),
                new ItemCoords(-1, 0),
                new ItemCoords(0, 1),
                new ItemCoords(0, -1)
            };
        }

        if (LocustLevel == 2)
        {
            // Level 2 jumps two cells straight or one cell diagonally, eight offsets in all; level
            // 1 has four single orthogonal steps.
            availableCoords = new List<ItemCoords>
            { new ItemCoords(2, 0),
                new ItemCoords(-2, 0),
                new ItemCoords(0, 2),
                new ItemCoords(0, -2),

                new ItemCoords(1, 1),
                new ItemCoords(-1, 1),
                new ItemCoords(1, -1),
                new ItemCoords(-1, -1)
            };
        }

        return availableCoords;
    }

    public bool CanStepOn(BaseItem item)
    {
        // Only a Tile qualifies, and only if no locust is already on it and it can damage the back
        // field.
        bool result = true;

        // check is tile
        if (item is Tile)
        {
            if((item as Tile).IsOnLocust())
                result = false;

            if (!(item as Tile).IsCanDamageBackField() )
                result = false;
        }
        else
            result = false;

        return result;
    }

	public static bool IsBlockedBy(Tile tile)
	{
		// Separate from CanStepOn: the tile is blocked if any one of these six states is set.
		return tile.IsOnNet() || tile.IsInUpperBlock() || tile.IsUpperLocked() || tile.IsOnSpread() || tile.IsOnRoot() || tile.IsOnCocoon();
	}

    public void AnimateJump()
    {
        IsMoving = true;
        RefreshGraphics();
    }

    protected override void OnMoveFinished()
    {
        // The base runs first, so the controller is notified before the sprite returns to idle.
        base.OnMoveFinished();
        IsMoving = false;
        RefreshGraphics();
    }
}
