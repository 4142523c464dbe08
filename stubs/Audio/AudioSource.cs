/*
 * Stand-in for the engine's audio: nothing is heard. A source keeps its settings and its play
 * state, and its time runs on (by unscaled time and pitch) against the clip's length.
 */
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    /// <summary>
    /// This stub has only Linear, so rolloffMode starts as Linear; Unity also has Logarithmic and
    /// Custom, and a new source there uses Logarithmic.
    /// </summary>
    public enum AudioRolloffMode
    {
        Linear
    }

    public sealed class AudioClip : Object
    {
        // Stand-in only: a silent clip of the given length in seconds.
        public AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }

        public float length { get; private set; }
    }

    public sealed class AudioSource : Behaviour
    {
        internal static readonly List<AudioSource> all = new List<AudioSource>();
        private bool paused;

        private AudioSource()
        {
            all.Add(this);
        }

        public AudioClip clip { get; set; }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public float spatialBlend { get; set; }
        /// <summary>
        /// dopplerLevel, minDistance and maxDistance start at 0 here, while a new Unity source has
        /// 1, 1 and 500.
        /// </summary>
        public float dopplerLevel { get; set; }
        public float minDistance { get; set; }
        public float maxDistance { get; set; }
        public AudioRolloffMode rolloffMode { get; set; }
        public float time { get; set; }
        public bool isPlaying { get; private set; }

        // Starts from the beginning, or from where Pause left it.
        public void Play()
        {
            if (clip == null) return;
            if (!paused)
            {
                time = 0f;
            }
            paused = false;
            isPlaying = true;
        }

        public void Pause()
        {
            if (isPlaying)
            {
                isPlaying = false;
                paused = true;
            }
        }

        public void Stop()
        {
            isPlaying = paused = false;
            time = 0f;
        }

        internal override void OnLive(bool on)
        {
            if (on && playOnAwake && clip != null)
            {
                Play();
            }
            else if (!on)
            {
                Stop();
            }
        }

        internal static void AdvanceAll(float seconds)
        {
            all.RemoveAll(s => !Alive(s));
            foreach (AudioSource s in all)
            {
                if (!s.isPlaying) continue;
                if (s.clip == null)
                {
                    s.Stop();
                    continue;
                }
                float length = s.clip.length;
                s.time += seconds * s.pitch;
                if (s.time < length) continue;
                if (s.loop && length > 0f)
                {
                    s.time %= length;
                }
                else
                {
                    s.Stop();
                }
            }
        }
    }
}
