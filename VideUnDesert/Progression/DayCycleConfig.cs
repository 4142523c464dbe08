/*
 * Maps real play time to an hour of the day and back, and holds the curves and constants that
 * light the scene by hour or by sun height. The day is split at dawnHour and duskHour. A chosen
 * share of a day's real minutes goes to the night hours and the rest to the day hours, so each
 * part runs at its own speed. SecondsAt and HourAtSeconds convert between hour and seconds since
 * midnight. HourAtClock, ClockSpan and ClockAtHour add a clock that reads zero at flowStartHour.
 */
using UnityEngine;

namespace VideUnDesert.Progression
{
    [CreateAssetMenu(menuName = "Vide un désert/Cycle du jour", fileName = "DayCycleConfig")]
    public sealed class DayCycleConfig : ScriptableObject
    {
        [Header("Course du soleil (cap de la lumière et hauteur, par heure)")]
        public AnimationCurve sunHeading;
        public AnimationCurve sunElevation;

        [Header("Lune (heures de nuit, comptées de 12 à 36)")]
        public AnimationCurve moonHeading;
        public AnimationCurve moonElevation;

        [Header("Selon la hauteur du soleil (degrés)")]
        public AnimationCurve lightByElevation;
        public AnimationCurve shadowByElevation;
        public AnimationCurve cookieByElevation;
        public AnimationCurve flareByElevation;
        public AnimationCurve shadowDistanceByElevation;
        public AnimationCurve discByElevation;

        [Header("Paliers de la journée")]
        public DayLook[] looks;

        [Header("Heures")]
        public float stuckHour = 13.6667f;
        public float idleTolerance = 0.002f;
        public float flowStartHour = 13.6833f;
        public float dawnHour = 6f;
        public float duskHour = 20f;
        public float eveningHour = 18.5f;
        public float minLightElevation = 2.5f;
        public float moonFromHour = 20.45f;
        public float moonToHour = 5.75f;
        public float swapFadeHours = 0.2f;
        public Color moonDisc = new Color(0.86f, 0.9f, 1f);
        public float moonDiscSize = 0.014f;
        public float moonDiscIntensity = 2.2f;
        public float moonHalo = 0.05f;

        [Header("Soleil de la photo")]
        public float bakedHideFrom = 0.4f;
        public float bakedHideTo = 5f;
        public float bakedInner = 0.11f;
        public float bakedOuter = 0.3f;
        public float bakedBlur = 5f;

        [Header("Nuages tirés de la photo")]
        public float cloudFrom = 0.74f;
        public float cloudTo = 0.93f;
        public float cloudBacklit = 0.5f;
        public float duskLobeSharpness = 2.2f;
        public float duskLobeHeight = 5f;
        public float antiLobeHeight = 0.16f;

        [Header("Étoiles")]
        public float starBrightness = 1.6f;
        public float starTwinkle = 0.16f;
        public float starTwinkleSpeed = 1.8f;
        public float starDensity = 0.55f;
        public Color starCool = new Color(0.86f, 0.92f, 1f);
        public Color starWarm = new Color(1f, 0.95f, 0.87f);
        public float starRevealSoft = 0.3f;
        public float starRevealFlash = 2.5f;
        public Vector3 bandAxis = new Vector3(0.52f, 0.42f, 0.74f);
        public Color bandColor = new Color(0.34f, 0.4f, 0.62f);
        public float bandWidth = 0.22f;
        public float bandStrength = 0.05f;
        public float dither = 0.012f;

        [Header("Reflets")]
        public float probeRunSeconds = 0.3f;
        public float probeFlowSeconds = 5f;

        /// <summary>
        /// The hour is wrapped first, so 37.6667 counts as 13.6667 and is stuck.
        /// </summary>
        public bool Stuck(float hour) => Mathf.Abs(Mathf.Repeat(hour, 24f) - stuckHour) <= idleTolerance;

        /// <summary>
        /// Gives real seconds per game hour at night: the night share of the cycle spread over the
        /// hours outside dawn to dusk. With 20-minute days, share 0.25 and the default hours, that
        /// is 1200 × 0.25 / 10 = 30 s per hour. The clamp keeps both rates above zero, and the 0.1
        /// floor stops a zero span from dividing by zero.
        /// </summary>
        float NightRate(float dayMinutes, float nightShare)
        {
            float night = Mathf.Max(0.1f, 24f - (duskHour - dawnHour));
            return dayMinutes * 60f * Mathf.Clamp(nightShare, 0.02f, 0.98f) / night;
        }

