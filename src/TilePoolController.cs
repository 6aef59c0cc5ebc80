/*
 * Keeps a stack-like free list of inactive tiles created by Prepare, handing out the last one and
 * appending released ones.
 */
using UnityEngine;
using System.Collections.Generic;

public class TilePoolController : MonoBehaviour {
    public List<MovingItem> _pool;
    public Transform PoolParent;
    public GameObject TilePrefab;

    public void Prepare(int size) {
        this._pool = new List<MovingItem>();
        for (int i = 0; i < size; i++) {
            Tile tile = Instantiate(this.TilePrefab).GetComponent<Tile>();
            tile.Deactivate(this.PoolParent);
            this._pool.Add(tile);
        }
    }

    public MovingItem GetFreeItem() {
        // The pool must not be empty: with no items the index is -1, and the list indexer throws.
        int index = this._pool.Count - 1;
        MovingItem tile = this._pool[index];
        tile.Activate();
        this._pool.Remove(tile);

        return tile;
    }

    public void ReleaseItem(MovingItem itemToRelease) {
        itemToRelease.Deactivate(this.PoolParent);

        this._pool.Add(itemToRelease);
    }
}
