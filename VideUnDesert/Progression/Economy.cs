/*
 * Estimates sand moved and money earned per minute. The hand rate models one fill-and-empty cycle
 * of the current tool and container. AutoLitersPerMinute is added on top, and SousPerMinute prices
 * the total through grains per liter and the current base price. Nice rounds figures for display.
 */
using System;
using UnityEngine;

namespace VideUnDesert.Progression
{
    public static class Economy
    {
        /// <summary>
        /// A plain static that nothing here computes; it is set back to zero when play starts.
        /// </summary>
        public static double AutoLitersPerMinute;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void ResetStatics()
        {
            AutoLitersPerMinute = 0d;
        }

        public static double HandLitersPerMinute()
        {
            ToolDefinition tool = Game.CurrentTool;
            if (tool == null) return 0d;
            // Dividing by grains per liter turns the tool's throughput into liters per second.
            double litersPerSecond = Shop.Throughput(tool) / Game.Config.GrainsPerLiter;
            double capacity = Game.CapacityLiters;
            if (litersPerSecond <= 0d || capacity <= 0d) return 0d;
            float trip = Game.Config.marcel != null ? Game.Config.marcel.tripSeconds : 18f;
            // One cycle is the time to fill the container plus the trip, which is 18 s when no
            // marcel entry exists. For example, 1 L at 0.1 L/s gives 10 + 18 = 28 s, so 60 / 28 ≈
            // 2.14 L per minute.
            double cycle = capacity / litersPerSecond + trip;
            return capacity / cycle * 60d;
        }

        public static double LitersPerMinute()
        {
            return HandLitersPerMinute() + AutoLitersPerMinute;
        }

        public static double SousPerMinute()
        {
            return LitersPerMinute() * Game.Config.GrainsPerLiter * Game.BasePrice;
        }

        /// <summary>Rounds to two significant digits, and to a whole number from ten up.</summary>
        public static double Nice(double value)
        {
            if (value <= 0d) return 0d;
            // The step is one tenth of the value's power of ten. So 1234 has step 100 and becomes
            // 1200, and 3.456 has step 0.1 and becomes 3.5. Zero and negatives return 0 before
            // Log10 is reached.
            double step = Math.Pow(10d, Math.Floor(Math.Log10(value)) - 1d);
            double rounded = Math.Round(value / step) * step;
            return rounded >= 10d ? Math.Round(rounded) : rounded;
        }
    }
}
