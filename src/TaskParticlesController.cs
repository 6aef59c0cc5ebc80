/*
 * Builds the effect pools, starts flying markers and point popups at board cell positions, and
 * takes them back when they finish. Finished items come back through OnParticleMoveEnded, which
 * also throttles the arrival sound.
 */
using UnityEngine;
using System.Collections;
using System;

public class TaskParticlesController : MonoBehaviour {
    public TaskParticlesPoolController PoolController;

    private float _scale;
    private Transform _transform;

    private bool _isCanPlayTaskSound = true;

    public void Init(int size, float scale) {
        this.PoolController.Prepare(size, this, scale);
        this._scale = scale;
        this._transform = base.transform;
    }

    public void SetFieldScale() {
    }

    public void EmmitParticle(ItemCoords coords, TaskType type, Vector3 target, Action<TaskType> callback) {
        var particle = this.PoolController.GetFreeItem();
        particle.StartFly(this.GetPositionByItemCoords(coords), target, callback);
        particle.SetGraphics(type);
        if (type == TaskType.UpperItem2) {
            particle.transform.localScale = new Vector3(0.7f, 0.7f);
        }
    }

    public void EmmitPoints(int value, ItemCoords coords, TaskPointsType type) {
        if (value > 0) {
            var points = this.PoolController.GetFreePointItem();
            if (points != null) {
                points.StartAnimation(value, this.GetPositionByItemCoords(coords), type);
            }
        }
    }

    public void OnParticleMoveEnded(TaskParticle particle)
    {
        // At most one arrival sound plays per 0.1 s window, and the coroutine reopens the gate.
        // The bank sound is used only for DownItem.
        if (this._isCanPlayTaskSound)  {
            this._isCanPlayTaskSound = false;
            base.StartCoroutine(this.WaitTaskSound());
            if (particle.GetCurrentType() == TaskType.DownItem) {
                SoundManager.PlaySound(SoundType.Bank);
            }else {
                SoundManager.PlaySound(SoundType.Targret);
            }
        }
        this.PoolController.ReleaseItem(particle);
    }

    public void OnParticleMoveEnded(TaskParticlePoints particle) {
        this.PoolController.ReleaseItem(particle);
    }

    private IEnumerator WaitTaskSound() {
        yield return new WaitForSeconds(0.1f);
        this._isCanPlayTaskSound = true;
    }

    private Vector3 GetPositionByItemCoords(ItemCoords coords) {
        // Maps cell I,J to a local position, with rows going down. For example, with scale 0.5, I
        // = 2 and this object's local x = 100, x = 2·CELL_SIZE·0.5 − 100·0.5 = CELL_SIZE − 50.
        var x = coords.I * (Constants.CELL_SIZE * this._scale) -
            this._transform.localPosition.x * (1f - this._scale);
        var y = -coords.J * (Constants.CELL_SIZE * this._scale) -
            this._transform.localPosition.y * (1f - this._scale);
        return new Vector3(x, y, 0f);
    }
}
