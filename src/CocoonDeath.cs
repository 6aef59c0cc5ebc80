/*
 * Destroys its object when the child sprite animation completes, unsubscribing first so the
 * handler runs only once.
 */
using UnityEngine;

public class CocoonDeath : MonoBehaviour {
    tk2dSpriteAnimator animator;

    void OnEnable() {
        animator = GetComponentInChildren<tk2dSpriteAnimator>();
        animator.AnimationCompleted += SelfDestroy;
    }

    void SelfDestroy(tk2dSpriteAnimator myAnimator, tk2dSpriteAnimationClip myAC) {
        animator.AnimationCompleted -= SelfDestroy;
        Destroy(gameObject);
    }

}
