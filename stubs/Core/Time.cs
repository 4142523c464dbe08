/*
 * Stand-in for the engine's Time: clocks advanced by Engine.Step, one fixed step per frame (or
 * 1/captureFramerate), scaled by timeScale.
 */
using System;

namespace UnityEngine
{
    public static class Time
    {
        private static double scaled, unscaled;
        private static float scale = 1f;

        public static float time => (float)scaled;
        public static float unscaledTime => (float)unscaled;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get => scale; set => scale = Math.Max(0f, value); }
        public static int captureFramerate { get; set; }

        /// <summary>
        /// Unlike Unity, time moves only by the given step, and deltaTime gets no maximumDeltaTime
        /// cap.
        /// </summary>
        internal static void Advance(float step)
        {
            frameCount++;
            unscaledDeltaTime = step;
            deltaTime = step * scale;
            scaled += deltaTime;
            unscaled += step;
        }

        internal static void Reset()
        {
            scaled = unscaled = 0.0;
            deltaTime = unscaledDeltaTime = 0f;
            frameCount = 0;
            scale = 1f;
            captureFramerate = 0;
        }
    }
}
