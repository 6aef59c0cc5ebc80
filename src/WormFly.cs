/*
 * Flies a worm to a target tile. On arrival it sets the tile's upper layer to level 1, advances
 * the worm task, lowers the field's worm counter and deactivates itself.
 */
using UnityEngine;

public class WormFly : BaseItem
{
    public Tile target;
    public void SetTarget(Tile target)
    {
        gameObject.SetActive(true);
        this.target = target;

        transform.LookAt(target.transform);

        // Turns the object in the 2D plane to face the target with a 135 degree offset, replacing
        // the LookAt result.
        float angle = Mathf.Atan2(target.transform.position.y - transform.position.y, target.transform.position.x - transform.position.x) * Mathf.Rad2Deg;
        transform.rotation = Quaternion.Euler(0, 0, angle - 135);
    }

    public void Update()
    {
        if (target != null)
        {

            float dist = (_transform.localPosition - target.transform.localPosition).magnitude;
            // Moves at ITEM_SPEED per second until within 10 local units, then finishes; without a
            // target it just deactivates.
            if (dist > 10)
                _transform.localPosition = Vector3.MoveTowards(_transform.localPosition, target.transform.localPosition, Time.deltaTime * Constants.ITEM_SPEED);
            else
                Finish();
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    void Finish()
    {
        target.SetUpperLayerState(1);
        MyFieldController.IncreaseWormsTask();
        gameObject.SetActive(false);
        MyFieldController.WormsCounter--;
    }
}
