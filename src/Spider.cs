/*
 * A spider item that plays its weave animation on request.
 */
using UnityEngine;

public class Spider : BaseItem {

	public tk2dSpriteAnimator anim;

	public void PlayWeaverAnim()
	{
		anim.Play("Spider_weave");
	}


}
