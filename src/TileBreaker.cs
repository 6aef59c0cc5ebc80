/*
 * Moving item that turns the tile at its arrival coordinates into a broken tile, and decides which
 * tiles it may jump onto.
 */
using UnityEngine;

public class TileBreaker : MovingItem
{

	/// <summary>
	/// Plain non-explosive tiles qualify, and so do unobstructed super tiles without worm or
	/// explosive; red bug and snail tiles never qualify.
	/// </summary>
	public static bool CanJump(BaseItem item)
    {
        bool canJump = false;
        
        if(item is Tile)
        {
            bool baseCondition = (item as Tile).IsCanDamageBackField() && !(item as Tile).isWithWorm() && (item as Tile).GetSuperType() != FigureType.Simple && !(item as Tile).IsExplosive();
            bool addCondition = !(item as Tile).IsWithRedBug() && !(item as Tile).isTileSnail();
            canJump = ((item as Tile).IsSimpleTile() || baseCondition) && addCondition;    
        }
        return canJump;
    }

    protected override void OnMoveFinished()
    {
        MyFieldController.ChangeTileToBreaked(Coords);
        base.OnMoveFinished();
    }
}
