/*
 * Stand-in for the ending's cinematic side of the tide: the water that comes into the emptied
 * desert, rises, breathes between its measured low and high levels and wets the sand. It holds the
 * values the ending reports read, at rest (no water, nothing measured). ShareAtLevel gives where a
 * level stands between the low and high marks once they are measured.
 */
using UnityEngine;

namespace VideUnDesert.Gameplay
{
    public sealed class Tide
    {
        public bool Shown { get; private set; }
        public bool Rising { get; private set; }
        public bool Measured { get; private set; }
        public bool Breathing { get; private set; }
        public float Level { get; private set; }
        public float LowLevel { get; private set; }
        public float HighLevel { get; private set; }

        public float ShareAtLevel(float level)
        {
            if (!Measured || HighLevel <= LowLevel) return 0f;
            return Mathf.Clamp01((level - LowLevel) / (HighLevel - LowLevel));
        }
    }
}
