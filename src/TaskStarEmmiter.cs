/*
 * Spawns a given number of stars that fly from EmmisionPoint to TargetPoint, at least 0.2 s apart,
 * and reports each spawn and each finish to TaskController. Each star calls ReportStarFinished
 * when done, and the callback passed to StartEmmision fires when the count reaches zero.
 */
using UnityEngine;
using System.Collections;
using System;

public class TaskStarEmmiter : MonoBehaviour {
    private const float FLY_TIME = 2f;

    public TaskController TaskController;

    private Action _callback;
    private bool _isEnded;
    private int _starsCounter;

    public GameObject StarPrefab;
    public Transform EmmisionPoint;
    public Transform TargetPoint;

    public void StartEmmision(int starsCount, float timeDelta, Action callback) {
        this._callback = callback;
        this._starsCounter = starsCount;
        this._isEnded = false;
        base.StartCoroutine(this.EmmitStars(starsCount, timeDelta));
    }

    private IEnumerator EmmitStars(int starsCount, float timeDelta) {
        for (int i = 0; i < starsCount; i++) {
            GameObject tmpGO = Instantiate(this.StarPrefab,
                                                        this.EmmisionPoint.position,
                                                        Quaternion.identity);
            var star = tmpGO.GetComponent<EmmitedStar>();
            star.Init(this.TargetPoint.position, this);
            this.TaskController.ReportStarEmmited();
            // The spacing is max(timeDelta, 0.2): a timeDelta of 0.05 still waits 0.2 s, while 0.5
            // waits 0.5 s. A wait also follows the last star.
            if (timeDelta > 0.2f) {
                yield return new WaitForSeconds(timeDelta);
            } else {
                yield return new WaitForSeconds(0.2f);
            }
        }
    }

    public void ReportStarFinished() {
        // The argument is true for the last outstanding star, because the check comes before the
        // decrement.
        this.TaskController.ReportStarDeleted(this._starsCounter == 1);
        this._starsCounter--;
        // _isEnded keeps the callback to a single call per emission; a zero star count never fires
        // it, because nothing reports a finish.
        if (this._starsCounter == 0 && !this._isEnded) {
            this._callback();
            this._isEnded = true;
        }
        SoundManager.PlaySound(SoundType.Star);
    }
}
