/*
 * Plays an explosion. ShowEffect emits particles and reparents ObjectsToShake under ShakePoint.
 * Update then jitters ShakePoint around its saved position for SHAKE_TIME seconds. Finally,
 * ReleaseTransforms puts each object back under its saved parent at its saved local position.
 */
using UnityEngine;
public class EhinusExpodeEffect : MonoBehaviour
{
	private const float SHAKE_TIME = 1f;

	public Transform ShakePoint;

	public Transform[] ObjectsToShake;

	private Transform[] _parents;

	private Vector3[] _defaultPos;

	private Vector3 _defaultLocalPosition;

	public tk2dUIItem Button;

	public ParticleSystem Explode;

	public ParticleSystem Bubbles;

	private bool _isShake;

	private float _timer;

	public EhinusExpodeEffect()
	{
	}

	private void Button_OnClickUIItem(tk2dUIItem obj)
	{
		this.ShowEffect();
	}

	/// <summary>
	/// Parents and local positions are saved before reparenting, so ReleaseTransforms can restore
	/// them index by index.
	/// </summary>
	private void PrepareTransforms()
	{
		this._parents = new Transform[this.ObjectsToShake.Length];
		this._defaultPos = new Vector3[this.ObjectsToShake.Length];
		for (int i = 0; i < this.ObjectsToShake.Length; i++)
		{
			this._parents[i] = this.ObjectsToShake[i].parent;
			this._defaultPos[i] = this.ObjectsToShake[i].transform.localPosition;
			this.ObjectsToShake[i].parent = this.ShakePoint;
		}
		this._defaultLocalPosition = this.ShakePoint.localPosition;
	}

	private void ReleaseTransforms()
	{
		for (int i = 0; i < this.ObjectsToShake.Length; i++)
		{
			this.ObjectsToShake[i].parent = this._parents[i];
			this.ObjectsToShake[i].localPosition = this._defaultPos[i];
		}
	}

	/// <summary>
	/// Calling this again during a shake keeps the parents saved when the shake began.
	/// </summary>
	public void ShowEffect()
	{
		if (!this._isShake)
		{
			this.PrepareTransforms();
		}
		this._isShake = true;
		this.Explode.Emit(2);
		this.Bubbles.Emit(80);
	}

	private void Update()
	{
		if (this._isShake)
		{
			// Each frame picks a random integer offset from -50 to 49 on each axis and moves from
			// the rest position toward it by at most 500 units per second (about 8.3 units at 60
			// fps). The offset is measured from rest and is not accumulated.
			Vector3 from = this._defaultLocalPosition + new Vector3(Random.Range(-50, 50), Random.Range(-50, 50), Random.Range(-50, 50));
			this.ShakePoint.transform.localPosition = Vector3.MoveTowards(this._defaultLocalPosition, from, Time.deltaTime * 500f);
			if (this._timer < SHAKE_TIME)
			{
				this._timer += Time.deltaTime;
			}
			else
			{
				this._isShake = false;
				this._timer = 0f;
				this.ReleaseTransforms();
			}
		}
	}
}
