/*
 * Drives one pooled marker that flies to a target point and reports its arrival. The pool calls
 * Init once. For each use, the controller takes a particle, which the pool activates, and calls
 * StartFly and SetGraphics. Update then moves the particle each frame until it is within 2 units
 * of the target. On arrival it snaps to the target, invokes the stored callback with its type, and
 * hands itself to the controller, which returns it to the pool through Deactivate.
 */
using UnityEngine;
using System;

public class TaskParticle : MonoBehaviour {
    private static Vector3 _defaultScale = new Vector3(0.8f, 0.8f, 0.8f);
    public tk2dSprite MainSprite;

    private Vector3 _target;
    private bool _isNeedMove;
    private Transform _transform;
    private TaskParticlesController _controller;
    private Action<TaskType> _callback;
    private float distance;
    private bool _readyToMove;
    private Vector3 _randomDirection;
    private float _timer;
    private float _maxTime;
    private TaskType _type;

    /// <summary>
    /// Parents the particle under the pool object at its origin, so the localPosition given later
    /// to StartFly is relative to that parent. The object stays inactive until Activate.
    /// </summary>
    public void Init(TaskParticlesController controller, Transform poolParent, float scale) {
        this._transform = base.transform;
        this._transform.parent = poolParent;
        this._transform.localPosition = Vector3.zero;

        this._controller = controller;

        this.MainSprite.scale = new Vector3(scale, scale, scale);
        base.gameObject.SetActive(false);
    }

    public void SetGraphics(TaskType type) {
        this._type = type;
        var spriteName = GetSpriteName(type);
        // An empty name, from a type GetSpriteName does not list, leaves the sprite unchanged, so
        // a reused particle keeps the graphic from its previous flight.
        if (!string.IsNullOrEmpty(spriteName)) {
            this.MainSprite.SetSprite(spriteName);
        }
    }

    public void Activate() {
        base.gameObject.SetActive(true);
    }

    /// <summary>
    /// localStart is local to the pool parent, while target is compared with the world position in
    /// Update. Setting _readyToMove true sends Update to the fly branch. The drift values chosen
    /// here are read only by the other branch: a direction with x in -1..1 and y in 0.3..1, and a
    /// duration of 0.3 to 0.5 s.
    /// </summary>
    public void StartFly(Vector3 localStart, Vector3 target, Action<TaskType> callback) {
        this._transform.localPosition = localStart;
        this._target = target;
        this._isNeedMove = true;
        this._callback = callback;
        this._randomDirection = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(0.3f, 1f));
        this._readyToMove = true;
        this._maxTime = UnityEngine.Random.Range(0.3f, 0.5f);
    }

    private void Update() {
        if (this._isNeedMove) {
            if (!this._readyToMove) {
                // The drift speed is 750/2 = 375 units per second along a direction that Slerp
                // shrinks toward zero each frame. For example, at a deltaTime of 0.02 the step is
                // 7.5 times the direction vector.
                this._transform.Translate(this._randomDirection * Time.deltaTime * 750f / 2);
                this._randomDirection = Vector3.Slerp(this._randomDirection, Vector3.zero, Time.deltaTime);
                this.MainSprite.scale = Vector3.Lerp(this.MainSprite.scale, _defaultScale, Time.deltaTime * 5f);

                // Once _maxTime has passed, the timer is reset to zero for the next use and the
                // particle switches to flying.
                if (this._timer < this._maxTime) {
                    this._timer += Time.deltaTime;
                } else {
                    this._timer = 0f;
                    this._readyToMove = true;
                }
            } else {
                // The particle moves 750 units per second. The 2-unit threshold ends the flight,
                // and the snap below closes the remaining gap.
                this.distance = (this._transform.position - this._target).magnitude;
                if (this.distance > 2f) {
                    this._transform.position = Vector3.MoveTowards(this._transform.position,
                                                                   this._target,
                                                                   Time.deltaTime * 750f);
                } else {
                    this._transform.position = this._target;
                    this._isNeedMove = false;
                    // The callback must be non-null. It runs before the controller releases the
                    // particle, because release deactivates the particle and resets its position.
                    // Clearing the callback afterwards drops the reference while the particle
                    // waits in the pool.
                    this._callback(this._type);
                    this._callback = null;
                    this._controller.OnParticleMoveEnded(this);
                }
            }
        }
    }

    public void Deactivate() {
        base.gameObject.SetActive(false);
        this._transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Получить тип частицы
    /// </summary>
    public TaskType GetCurrentType() {
        return this._type;
    }

    /// <summary>
    /// Получить имя спрайта для заданого типа
    /// </summary>
    public static string GetSpriteName(TaskType type) {
        switch (type) {
            case TaskType.anyColor:
                return "taskFishAny";
            case TaskType.UpperItem:
                return "task_worm";
            case TaskType.UpperItem2:
                return "task_worm_2";
            case TaskType.BackItem:
                return "task_stone";
            case TaskType.DownItem:
                return "task_bank";
            case TaskType.TileRed:
                return "task_tile_red";
            case TaskType.TileGreen:
                return "task_tile_green";
            case TaskType.TileBlue:
                return "task_tile_blue";
            case TaskType.TileYellow:
                return "task_tile_yellow";
            case TaskType.TilePurple:
                return "task_tile_purple";
            case TaskType.TileOrange:
                return "task_tile_orange";
            case TaskType.TileWhite:
                return "task_tile_white";
            case TaskType.Mole:
                return "task_mole";
            case TaskType.Manure:
                return "task_manure";
            case TaskType.Bailer:
                return "task_bailer";
            case TaskType.Glove:
                return "task_glove";
            case TaskType.Hose:
                return "task_hose";
            case TaskType.Root:
                return "task_root";
            case TaskType.CabbageButterfly:
                return "task_cabbage_butterfly";
            case TaskType.SnailAll:
                return "snail_task";
            case TaskType.SnailBlue:
                return "snail_blue";
            case TaskType.SnailGreen:
                return "snail_green";
            case TaskType.SnailOrange:
                return "snail_orange";
            case TaskType.SnailPurple:
                return "snail_purple";
            case TaskType.SnailRed:
                return "snail_red";
            case TaskType.SnailWhite:
                return "snail_white";
            case TaskType.SnailYellow:
                return "snail_yellow";
        }
        return string.Empty;
    }
}
