/*
 * A moving item the player picks with the mouse, which also supports a jump animation and root
 * overlays. Presses go to the field controller, through the bonus check in selection mode and
 * otherwise through normal selection, whose answer toggles the indicator. Update runs the base
 * move step and then a jump loop that bounces the main graphics between rest and MAX_JUMP above
 * it. Root state holds a type and a level from 3 down to 0; the level picks the root sprite, and
 * the main sprite stays hidden while roots are present.
 */
using UnityEngine;


public class SelectableItem : MovingItem
{
	const float MAX_JUMP = 10;

    public GameObject SelectionIndicator;

    bool _isJumpAnimationPlayed = false;
    bool _isMoveDown = false;


	Vector3 _maxJumpPos;
	Vector3 _defaultJumpPosition;


	public tk2dSprite RootGraphics;
	public tk2dSprite GrassGraphics;
	private int _rootType;
	private int _rootLevel;

    #region MonoBehaviour

    void OnMouseDown()
    {
        if (MyFieldController.GetSelectionModeState())
        {
            // IsCanSelectByBonus is not virtual, so subclasses that refuse normal selection, such
            // as Cannon or Mole, still reach the controller here; the indicator is left unchanged
            // in this branch.
            if (IsCanSelectByBonus())
            {
                MyFieldController.OnItemSelect(this);
            }
        }
        else
        {
            
            if (IsCanSelect())
            {
                bool canSelect = MyFieldController.OnItemSelect(this);
                EnableSelectionIndicator(canSelect);
            }
        }
    }

    void OnMouseUp()
    { 
    }


    void OnMouseEnter()
    {
        // Reports each item the pointer enters only while the left button is held down.
        if (Input.GetMouseButton(0))
        {
            if (IsCanSelect())
                MyFieldController.OnSelectableItemMouseEnter(this);
        }
    }

    #endregion

    #region SELECTION

    public void EnableSelectionIndicator(bool isEnable)
    {
        SelectionIndicator.SetActive(isEnable);
    }

    protected virtual bool IsCanSelect()
    {
        return !MyFieldController.GetInputLockedState();
    }

    protected bool IsCanSelectByBonus()
    {
        return !MyFieldController.GetInputLockedState();
    }

    #endregion 

    #region JUMP_ANIMATION

    public virtual void StartJumpAnim()
    {
        _isJumpAnimationPlayed = true;
        _isMoveDown = false;

		// Positions are local to the graphics' parent: rest is the origin and the peak is MAX_JUMP
		// units up.
		_defaultJumpPosition = Vector3.zero;
		_maxJumpPos = _defaultJumpPosition + new Vector3(0, MAX_JUMP, 0);
    }

    public virtual void StopJumpAnim()
    {
		if (_isJumpAnimationPlayed)
		{
			// Snaps the graphics back to rest only if a jump was actually running.
			MainGraphicsTransform.localPosition = _defaultJumpPosition;
		}
	
		_isJumpAnimationPlayed = false;

    }

	public bool IsJumpAnimPlaying()
	{
		return _isJumpAnimationPlayed;
	}

    private void JumpAnimUpdate()
    {
        if (_isJumpAnimationPlayed)
        {
            if (_isMoveDown)
            {
                // Direction flips once the graphics are within 1 unit of the current end point.
                if ((MainGraphicsTransform.localPosition - _defaultJumpPosition).magnitude > 1)
                {
                    // Falling runs at 37.5 units per second and rising at 75. With MAX_JUMP 10,
                    // about 9 units are covered each way, so a rise takes about 0.12 s and a fall
                    // about 0.24 s.
                    MainGraphicsTransform.localPosition = Vector3.MoveTowards(MainGraphicsTransform.localPosition, _defaultJumpPosition, Time.deltaTime * (750f / 20f));
                }
                else
                {
                    _isMoveDown = false;
                }
            }
            else
            {
                if ((MainGraphicsTransform.localPosition - _maxJumpPos).magnitude > 1)
                {
					MainGraphicsTransform.localPosition = Vector3.MoveTowards(MainGraphicsTransform.localPosition, _maxJumpPos, Time.deltaTime * (750f / MAX_JUMP));
                }
                else
                {
                    _isMoveDown = true;
                }
            }
        }
    }

    #endregion

	#region ROOTS

	public void SetRootType(int t)
	{
		_rootType = t;		
		// Every new root starts at full level 3, whatever its type.
		_rootLevel = 3;

		RefreshRootGraphics();

		// Type 0 means no root; setting it still plays the roots-explode particles.
		if(_rootType == 0)
		{
			MyFieldController.ParticlesController.EmmitRootsExplode(Coords);
		}
	}

	protected void DecreaseRootLevel()
	{
		// The level floors at 0. Particles play only when a level was actually removed, but the
		// field hears of root damage on every call. Example: 1 to 0 plays particles, while a call
		// at 0 does not.
		_rootLevel--; 
		if(_rootLevel < 0)
		{
			_rootLevel = 0;
		}
		else
		{
			MyFieldController.ParticlesController.EmmitRootsExplode(Coords);
		}

		RefreshRootGraphics();
		MyFieldController.OnRootDamaged(Coords);
		
	}

	protected void RefreshRootGraphics()
	{
		if(_rootType > 0)
		{
			RootGraphics.gameObject.SetActive(true);
			// Example: type 2 at level 3 uses the sprite root_2_3.
			string sprName = string.Format("root_{0}_{1}", _rootType, _rootLevel);
			RootGraphics.SetSprite(sprName);
			MainSprite.gameObject.SetActive(false);

			if(_rootType == 1)
			{
				// Grass is turned on only for type 1; other positive types leave it as it was.
				GrassGraphics.gameObject.SetActive(true);
			}
		}
		else
		{
			RootGraphics.gameObject.SetActive(false);
			GrassGraphics.gameObject.SetActive(false);
			MainSprite.gameObject.SetActive(true);
		}
	}

	public bool IsOnRoot()
	{
		return _rootType > 0;
	}

	public bool IsRootFullDamaged()
	{
		// With no root, a level of 0 does not count as fully damaged.
		if(_rootType == 0)
		{
			return false;
		}
		return _rootLevel == 0;
	}

	public int GetRootType()
	{
		return _rootType;
	}

	#endregion

	#region SPREAD

	public virtual void SetSpreadState(bool enabled)
	{
		
	}

	#endregion

	#region MonoBehaviour

	protected override void Update ()
	{
		base.Update ();
		// The move step runs before the jump step each frame.
		JumpAnimUpdate ();
	}
	#endregion
}
