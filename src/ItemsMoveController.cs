/*
 * Runs a batch of item moves and invokes one callback once every item in the batch has reported
 * back. Call Prepare, then AddItemToMove for each move, then StartMove; all three do nothing while
 * a batch is running.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemsMoveController
{
    private int _itemToMove = 0;
    private int _movedItems = 0;
    private System.Action _callback;
    private List<MoveInfo> _list;
    private bool _isMoved = false;

    public ItemsMoveController()
    {
    }

    public void Prepare()
    {
        if (!_isMoved)
        {
            _list = new List<MoveInfo>();
            _movedItems = 0;
            _itemToMove = 0;
        }
    }

    public void AddItemToMove(MoveInfo info)
    {
        if (!_isMoved)
        {
            _list.Add(info);
            _itemToMove++;
        }
    }

    /// <summary>
    /// With nothing added, the callback runs at once. Otherwise each item receives this controller,
    /// and the callback fires on the OnItemMoveFinished call that matches the added count, for
    /// example the third call of three.
    /// </summary>
    public void StartMove(System.Action onMoveFinished)
    {
        if (!_isMoved)
        {
            if (_itemToMove == 0)
            {
                onMoveFinished();
                return;
            }
            _isMoved = true;
            _callback = onMoveFinished;

            foreach (MoveInfo info in _list)
            {
                info.Item.Move(info.Position, this);

            }
        }

    }

    /// <summary>
    /// _movedItems is not reset here, so Prepare must run before the next batch.
    /// </summary>
    public void OnItemMoveFinished()
    {
        _movedItems++;

        if (_itemToMove == _movedItems)
        {
            _isMoved = false;
            _itemToMove = 0;
            if (_callback != null)
            {
                _callback();

            }
        }
    }

    public bool GetMoveState()
    {
        return _isMoved;
    }
}
