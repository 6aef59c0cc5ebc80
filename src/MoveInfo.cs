/*
 * Pairs a moving item with the field coordinates it moves to.
 */
using UnityEngine;

public class MoveInfo
{
    public MovingItem Item;
    public ItemCoords Position;

    public MoveInfo(MovingItem item, ItemCoords position)
    {
        this.Item = item;
        this.Position = position;
    }
}
