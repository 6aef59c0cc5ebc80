/*
 * Counts down three BreakedStep calls from Awake, then asks the field controller to remove the
 * item at its cell.
 */
using UnityEngine;


public class Breaked : BaseItem {

    public int LifeTime;

    void Awake() {
        LifeTime = 3;
    }

    public void BreakedStep() {
        LifeTime -= 1;
        if (LifeTime <= 0) {
            MyFieldController.DestroyBreaked(Coords);
        }
    }
}
