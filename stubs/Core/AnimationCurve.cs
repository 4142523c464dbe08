/*
 * Stand-in for the engine's AnimationCurve and Keyframe: flat tangents (the only ones the data
 * has), so a smooth step between keys, clamped outside the key range.
 */
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
    }

    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys = new Keyframe[0];

        public float Evaluate(float time)
        {
            if (keys == null || keys.Length == 0) return 0f;
            int last = keys.Length - 1;
            if (time <= keys[0].time) return keys[0].value;
            if (time >= keys[last].time) return keys[last].value;
            int lo = 0, hi = last;
            while (hi - lo > 1)
            {
                int mid = (lo + hi) / 2;
                if (keys[mid].time <= time)
                {
                    lo = mid;
                }
                else
                {
                    hi = mid;
                }
            }
            Keyframe a = keys[lo], b = keys[hi];
            float span = b.time - a.time;
            if (span <= 0f) return b.value;
            float t = (time - a.time) / span, s = t * t * (3f - 2f * t);
            return a.value + (b.value - a.value) * s;
        }
    }
}
