/*
 * Stand-in for the engine's audio mixer: exposed parameters are taken, not kept; groups are
 * placeholders.
 */
namespace UnityEngine.Audio
{
    public sealed class AudioMixer : Object
    {
        public bool SetFloat(string name, float value) => true;
    }

    public sealed class AudioMixerGroup : Object
    {
    }
}