        /// <summary>
        /// The same for daytime: 1200 × 0.75 / 14 ≈ 64.3 s per hour. Then 6 × 30 + 14 × 64.3 + 4 ×
        /// 30 = 1200, so the pieces fill exactly one cycle.
        /// </summary>
        float DayRate(float dayMinutes, float nightShare)
        {
            float day = Mathf.Max(0.1f, duskHour - dawnHour);
            return dayMinutes * 60f * (1f - Mathf.Clamp(nightShare, 0.02f, 0.98f)) / day;
        }

        /// <summary>Les secondes écoulées depuis minuit quand il est cette heure-là.</summary>
        public float SecondsAt(float hour, float dayMinutes, float nightShare)
        {
            // Counts in three pieces: night up to dawn, day up to dusk, then night again. With the
            // rates above, hour 8 gives 6 × 30 + 2 × 64.3 ≈ 308.6 s.
            hour = Mathf.Repeat(hour, 24f);
            float night = NightRate(dayMinutes, nightShare);
            float day = DayRate(dayMinutes, nightShare);
            if (hour < dawnHour) return hour * night;
            if (hour < duskHour) return dawnHour * night + (hour - dawnHour) * day;
            return dawnHour * night + (duskHour - dawnHour) * day + (hour - duskHour) * night;
        }

        /// <summary>L'heure qui correspond à un instant avancé depuis minuit.</summary>
        public float HourAtSeconds(float seconds, float dayMinutes, float nightShare)
        {
            // The inverse of SecondsAt. Seconds are wrapped into one cycle first, and the 1-second
            // floor keeps Repeat off a zero length. The cap on the last branch keeps the result
            // below 24.
            float cycle = Mathf.Max(1f, dayMinutes * 60f);
            seconds = Mathf.Repeat(seconds, cycle);
            float night = NightRate(dayMinutes, nightShare);
            float day = DayRate(dayMinutes, nightShare);
            float toDawn = dawnHour * night;
            float toDusk = toDawn + (duskHour - dawnHour) * day;
            if (seconds < toDawn) return seconds / night;
            if (seconds < toDusk) return dawnHour + (seconds - toDawn) / day;
            return Mathf.Min(23.9999f, duskHour + (seconds - toDusk) / night);
        }

        /// <summary>L'heure qu'il est quand l'horloge marque `clock`, comptée depuis
        /// l'heure où le temps se met à couler.</summary>
        public float HourAtClock(float clock, float dayMinutes, float nightShare)
        {
            // Clock zero is flowStartHour, which with the rates above is 180 + 7.6833 × 64.3 ≈ 674
            // s after midnight. A clock of 200 lands near 874 s, about hour 16.79. Negative clocks
            // count as zero.
            return HourAtSeconds(SecondsAt(flowStartHour, dayMinutes, nightShare)
                + Mathf.Max(0f, clock), dayMinutes, nightShare);
        }

        /// <summary>Le temps qui passe entre deux heures du jour, en secondes.</summary>
        public float ClockSpan(float fromHour, float toHour, float dayMinutes, float nightShare)
        {
            float cycle = Mathf.Max(1f, dayMinutes * 60f);
            // Repeat turns a span that crosses midnight into a positive one. Asking for the same
            // hour twice gives 0, not a full cycle.
            return Mathf.Repeat(SecondsAt(toHour, dayMinutes, nightShare)
                - SecondsAt(fromHour, dayMinutes, nightShare), cycle);
        }

        /// <summary>L'instant d'horloge auquel il sera `hour`, la prochaine fois que ça passe.</summary>
        public float ClockAtHour(float hour, float clock, float dayMinutes, float nightShare)
        {
            float cycle = Mathf.Max(1f, dayMinutes * 60f);
            // Finds which cycle the clock is in and places the hour in it. If that target is more
            // than half a second in the past, it moves one cycle on. For example, with a 1200 s
            // cycle, clock 1500 and hour flowStartHour: day 1, span 0, target 1200 is behind, so
            // 2400 is returned.
            float day = Mathf.Floor(Mathf.Max(0f, clock) / cycle);
            float reached = ClockSpan(flowStartHour, hour, dayMinutes, nightShare);
            float target = day * cycle + reached;
            if (target < clock - 0.5f) target += cycle;
            return target;
        }

        public bool Evening(float hour)
        {
            // Wrapping lets the range run over midnight. It is true from eveningHour through
            // midnight until dawnHour, which is 18.5 to 24 and 0 to 6 with the defaults.
            hour = Mathf.Repeat(hour, 24f);
            return hour >= eveningHour || hour < dawnHour;
        }
    }
}
