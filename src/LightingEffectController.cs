/*
 * Plays a set of the eight directional LightingEffect instances chosen by LightType. Horizontal
 * plays left and right, Vertical plays up and down, and Cross plays those four. Eight plays all of
 * them, SixHorizontal plays all but Up and Down, and SixVertical plays all but Right and Left. Any
 * other value plays nothing, and an effect that is already playing ignores the call.
 */
using UnityEngine;
public class LightingEffectController : MonoBehaviour
{
	public LightingEffect Right;

	public LightingEffect RightUp;

	public LightingEffect Up;

	public LightingEffect UpLeft;

	public LightingEffect Left;

	public LightingEffect LeftDown;

	public LightingEffect Down;

	public LightingEffect DownRight;

	public void Play(LightType type)
	{
		if (type == LightType.Horizontal)
		{
			this.Right.Play();
			this.Left.Play();
		}
		else if (type == LightType.Vertical)
		{
			this.Up.Play();
			this.Down.Play();
		}
		else if (type == LightType.Cross)
		{
			this.Right.Play();
			this.Left.Play();
			this.Up.Play();
			this.Down.Play();
		}
		else if (type == LightType.Eight)
		{
			this.Right.Play();
			this.RightUp.Play();
			this.Up.Play();
			this.UpLeft.Play();
			this.Left.Play();
			this.LeftDown.Play();
			this.Down.Play();
			this.DownRight.Play();
		}
		else if (type == LightType.SixHorizontal)
		{
			this.Right.Play();
			this.RightUp.Play();
			this.UpLeft.Play();
			this.Left.Play();
			this.LeftDown.Play();
			this.DownRight.Play();
		}
		else if (type == LightType.SixVertical)
		{
			this.RightUp.Play();
			this.Up.Play();
			this.UpLeft.Play();
			this.LeftDown.Play();
			this.Down.Play();
			this.DownRight.Play();
		}
	}
}
