// Stand-in for the 2D Toolkit (tk2d) sprite animator: every clip ends after half a second of game time and raises AnimationCompleted.
using System;
using UnityEngine;

public class tk2dSpriteAnimationClip
{
    public string name;
}

public class tk2dSpriteAnimator : MonoBehaviour
{
    private const float ClipLength = 0.5f;

    public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationCompleted;

    private tk2dSpriteAnimationClip _playing;
    private bool _played;
    private float _timeLeft;

    // A clip shows its frames on the object's sprite: the sprite takes the clip's name.
    public void Play(string name)
    {
        tk2dBaseSprite sprite = GetComponent<tk2dBaseSprite>();
        if (sprite != null)
            sprite.SetSprite(name);
        Run(name);
    }

    private void Run(string name)
    {
        _playing = new tk2dSpriteAnimationClip { name = name };
        _played = true;
        _timeLeft = ClipLength;
    }

    private void Start()
    {
        if (!_played)
            Run("default");
    }

    private void Update()
    {
        if (_playing == null)
            return;
        _timeLeft -= Time.deltaTime;
        if (_timeLeft > 0f)
            return;
        tk2dSpriteAnimationClip clip = _playing;
        _playing = null;
        if (AnimationCompleted != null)
            AnimationCompleted(this, clip);
    }
}
