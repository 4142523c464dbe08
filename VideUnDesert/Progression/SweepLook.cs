/*
 * Serializable settings bundle for a swing-and-strike sequence, holding values only. The groups
 * are: swing and strike timing, a field-of-view charge and burst, berm, gather and stream shaping,
 * and the wall's height, growth, reach, alpha, fade and two colours. It also holds streak and puff
 * emission rates and sizes, cascade and credit windows with a payment interval, and the fade and
 * cue times together with the names of the four cues.
 */
using System;
using UnityEngine;

namespace VideUnDesert.Progression
{
    [Serializable]
    public sealed class SweepLook
    {
        public float swingSeconds = 0.42f;
        public float strikeAt = 0.3f;
        public float impulse = 0.36f;
        public float fieldOfViewCharge = -9f;
        public float fieldOfViewBurst = 11f;
        public float burstSeconds = 2.4f;
        public float rumble = 0.1f;
        public float chargeGather = 7f;
        public float ringEase = 0.35f;
        public float front = 4.5f;
        public float berm = 1.7f;
        public float bermWidth = 4.2f;
        public float bermGrow = 16f;
        public float gather = 22f;
        public float trailSeconds = 2.2f;
        public float streamFloor = 0.55f;
        public float streamSpeed = 38f;
        public float streamHold = 1.6f;
        public float streamFade = 1.2f;
        public float wallHeight = 15f;
        public float wallGrow = 0.018f;
        public float wallBeyond = 90f;
        public float wallTrail = 11f;
        public float wallAlpha = 0.9f;
        public float wallFade = 1.4f;
        public Color wallLight = new Color(0.96f, 0.87f, 0.7f, 1f);
        public Color wallDeep = new Color(0.74f, 0.58f, 0.42f, 1f);
        public float streakRate = 420f;
        public float streakSeconds = 1.25f;
        public float streakSize = 0.42f;
        public float puffRate = 14f;
        public float puffSize = 4.5f;
        public float puffReach = 38f;
        public float cascadeFrom = 0.9f;
        /// <summary>
        /// With these defaults both from/to windows last 7.2: the cascade from 0.9 to 8.1 and the
        /// credit from 0.5 to 7.7, so credit opens 0.4 earlier.
        /// </summary>
        public float cascadeTo = 8.1f;
        public float creditFrom = 0.5f;
        public float creditTo = 7.7f;
        public float payEvery = 0.45f;
        public float cheerDelay = 0.5f;
        public float musicFadeAt = 5.6f;
        public float ambienceFadeAt = 6f;
        public float haltCueAt = 0.5f;
        /// <summary>
        /// Cue names are plain strings with no check in this class, so a misspelled name is not
        /// caught here.
        /// </summary>
        public string chargeCue = "balai_charge";
        public string strikeCue = "balai_coup";
        public string cascadeCue = "cascade_sable";
        public string haltCue = "arret_chantier";
    }
}
