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

    public void Play(string name)
    {
        _playing = new tk2dSpriteAnimationClip { name = name };
        _played = true;
        _timeLeft = ClipLength;
    }

    private void Start()
    {
        if (!_played)
            Play("default");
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
