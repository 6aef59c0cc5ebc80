/*
 * Models a selectable bottom item protected by stacked coverings: net, upper lock, root, spread
 * and upper block. Damage checks them in that fixed order and removes or lowers only the first one
 * it finds. Only an item with no covering left reports its destruction to the task controller and
 * destroys itself. Neighbour damage clears root, spread or block, but never net or lock, and then
 * defers to the base class. Each covering's setter stores its state and refreshes its own
 * graphics.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BottomItem : SelectableItem {

    private bool _isOnNet;
    
    public GameObject NetGraphics;

    public tk2dSprite UpperLock;
    public GameObject SpreadGraphics;
    public tk2dSprite UpperBlockGraphics;

    private int _upperLockLevel;
    private int _upperBlockLevel;

    /// <summary>
    /// This is cleared for 0.1 s after a root hit. While it is false, Damage ignores hits entirely,
    /// so several hits arriving together lower the root only once.
    /// </summary>
    private bool _canDamage = true;

    private bool _isOnSpread;

    public override void Damage(TilesDestroyer destroyer) {

        if (_canDamage) {
            // This is computed before any covering is removed. It is true only when nothing covers
            // the item, which is exactly the case where this hit destroys it.
            destroyer.OnSingleTileDamaged(this, !(IsOnNet() || IsOnRoot() || IsUpperLocked() || IsOnSpread() || IsInUpperBlock()));
            if (IsOnNet()) {
                SetNetState(false);
                return;
            }
            
            if (IsUpperLocked()) {
                SoundManager.PlaySound(SoundType.Metal);
                DamageUpperLock();
                MyFieldController.ParticlesController.EmmitUpperLock(Coords);
                return;
            }

            // A root hit also blocks all further direct damage until DamageCooldown resets the
            // flag.
            if (IsOnRoot()) {
                _canDamage = false;
                StartCoroutine(DamageCooldown());
                DecreaseRootLevel();
                return;                    
            }

            if (IsOnSpread()) {
                SoundManager.PlaySound(SoundType.Sand);
                SetSpreadState(false);
                MyFieldController.SpreadDamaged();
                MyFieldController.ParticlesController.EmmitSpread(Coords);
                return;
            }
            
            if (IsInUpperBlock()) {
                MyFieldController.ParticlesController.EmmitUpperBlock(Coords, _upperBlockLevel);
                DecreaseUpperBlockState();
                SoundManager.PlaySound(SoundType.Crate);
                return;
            }

            // This flag makes sure the destroyed item is reported to the task controller only
            // once.
            if (!_destroyReported) {
                MyFieldController.TaskController.ReportDownItemDestroyed(this);
                _destroyReported = true;
            }            
            Destroy(gameObject);

        }
    }

    /// <summary>
    /// Unlike Damage, neighbour hits skip the net and the upper lock, and the cooldown here gates
    /// only the root branch.
    /// </summary>
    public override void DamageAsNearItem(TilesDestroyer destroyer)
    {
        if (IsOnRoot()) {
            if (_canDamage) {
                _canDamage = false;
                DecreaseRootLevel();
                StartCoroutine(DamageCooldown());
            }
        }
        else if (IsOnSpread()) {
            SetSpreadState(false);
            MyFieldController.SpreadDamaged();
            MyFieldController.ParticlesController.EmmitSpread(Coords);
            SoundManager.PlaySound(SoundType.Sand);
        }
        else if (IsInUpperBlock()) {
            MyFieldController.ParticlesController.EmmitUpperBlock(Coords, _upperBlockLevel);
            DecreaseUpperBlockState();
            SoundManager.PlaySound(SoundType.Crate);
        }
        // The base call runs whichever branch was taken above, including when no covering was hit.
        base.DamageAsNearItem(destroyer);
    }

    private IEnumerator DamageCooldown() {
        yield return new WaitForSeconds(.1f);
        _canDamage = true;
    }

    public void RefreshBottomGraphics()
    {
        // Any item type not listed here leaves the current sprite unchanged.
        switch (Type) {
            case ItemType.Bottle:
                MainSprite.SetSprite("down");
                break;
            case ItemType.Manure:
                MainSprite.SetSprite("manure");
                break;
            case ItemType.Glove:
                MainSprite.SetSprite("glove");
                break;
            case ItemType.Hose:
                MainSprite.SetSprite("hose");
                break;
            case ItemType.Bailer:
                MainSprite.SetSprite("bailer");
                break;
        }
    }

    protected override bool IsCanSelect()
    {
        // An upper lock alone does not block selection.
        return !(IsOnNet() || IsOnRoot() || IsOnSpread() || IsInUpperBlock());
    }

    public void SetNetState(bool netState)
    {
        _isOnNet = netState;
        RefreshNetGraphics();
    }

    public bool IsOnNet()
    {
        return _isOnNet;
    }

    private void RefreshNetGraphics()
    {
        if (_isOnNet)
        {
            NetGraphics.SetActive(true);
        }
        else
        {
            NetGraphics.SetActive(false);
        }
    }

    public bool IsUpperLocked()
    {
        return _upperLockLevel > 0;
    }

    public void DamageUpperLock()
    {
        // There is no lower bound here. Damage calls this only while the lock level is above 0.
        _upperLockLevel--;
        RefreshUpperLockGraphics();
    }

    public void SetUpperLockState(int level) {
        _upperLockLevel = level;
        RefreshUpperLockGraphics();
    }

    private void RefreshUpperLockGraphics()
    {
        // Level 0 hides the lock, and levels 1 and 2 pick their sprite. Any other value only logs
        // and leaves the previous sprite shown.
        if (_upperLockLevel == 0) {
            UpperLock.gameObject.SetActive(false);
        }
        else {
            UpperLock.gameObject.SetActive(true);
            if (_upperLockLevel == 1) {
                UpperLock.SetSprite("lock_1");
            }
            else if (_upperLockLevel == 2) {
                UpperLock.SetSprite("lock_2");
            }
            else {
                Debug.Log("cannot state for upper level: " + _upperLockLevel);
            }
        }
    }


    public bool IsOnSpread() {
        return _isOnSpread;
    }

    public override void SetSpreadState(bool enabled)
    {
        _isOnSpread = enabled;
        RefreshSpreadGraphics();
    }

    private void RefreshSpreadGraphics() {
        if (_isOnSpread) {
            SpreadGraphics.SetActive(true);
        }
        else {
            SpreadGraphics.SetActive(false);
        }
    }

    private void RefreshUpperBlockGraphics()
    {
        // Levels 1 to 3 show the block sprite and hide the item's own sprite. Any other value,
        // including 0, reverses that.
        if (_upperBlockLevel == 1) {
            UpperBlockGraphics.gameObject.SetActive(true);
            UpperBlockGraphics.SetSprite("block_1");
            MainSprite.GetComponent<Renderer>().enabled = false;
        }
        else if (_upperBlockLevel == 2) {
            UpperBlockGraphics.gameObject.SetActive(true);
            UpperBlockGraphics.SetSprite("block_2");
            MainSprite.GetComponent<Renderer>().enabled = false;
        }
        else if (_upperBlockLevel == 3) {
            UpperBlockGraphics.gameObject.SetActive(true);
            UpperBlockGraphics.SetSprite("block_3");
            MainSprite.GetComponent<Renderer>().enabled = false;
        }
        else {
            UpperBlockGraphics.gameObject.SetActive(false);
            MainSprite.GetComponent<Renderer>().enabled = true;
        }
    }

    public void SetUpperBlockState(int level) {
        _upperBlockLevel = level;
        RefreshUpperBlockGraphics();
    }

    public void DecreaseUpperBlockState() {
        _upperBlockLevel--;
        // Clamping at 0 keeps IsInUpperBlock false and the graphics in the uncovered state even
        // after extra calls.
        if (_upperBlockLevel < 0) {
            _upperBlockLevel = 0;
        }
        RefreshUpperBlockGraphics();
    }

    public bool IsInUpperBlock() {
        return _upperBlockLevel > 0;
    }
}
