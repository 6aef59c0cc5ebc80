/*
 * Models a back-layer jar tile with one or two hit levels. SetLevel stores the level and redraws
 * the sprite. Each Damage call lowers the level, then starts a coroutine. After 0.1 s the
 * coroutine plays the sound and particles and reports the hit to the TilesDestroyer. When the
 * level reaches zero it also hides the sprite, reports the destruction to the task controller once
 * and destroys the object.
 */
using System.Collections;
using UnityEngine;

public class BackItem : BaseItem {

    private int _level;
    private TilesDestroyer _tilesDestroyer;
    private bool _destroyReported;

    protected override void RefreshGraphics()
    {
        // Level 2 shows the second sprite. Level 1, and also 0 or below, shows the first sprite.
        if (_level > 1)
        {
            MainSprite.SetSprite("jar_level_2");
        }
        else
        {
            MainSprite.SetSprite("jar_level_1");
        }
    }

    public void SetLevel(bool isDouble) {
        if (!isDouble) {
            _level = 1;            
        }else {
            _level = 2;
        }
        RefreshGraphics();
    }

    public override void Damage(TilesDestroyer tilesDestroyer)
    {
        // From 2 a hit drops to 1, so the tile stays and is redrawn. From 1 it drops to 0 and the
        // tile is destroyed. If SetLevel was never called, the level goes from 0 to -1 and is also
        // destroyed.
        _level -= 1;

        if (_level <= 0)
        {
            StartCoroutine(PlayAnimation(tilesDestroyer, true));
        }
        else
        {
            StartCoroutine(PlayAnimation(tilesDestroyer, false));
        }
    }

    IEnumerator PlayAnimation(TilesDestroyer tilesDestroyer, bool isDestroy) {
        // Because of this delay, OnSingleTileDamaged runs after Damage has already returned, not
        // inside it.
        yield return new WaitForSeconds(0.1f);
        SoundManager.PlaySound(SoundType.Stone);
        if (isDestroy) {
            MyFieldController.ParticlesController.EmmitBackLayer1(Coords);
            MyFieldController.ParticlesController.EmmitBubbles(Coords, new Color32(195,155,118,255));
            MainSprite.GetComponent<Renderer>().enabled = false;
        }
        else {
            MyFieldController.ParticlesController.EmmitBackLayer2(Coords);
            MyFieldController.ParticlesController.EmmitBubbles(Coords, new Color32(254,183,116,255));
            RefreshGraphics();
        }

        tilesDestroyer.OnSingleTileDamaged(this, isDestroy);

        if (isDestroy) {
            // The flag stops the task controller from counting this tile more than once.
            if (!_destroyReported) {
                MyFieldController.TaskController.ReportBackItemDestroyed(this);
                _destroyReported = true;
            }                        
            Destroy(gameObject);
        }
    }
}
