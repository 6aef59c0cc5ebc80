/*
 * A cannon that cannot be selected and keeps a life counter shown in a text mesh. Each damage call
 * starts a coroutine that removes one life, at most once per 0.1-second window. It emits white
 * bubbles when lives reach zero and then reports to the destroyer whether it is destroyed.
 */
using UnityEngine;
using System.Collections;

public class Cannon : SelectableItem
{
    public TextMesh CannonTextMesh;

    private int _lives;

    bool _canDamage = true;

    protected override bool IsCanSelect()
    {
        // cannon not selectable
        return false;
    }

    public void SetLives(int lives)
    {
        _lives = lives;
        RefreshCannonText();
    }

    public void DecreaseLives()
    {
        _lives--;
        RefreshCannonText();
    }

    public void RefreshCannonText()
    {
        CannonTextMesh.gameObject.SetActive(true);
        CannonTextMesh.text = _lives.ToString();
    }

    public override void DamageAsNearItem(TilesDestroyer destroyer)
    {
        _currentDestroyer = destroyer;
        StartCoroutine(PerformDamage());
    }

    public override void Damage(TilesDestroyer destroyer)
    {
        _currentDestroyer = destroyer;
        StartCoroutine(PerformDamage());
       
    }

    IEnumerator PerformDamage()
    {
        // A second hit inside the 0.1 s window skips the decrement but still waits and then
        // reports.
        if (_canDamage)
        {
            _canDamage = false;
            DecreaseLives();

            bool isDestroyed = (_lives <= 0);
            if (isDestroyed)
                MyFieldController.ParticlesController.EmmitBubbles(Coords, Color.white);
        }
        yield return new WaitForSeconds(0.1f);
        _canDamage = true;
        // _currentDestroyer is shared by all running coroutines, so overlapping hits all report to
        // the destroyer set most recently.
        _currentDestroyer.OnSingleTileDamaged(this, (_lives <= 0));

    }

}
