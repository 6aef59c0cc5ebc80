// Stand-in for the 2D Toolkit (tk2d) UI kit: items raise their click events when clicked, toggles flip, text inputs take typed text.
using System;
using UnityEngine;

public class tk2dUIItem : MonoBehaviour, IClickable
{
    public event Action OnClick;
    public event Action<tk2dUIItem> OnClickUIItem;

    public void Click()
    {
        if (OnClick != null)
            OnClick();
        if (OnClickUIItem != null)
            OnClickUIItem(this);
    }
}

public class tk2dUIToggleButton : MonoBehaviour, IClickable
{
    private bool _isOn;

    public event Action<tk2dUIToggleButton> OnToggle;

    public bool IsOn
    {
        get { return _isOn; }
        set
        {
            if (_isOn == value)
                return;
            _isOn = value;
            if (OnToggle != null)
                OnToggle(this);
        }
    }

    public void Click()
    {
        IsOn = !IsOn;
    }
}

public class tk2dUIToggleControl : tk2dUIToggleButton { }

public class tk2dUITextInput : MonoBehaviour, ITypeable
{
    private string _text = "";

    public event Action<tk2dUITextInput> OnTextChange;

    public string Text
    {
        get { return _text; }
        set
        {
            if (_text == value)
                return;
            _text = value;
            if (OnTextChange != null)
                OnTextChange(this);
        }
    }

    public void Type(string text)
    {
        Text = text;
    }
}

public class tk2dUIScrollableArea : MonoBehaviour
{
    public float ContentLength { get; set; }
}

public class tk2dUITweenItem : MonoBehaviour { }

public class tk2dUIAudioManager
{
    public static readonly tk2dUIAudioManager Instance = new tk2dUIAudioManager();

    /// <summary>
    /// Play does nothing in this stub, whereas tk2d plays the clip.
    /// </summary>
    public void Play(AudioClip clip) { }
}
