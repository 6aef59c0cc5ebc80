/*
 * Holds two free lists, one of flying markers and one of point popups, which Prepare fills with
 * the same number of instances each. Items are taken from the end of a list and released to the
 * end, so the most recently returned item is reused first.
 */
using UnityEngine;
using System.Collections.Generic;

public class TaskParticlesPoolController : MonoBehaviour {
    public List<TaskParticle> _pool;
    public List<TaskParticlePoints> _poolPoints;
    public Transform PoolParent;
    public GameObject ParticlePrefab;
    public GameObject ParticlePointsPrefab;

    public void Prepare(int size, TaskParticlesController controller, float scale) {
        this._pool = new List<TaskParticle>();
        this._poolPoints = new List<TaskParticlePoints>();
        for (int i = 0; i < size; i++) {
            GameObject go = Instantiate(this.ParticlePrefab);
            var particle = go.GetComponent<TaskParticle>();
            particle.Init(controller, this.PoolParent, scale);
            this._pool.Add(particle);

            GameObject goPoints = Instantiate(this.ParticlePointsPrefab);
            var particlePoints = goPoints.GetComponent<TaskParticlePoints>();
            particlePoints.Init(controller, this.PoolParent, scale);
            this._poolPoints.Add(particlePoints);
        }
    }

    /// <summary>
    /// Returns null when the pool is empty. Otherwise it activates the particle before removing it
    /// from the free list.
    /// </summary>
    public TaskParticle GetFreeItem() {
        int index = this._pool.Count - 1;
        if (index >= 0) {
            var particle = this._pool[index];
            particle.Activate();
            this._pool.Remove(particle);

            return particle;
        }
        return null;
    }

    /// <summary>
    /// Unlike GetFreeItem, this does not activate the item, because StartAnimation does that
    /// itself.
    /// </summary>
    public TaskParticlePoints GetFreePointItem() {
        int index = this._poolPoints.Count - 1;
        if (index >= 0) {
            var particlePoint = this._poolPoints[index];
            this._poolPoints.Remove(particlePoint);

            return particlePoint;
        }
        return null;
    }

    public void ReleaseItem(TaskParticle itemToRelease) {
        itemToRelease.Deactivate();
        this._pool.Add(itemToRelease);
    }

    public void ReleaseItem(TaskParticlePoints itemToRelease) {
        itemToRelease.Deactivate();
        this._poolPoints.Add(itemToRelease);
    }
}
