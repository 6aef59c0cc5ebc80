/*
 * Star award animation. StartAnimation lights the first stars glows and starts the animator.
 * Callers then pass a star index to EmmitPartcles or ActivateStar, and finally call OnAimationEnds
 * to run the stored callback.
 */
using System;
using UnityEngine;

public class WindowStarAnimationController : MonoBehaviour 
{
	public ParticleSystem[] ParicleSystems;
	public GameObject[] Glows;
	public Animator MainAnimator;
	public GameObject[] Stars;
	
	private const string ACTIVATED = "activated";

	private System.Action _callback;
	private int _totalStars;

	private void Start () 
	{
	
	}

	public void StartAnimation(int stars,System.Action callback)
	{
		// Zero stars runs the callback at once and stores nothing.
		if(stars == 0)
		{
			callback();
			return;
		}

		_callback = callback;
		_totalStars = stars;

		for(int a =0; a < Glows.Length;a++)
		{
			if(a < stars)
			{
				Glows[a].SetActive(true);
			}
			else
			{
				Glows[a].SetActive(false);
			}
		}

		MainAnimator.SetBool(ACTIVATED, true);
	}


	
	public void EmmitPartcles(int i)
	{
		ParicleSystems[i].Emit (100);
		ActivateStar(i);
	}
	
	public void ActivateStar(int i)
	{
		// Only indices below the star count are shown; with stars set to 2, index 2 is ignored.
		if(i < Stars.Length && i < _totalStars)
		{
			Stars[i].SetActive(true);
		}
	}
	
	public void OnAimationEnds()
	{
		// The callback is not cleared, so each later call runs it again.
		if(_callback != null)
		{
			_callback();
		}
	}
}
