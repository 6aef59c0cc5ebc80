/*
 * Runs a child sprite animation from OnEnable. When the animation completes, it raises
 * OnAnimationEnd and destroys its own object.
 */
using UnityEngine;

public class CabbageButterflyBoom : MonoBehaviour {

    tk2dSpriteAnimator animator;

    public event EndAction OnAnimationEnd;

    public delegate void EndAction();

    void OnEnable() {
        animator = GetComponentInChildren<tk2dSpriteAnimator>();
        animator.AnimationCompleted += SelfDestroy;
    }

    void SelfDestroy(tk2dSpriteAnimator myAnimator, tk2dSpriteAnimationClip myAC) {
        animator.AnimationCompleted -= SelfDestroy;
        OnAnimationEnd();
        Destroy(gameObject);
    }
}
