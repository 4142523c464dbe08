/*
 * Stand-in for the engine's Random: one seeded generator; float ranges include the maximum, int
 * ranges exclude it.
 */
using System;

namespace UnityEngine
{
    public static class Random
    {
        internal const int DefaultSeed = 20240611;
        /// <summary>
        /// Fixed seed: each run repeats one sequence until InitState; Unity seeds itself from an
        /// arbitrary value.
        /// </summary>
        private static System.Random generator = new System.Random(DefaultSeed);

        public static void InitState(int seed) => generator = new System.Random(seed);

        // 0..1, both ends included.
        public static float value => (float)(generator.Next(16777217) / 16777216.0);

        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

        public static int Range(int minInclusive, int maxExclusive) =>
            maxExclusive > minInclusive ? minInclusive + generator.Next(maxExclusive - minInclusive) : minInclusive;

        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = value * 2.0 * Math.PI, radius = Math.Sqrt(value);
                return new Vector2((float)(Math.Cos(angle) * radius), (float)(Math.Sin(angle) * radius));
            }
        }
    }
}
