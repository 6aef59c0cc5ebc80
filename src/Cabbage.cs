/*
 * Models a field item that can carry a butterfly. Direct, center and neighbour hits all mark it
 * damaged, hit the butterfly if one is attached, and report a non-destroying hit to the destroyer.
 * When the butterfly says it should self-destroy, it flies off, the field's butterfly count drops
 * and the field rechecks the cabbage state. The object is removed only through Selfdestroy or
 * DelayedSelfdestroy, which destroy it and clear its cell.
 */
using UnityEngine;

public class Cabbage : BaseItem {

    private CabbageButterfly _butterfly;
    private bool _withButterfly;
    private bool _wasDamaged;
    /// <summary>
    /// This static value is shared by every instance.
    /// </summary>
    public static int maxOrderNumber;
    private int _orderNumber;

    public override void DamageAsNearItem(TilesDestroyer destroyer)
    {
        _wasDamaged = true;
        DamageButterfly();
        destroyer.OnSingleTileDamaged(this,false);
    }

    public override void Damage(TilesDestroyer destroyer) 
    {
        _wasDamaged = true;

        if (MyFieldController.GetHoopUsage()) {
            if (MyFieldController.wasTargetOfHoop.I == Coords.I &&
                MyFieldController.wasTargetOfHoop.J == Coords.J)
                _wasDamaged = false;
        }
        else if (MyFieldController.GetDolphinUsage()) {
            if (MyFieldController.wasTargerOfDolphin.I == Coords.I)
                _wasDamaged = false;
        }

        DamageButterfly();
        destroyer.OnSingleTileDamaged(this, false);
    }

    /// <summary>
    /// Unity's Destroy takes effect at the end of the frame, so Coords is still valid for
    /// ClearMainField.
    /// </summary>
    private void DamageFinal(TilesDestroyer destroyer) {
        Destroy(gameObject);
        destroyer.ClearMainField(Coords);        
    }

    public override void DamageAsCenter(TilesDestroyer destroyer) {
        Damage(destroyer);
    }

    private void DamageButterfly() {
        if (_withButterfly) {
            _butterfly.HitButterfly();
            CheckButterflyState();
        }
    }

    void OnMouseDown() {
        if (MyFieldController.GetSelectionModeState()) {
            MyFieldController.OnAnotherItemSelect(this);
        }
    }

    protected bool IsCanSelectByBonus() {
        return _withButterfly;
    }


    private void CheckButterflyState() {
        if (_butterfly.CheckSelfdestroy()) {
            _butterfly.Selfdestroy();
            TakeOFFButterfly();
            MyFieldController.cabbageButterfliesCount--;     
            MyFieldController.CheckCabbageState();
        }
    }

    public void Selfdestroy(TilesDestroyer destroyer) {
        // While the dolphin is in use, removal is postponed by setting a field-controller flag.
        // DelayedSelfdestroy removes the cabbage without this check.
        if(MyFieldController.GetDolphinUsage()) { 
            MyFieldController.delayCabbageDestructionByPlough = true;
        } else DamageFinal(destroyer);
    }

    public void DelayedSelfdestroy(TilesDestroyer destroyer) {
        DamageFinal(destroyer);
    }

    public void SetButterfly(CabbageButterfly butterfly){
        _withButterfly = true;
        // The butterfly copies the cabbage's cell at the moment it is attached.
        butterfly.Coords = Coords;
        _butterfly = butterfly;
    }

    public CabbageButterfly GetButterfly() {
        return _butterfly;
    }

    /// <summary>
    /// A butterfly must be attached before this is called, because its animation is changed before
    /// the reference is dropped.
    /// </summary>
    public void TakeOFFButterfly() {       
        _butterfly.RefreshAnimation(CabbageButterflyAnimationState.Fly);
        _withButterfly = false;
        _butterfly = null;
    }

    public bool ContainsButterfly() {
        return _withButterfly;
    }

    public void SetOrder(int number) {
        _orderNumber = number;
    }

    public int GetOrderNumber() {
        return _orderNumber;
    }

    public void ResetHitStatus() {
        _wasDamaged = false;
    }

    public bool WasDamaged() {
        return _wasDamaged;
    }
}
