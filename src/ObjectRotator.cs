/*
 * Spins its transform around the Z axis at Speed degrees per second, independent of frame rate.
 */
using UnityEngine;

public class ObjectRotator : MonoBehaviour
{
	public float Speed;

	private Transform _trans;

	private void Start()
	{
		_trans = transform;
	}

	private void Update()
	{
		_trans.Rotate(0, 0, Time.deltaTime * Speed);
	}
}
