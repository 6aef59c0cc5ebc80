/*
 * Base component for one grid cell item: it places its transform under a parent, stores the cell
 * coords, type and field controller, then calls an overridable graphics hook. The three damage
 * entry points each report the item to the destroyer as one damaged tile unless a subclass
 * overrides them. The transform is cached lazily, so Init can run before Start.
 */
using System;
using UnityEngine;

public class BaseItem : MonoBehaviour
{
	public tk2dSprite MainSprite;
	public ItemCoords Coords;
	protected Transform _transform;
	public Transform MainGraphicsTransform;
	public ItemType Type;
	public FieldController MyFieldController;
	protected TilesDestroyer _currentDestroyer;
	
	protected void GetTransform()
	{
		if(_transform == null)
		{
			_transform = transform;
		}
	}
	
	// Use this for initialization
	protected virtual void Start ()
	{
		GetTransform();
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
	
	public void Init(ItemCoords coords, Transform parent, ItemType type, FieldController fieldController)
	{
		GetTransform();
		_transform.parent = parent;
		_transform.localPosition = GetLocalPosition(coords);
		Coords = coords;
		Type = type;
		MyFieldController = fieldController;
		RefreshGraphics();
	}
	
	/// <summary>
	/// Differs from Init only in taking the local position directly instead of deriving it from
	/// coords.
	/// </summary>
	public void InitAtPosition(ItemCoords coords, Vector3 localPos, Transform parent, ItemType type, FieldController fieldController)
	{
		GetTransform();
		_transform.parent = parent;
		_transform.localPosition = localPos;
		Coords = coords;
		Type = type;
		MyFieldController = fieldController;
		RefreshGraphics();
	}
	
	public Vector3 GetLocalPosition(ItemCoords coords)
	{
		return new Vector3(coords.I * Constants.CELL_SIZE, coords.J * -Constants.CELL_SIZE);
	}
	
	protected virtual void RefreshGraphics()
	{
		
	}
	
	/// <summary>
	/// The base versions of the three damage methods all pass false to the destroyer.
	/// </summary>
	public virtual void Damage(TilesDestroyer destroyer)
	{
		destroyer.OnSingleTileDamaged(this, false);
	}
	
	public virtual void DamageAsCenter(TilesDestroyer destroyer)
	{
		destroyer.OnSingleTileDamaged(this, false);
	}
	
	public virtual void DamageAsNearItem(TilesDestroyer destroyer)
	{
		destroyer.OnSingleTileDamaged(this, false);
	}
	
	public virtual bool IsCanDamageBackField()
	{
		return true;
	}
}
