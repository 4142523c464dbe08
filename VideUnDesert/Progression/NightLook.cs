/*
 * Serializable settings bundle for a night scene, holding values only. It holds lead and hold
 * times around a jar glance and a guided camera tour, with a peak, hold and settle. It also has
 * three ground spots, time marks for lines and cues, and a sea shot that rises and drifts between
 * two points with its own aims and fields of view. After that come an offer of the grain with a
 * glow, the character lying down with warmth levels, reminder and repeat timers, eyelid blur, and
 * line fades.
 */
using System;
using UnityEngine;

namespace VideUnDesert.Progression
{
    [Serializable]
    public sealed class NightLook
    {
        public float rationLead = 0.2f;
        public float rationHold = 0.7f;
        public Vector3 jarGlance = new Vector3(2.2f, 2.4f, -3f);
        public Vector3 jarPoint = new Vector3(0.3f, 1.74f, -0.2f);
        public float tourSeconds = 5.6f;
        public float guideIn = 0.6f;
        public float guideRise = 2.2f;
        /// <summary>
        /// guidePeak 46 and guideSettle 21 are the two levels the tour passes through, reached over
        /// guideRise and guideSettleSeconds.
        /// </summary>
        public float guidePeak = 46f;
        public float guideHold = 3.8f;
        public float guideSettleSeconds = 1.2f;
        public float guideSettle = 21f;
        public float guideOut = 0.8f;
        public float guideSharpness = 3.2f;
        public float guideYield = 1.4f;
        public float guideInput = 0.5f;
        /// <summary>
        /// Three ground-level points (y = 0). The third sits on the far side in x, at -3.
        /// </summary>
        public Vector3[] nightSpots =
        {
            new Vector3(0.55f, 0f, 1.75f),
            new Vector3(1.3f, 0f, 1.15f),
            new Vector3(-3f, 0f, 1.4f)
        };
        public float skyLift = 70f;
        public float moveFrom = 1.2f;
        public float waveGap = 0.5f;
        public float ohAt = 2.4f;
        public float nightAt = 6.2f;
        public float bossAt = 4.2f;
        public float backAt = 3.2f;
        public float thousandAt = 3.4f;
        /// <summary>
        /// Cue names are plain strings with no check here.
        /// </summary>
        public string starsCue = "etoiles";
        public string waveCue = "vague";
        public float seaLead = 0.3f;
        public float seaTalk = 0.5f;
        public float seaSecondLine = 4.6f;
        public float seaHold = 2.6f;
        public Vector3 seaGlance = new Vector3(5f, 0.6f, 30f);
        public float craneOut = 2.4f;
        /// <summary>
        /// The sea shot moves from seaOver to seaDrift while looking toward seaPoint. seaFov and
        /// seaFovDrift are both 60, so by default the field of view stays the same.
        /// </summary>
        public Vector3 seaOver = new Vector3(1.5f, 13f, 24f);
        public Vector3 seaPoint = new Vector3(8f, 15f, 62f);
        public Vector3 seaDrift = new Vector3(-1.5f, 1.7f, 40f);
        public float seaAim = -0.1f;
        public float seaAimDrift = 0.22f;
        public float seaFov = 60f;
        public float seaFovDrift = 60f;
        public float seaClear = 16f;
        public float riseAt = 0.6f;
        public float riseSeconds = 5f;
        public float driftSeconds = 4.2f;
        public float secondWave = 3.2f;
        public float reseatAt = 0.6f;
        public float seaReturn = 1.6f;
        public float seaBars = 0.9f;
        public float afterSea = 0.1f;
        public float talkFov = 58f;
        public float offerAt = 0.4f;
        public float grainWait = 0.3f;
        public float offerHold = 1.4f;
        /// <summary>
        /// Glow levels: 0.7 at peak, 0.05 at rest, with glowShut 0.42 next to them.
        /// </summary>
        public float glowPeak = 0.7f;
        public float glowRest = 0.05f;
        public float glowShut = 0.42f;
        public float lidsAfter = 0.8f;
        public float lieSeconds = 1.2f;
        public float sitTilt = -30f;
        public float thumpAt = 0.9f;
        public string thumpCue = "pas_tapis";
        /// <summary>
        /// Warmth is 0.45 at rest and 0.9 once lying down, twice as much.
        /// </summary>
        public float warmthRest = 0.45f;
        public float warmthLying = 0.9f;
        /// <summary>
        /// The reminder comes after 25 and the repeat every 70, so at the defaults the first
        /// reminder is well before any repeat.
        /// </summary>
        public float reminderSeconds = 25f;
        public float repeatSeconds = 70f;
        public string repeatCue = "satisfait";
        public float blurPower = 0.8f;
        public string lidsCue = "paupieres";
        /// <summary>
        /// Fade in, hold and fade out add up to 1.7 per line at the defaults.
        /// </summary>
        public float lineIn = 0.4f;
        public float lineHold = 0.9f;
        public float lineOut = 0.4f;
        public float endWait = 0.1f;
    }
}
