/*
 * Maps a progress value t, clamped to 0..1, onto easing curves, and runs a coroutine that feeds
 * eased progress to a callback once per frame until the duration has passed.
 */
using System.Collections;
using UnityEngine;

namespace VideUnDesert.Core
{
    // Easing curves and small helpers shared by the interface and the scene.
    public static class Ease
    {
        public static float OutCubic(float t)
        {
            float u = 1f - Mathf.Clamp01(t);
            return 1f - u * u * u;
        }

        public static float InCubic(float t)
        {
            t = Mathf.Clamp01(t);
            return t * t * t;
        }

        public static float InOutCubic(float t)
        {
            t = Mathf.Clamp01(t);
            // Example: t = 0.25 gives 4 * 0.015625 = 0.0625, and at t = 0.5 both halves meet at
            // 0.5.
            if (t < 0.5f)
            {
                return 4f * t * t * t;
            }

            float u = -2f * t + 2f;
            return 1f - u * u * u * 0.5f;
        }

        public static float OutBack(float t)
        {
            const float c1 = 1.70158f;
            const float c3 = c1 + 1f;
            // u runs from -1 to 0, so the curve starts at 0, overshoots past 1, and ends at
            // exactly 1.
            float u = Mathf.Clamp01(t) - 1f;
            return 1f + c3 * u * u * u + c1 * u * u;
        }

        public static float Punch(float t)
        {
            t = Mathf.Clamp01(t);
            // Zero at both ends, with the peak pulled early by the (1 - t) damping.
            return Mathf.Sin(t * Mathf.PI) * (1f - t);
        }

        // Frame-rate independent exponential approach.
        public static float Smooth(float current, float target, float sharpness, float dt)
        {
            // The fraction 1 - e^(-sharpness*dt) makes two half-length steps land where one full
            // step would.
            return Mathf.Lerp(current, target, 1f - Mathf.Exp(-sharpness * dt));
        }

        public static IEnumerator Tween(float duration, System.Action<float> apply, System.Func<float, float> ease, bool unscaled = true)
        {
            float t = 0f;
            // apply gets ease(t) before t advances, then 1 directly rather than ease(1), since t
            // can step past 1 without equalling it; zero duration ends after one frame.
            while (t < 1f)
            {
                apply(ease(t));
                yield return null;
                t += (unscaled ? Time.unscaledDeltaTime : Time.deltaTime) / duration;
            }

            apply(1f);
        }
    }
}
