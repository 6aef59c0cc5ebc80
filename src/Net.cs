/*
 * A net item with a static check of whether a tile can be caught.
 */
using UnityEngine;

public class Net : BaseItem
{
    // check if item is net destroyer
    public static bool CanCatch(BaseItem item)
    {
        bool result = false;
        if ((item as Tile).IsSimpleTile())
            result = true;

        if ((item as Tile).IsOnLocust())
            result = true;

        // This test comes last, so a tile already on a net is rejected even if it is simple or has
        // a locust.
        if ((item as Tile).IsOnNet())
            result = false;

        return result;
    }
}
