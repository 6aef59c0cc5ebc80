/*
 * Plays sound effects by type through one shared AudioSource, using a static dictionary of clips.
 * Init must run before LoadSound, because Init creates the dictionary; PlaySound then does nothing
 * unless a source is set, sound is enabled in options, and the type was loaded.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SoundData
{
    public AudioClip Clip;
    public SoundType Type;
}

public class SoundManager
{
    private static Dictionary<SoundType, AudioClip> _sounds;
    private static AudioSource _source;

    public static void Init(AudioSource source)
    {
        _source = source;
        _sounds = new Dictionary<SoundType, AudioClip>();
    }

    public static void LoadSound(SoundData data)
    {
        // Dictionary.Add throws on a type that is already registered, so each SoundType can be
        // loaded only once between Init and Clear.
        _sounds.Add(data.Type, data.Clip);
    }

    public static void PlaySound(SoundType type)
    {
        if (_source != null && UserDataHolder.Options.Sound)
        {
            if (_sounds.ContainsKey(type))
                _source.PlayOneShot(_sounds[type]);
        }
    }

    public static void PlayComboSound()
    {
        // Random.Range with ints excludes the upper bound, so numSound is 0 to 3 and each Line
        // sound is equally likely.
        int numSound = Random.Range(0, 4);
        SoundType type;
        switch (numSound)
        {
            case 0:
                type = SoundType.Line1;
                break;

            case 1:
                type = SoundType.Line2;
                break;

            case 2:
                type = SoundType.Line3;
                break;

            case 3:
                type = SoundType.Line4;
                break;

            default:
                type = SoundType.Line1;
                break;
        }
        PlaySound(type);
    }

    /// <summary>
    /// The dictionary is emptied but kept, so LoadSound still works after Clear, while PlaySound
    /// stays silent until a new source is set.
    /// </summary>
    public static void Clear()
    {
        _source = null;
        if (_sounds != null)
            _sounds.Clear();
    }
}
