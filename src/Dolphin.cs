/*
 * Runs the column bonus. Use starts field selection. When an item is chosen, the object is placed
 * below that item's column and moved upward each frame, while the field's destroy list is reported
 * back item by item as the object passes. Finish calls the end callback only after the field
 * reports tiles destroyed and the object reaches its target, in whichever order those arrive.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class Dolphin : MonoBehaviour
{
	private Transform _transform;

	private bool _isNeedMove;

	private Vector3 _target;

	private Action _onMoveFinished;

	public FieldController FieldController;

	private List<BaseItem> _destroyList;

	private bool _isTileDestroyed;

	private bool _isUsePointPassed;

	public Dolphin()
	{
	}

	public void Use(Action onEndUse, Action onStartUse)
	{
		// Both completion flags are reset for each use, because Finish needs both of them set
		// during the current use.
		this._isTileDestroyed = false;
		this._isUsePointPassed = false;
		this.FieldController.PrepareSelectionMode(delegate(BaseItem selectedItem)
		{
			this.RunDolphin(selectedItem, onEndUse, onStartUse);
		});
	}

	private void RunDolphin(BaseItem item, Action onEndUse, Action onStartUse)
	{
		// A null selection means aiming ended with no item: only onEndUse runs, so the charge
		// callback never fires.
		if (item == null)
		{
			if (onEndUse != null)
			{
				onEndUse();
			}
			return;
		}
		if (onStartUse != null)
		{
			onStartUse();
		}
		if (this._transform == null)
		{
			this._transform = base.transform;
		}
		SoundManager.PlaySound(SoundType.Plow);
		Vector3 startPosition = this.GetPositionByItemCoords(item.Coords);
		this._transform.localPosition = new Vector3(startPosition.x, startPosition.y, this._transform.localPosition.z);
		base.gameObject.SetActive(true);
		this._isNeedMove = true;
		// Target y of 600 sits above the field; the start y comes from GetPositionByItemCoords.
		this._target = new Vector3(this._transform.localPosition.x, 600f, this._transform.localPosition.z);
		this._onMoveFinished = onEndUse;
		// The field returns the items to destroy; DetectItemsCollision hands them back one at a
		// time as the object passes them.
		this._destroyList = this.FieldController.UseDolphin(item.Coords, this);
	}

	private void Update()
	{
		if (this._isNeedMove)
		{
			float distance = (this._transform.localPosition - this._target).magnitude;
			// The object moves at twice Constants.ITEM_SPEED per second and stops once it is
			// within 10 units of the target.
			if (distance > 10f)
			{
				this._transform.localPosition = Vector3.MoveTowards(this._transform.localPosition, this._target, Time.deltaTime * Constants.ITEM_SPEED * 2f);
			}
			else
			{
				this._isNeedMove = false;
				this._isUsePointPassed = true;
				this.Finish();
				base.gameObject.SetActive(false);
			}
			this.DetectItemsCollision();
		}
	}

	private void Finish()
	{
		if (this._isTileDestroyed && this._isUsePointPassed)
		{
			this.FieldController.ReportDolphinFinished();
			this._onMoveFinished();
		}
	}

	public void OnTilesDestroyed()
	{
		this._isTileDestroyed = true;
		this.Finish();
	}

	/// <summary>
	/// At most one item is reported per frame: the first item in list order whose y is below the
	/// object's y is removed and passed to ReportDolphinCollides.
	/// </summary>
	private void DetectItemsCollision()
	{
		BaseItem passedItem = null;
		foreach (BaseItem item in this._destroyList)
		{
			if (item.transform.localPosition.y < this._transform.localPosition.y)
			{
				passedItem = item;
				break;
			}
		}
		if (passedItem != null)
		{
			this._destroyList.Remove(passedItem);
			this.FieldController.ReportDolphinCollides(passedItem);
		}
	}

	private Vector3 GetPositionByItemCoords(ItemCoords coords)
	{
		return new Vector3(coords.I * Constants.CELL_SIZE, -860f, 0f);
	}
}
