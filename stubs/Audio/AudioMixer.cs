/*
 * Stand-in for the engine's audio mixer: exposed parameters are stored; groups are placeholders.
 */
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public sealed class AudioMixer : Object
    {
        private readonly Dictionary<string, float> values = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            values[name] = value;
            return true;
        }
    }

    public sealed class AudioMixerGroup : Object
    {
    }
}
