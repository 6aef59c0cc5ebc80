using System;
using UnityEngine;

/// <summary>
/// Pitchfork booster: the player picks one cell and the field damages the item there (a charged
/// super-long tile also takes one random colour).
/// </summary>
public class Hoop : MonoBehaviour
{
    public FieldController FieldController;

    private Action _onEndUse;
    private bool _isUsing;

    /// <summary>
    /// onStartUse runs when a target is picked (the booster is paid then); onEndUse when the damage
    /// is over, or at once when aiming ends without a target.
    /// </summary>
    public void Use(Action onEndUse, Action onStartUse)
    {
        FieldController.PrepareSelectionMode(delegate(BaseItem selectedItem)
        {
            RunHoop(selectedItem, onEndUse, onStartUse);
        });
    }

    private void RunHoop(BaseItem item, Action onEndUse, Action onStartUse)
    {
        // The field calls the selection callback a second time with null; a running hoop ignores it.
        if (_isUsing)
        {
            return;
        }
        if (item == null)
        {
            onEndUse();
            return;
        }
        onStartUse();
        _isUsing = true;
        _onEndUse = onEndUse;
        SoundManager.PlaySound(SoundType.Pithchfork);
        FieldController.PrepareHoop(item, this);
        FieldController.UseHoop(item);
    }

    public void OnTileDestroyed()
    {
        _isUsing = false;
        FieldController.EndHoop();
        _onEndUse();
    }
}
