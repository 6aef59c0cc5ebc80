// Stand-in for Unity's audio and animation components: no sound is played; an Animator keeps its parameters.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip) { }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, int> _parameters = new Dictionary<string, int>();

        public void SetBool(string name, bool value) { _parameters[name] = value ? 1 : 0; }
        public bool GetBool(string name) { int v; return _parameters.TryGetValue(name, out v) && v != 0; }
        public void SetInteger(string name, int value) { _parameters[name] = value; }
        public void SetTrigger(string name) { }
    }

    [Serializable]
    public class AnimationCurve
    {
        /// <summary>
        /// Always 0 here; Unity's curve returns its value at the given time.
        /// </summary>
        public float Evaluate(float time) { return 0f; }
    }
}
