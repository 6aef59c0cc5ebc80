/*
 * A base for items that glide to a grid cell. Move stores the target local position and the
 * controller, and each Update steps toward that target with a speed that ramps up. On arrival it
 * calls OnMoveFinished, which subclasses extend and which notifies the controller. Deactivate and
 * Activate park and reuse an instance, resetting its destroy-reported flag and its sprite colour.
 */
using UnityEngine;

public class MovingItem : BaseItem
{
    protected Vector3 _localPosTarget;
    protected bool _isNeedMove;

    private ItemsMoveController _currentController;

    protected bool _destroyReported;

    float _additionalSpeed = 0f;

    private Vector3 _guiTarget;
    private bool _isNeedMoveGUI;

    protected override void Start()
    {
        base.Start();
    }

    /// <summary>
    /// Move item to specified target point.
    /// </summary>
    /// <param name="target">Target.</param>
    /// <param name="currentController">Current controller.</param>
    public virtual void Move(ItemCoords target, ItemsMoveController currentController)
    {
        _localPosTarget = GetLocalPosition(target);
        _isNeedMove = true;
        // A controller must be given here, because OnMoveFinished calls it without a check.
        _currentController = currentController;
    }

    protected virtual void Update()
    {
        MoveUpdate();
    }

    #region MOVE

    private void MoveUpdate()
    {
        if(_isNeedMove)
        {
            float remainDistance = (_transform.localPosition - _localPosTarget).magnitude;

            // MoveTowards lands exactly on the target, so the distance reaches 0 and the finish
            // branch runs on the following frame.
            if (remainDistance > 0)
            {
                // The factor starts at 0.5 and grows by 3 per second while below 1. After about a
                // third of a second the item moves at roughly 1.5 times ITEM_SPEED.
                _transform.localPosition = Vector3.MoveTowards(_transform.localPosition, _localPosTarget, Time.deltaTime*Constants.ITEM_SPEED * (0.5f + _additionalSpeed));

                if (_additionalSpeed < 1)
                    _additionalSpeed += Time.deltaTime * 3;

            }
            else
            {
                _isNeedMove = false;
                OnMoveFinished();
            }
        }
    }

    protected virtual void OnMoveFinished()
    {
        // Reset so that the next move starts slowly again.
        _additionalSpeed = 0;
        _currentController.OnItemMoveFinished();
    }
    #endregion

    /// <summary>
    /// Deactivate item.
    /// </summary>
    public void Deactivate(Transform parent)
    {
        GetTransform();
        _transform.parent = parent;
        _transform.position = Vector3.zero;
        gameObject.SetActive(false);

        _destroyReported = false;

        MainSprite.color = Color.white;
    }

    public void Activate()
    {
        gameObject.SetActive(true);
        ClearType();
    }

    protected virtual void ClearType() { }

    // damage callback
    public override void Damage(TilesDestroyer destroyer)
    {
    }
}
