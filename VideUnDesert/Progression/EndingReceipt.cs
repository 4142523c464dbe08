/*
 * Builds the end-of-game receipt from the game state. It records how many grains each source
 * moved, the one grain counted in the eye, the rest as other, and the finds, orders, scarabs,
 * meteors and working time. From caps and trims the per-source counts so that Sum always equals
 * total.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using VideUnDesert.Core;

namespace VideUnDesert.Progression
{
    /// <summary>
    /// Le compte : d'où chaque grain est venu. Même arrondi sur toutes les lignes,
    /// dernière ligne reprise du reste — un reçu ne peut pas mentir d'un grain.
    /// </summary>
    public sealed class EndingReceipt
    {
        /// <summary>
        /// Indexes into sources; Sources is their count, matching the six slots of the array.
        /// </summary>
        public const int Hand = 0;
        public const int Crew = 1;
        public const int Machine = 2;
        public const int Pumps = 3;
        public const int Industry = 4;
        public const int Broom = 5;
        public const int Sources = 6;
        public long other;
        public long eye;
        public long total;
        public int finds;
        public int findsTotal;
        public int orders;
        public int scarabs;
        public int meteors;
        public float seconds;

        // D'où viennent les grains qui ont fini dans l'œil, en grains.
        public readonly long[] sources = new long[Sources];

        public long Sum
        {
            get
            {
                long sum = other + eye;
                for (int i = 0; i < sources.Length; i++) sum += sources[i];
                return sum;
            }
        }

        static long Whole(double value, long cap)
        {
            if (double.IsNaN(value) || value <= 0d) return 0L;
            if (value >= cap) return cap;
            return (long)Math.Floor(value);
        }

        public static EndingReceipt From(GameState state, GameConfig config)
        {
            var receipt = new EndingReceipt();
            const double fallback = 8e12;
            double total = config != null && config.economy != null ? config.economy.totalGrains : fallback;
            // Forced to at least one grain, so remaining below is never negative; with no config
            // or economy, the total falls back to 8e12.
            receipt.total = Math.Max(1L, (long)Math.Round(total));
            receipt.eye = 1L;
            long remaining = receipt.total - receipt.eye;
            receipt.sources[Hand] = Whole(state.handGrains, remaining);
            receipt.sources[Crew] = Whole(state.crewGrains, remaining);
            receipt.sources[Machine] = Whole(state.machineSold, remaining);
            receipt.sources[Pumps] = Whole(state.pumpGrains, remaining);
            // Sans moteurs nommés, la dernière ligne reste celle de toute l'industrie
            receipt.sources[Industry] = Whole(state.industryGrains, remaining);
            receipt.sources[Broom] = Whole(state.broomGrains, remaining);
            long sum = 0L;
            for (int i = 0; i < Sources; i++) sum += receipt.sources[i];
            // Each source is capped on its own, so together they can still exceed remaining. The
            // loop takes the excess from the largest line on each pass. With remaining 9, hand 5
            // and crew 6, crew drops to 4 and the lines sum to 9.
            long offset = sum - remaining;
            while (offset > 0L)
            {
                int index = 0;
                for (int i = 1; i < Sources; i++) if (receipt.sources[i] > receipt.sources[index]) index = i;
                long reduce = Math.Min(offset, receipt.sources[index]);
                // The loop stops once the largest line is zero, which happens only when there is
                // nothing left to trim.
                if (reduce <= 0L) break;
                receipt.sources[index] -= reduce;
                offset -= reduce;
                sum -= reduce;
            }
            // Whatever the sources leave unaccounted for becomes other. With remaining 9 and
            // sources summing to 5, other is 4, and Sum returns the full total.
            receipt.other = Math.Max(0L, remaining - sum);
            // A find counts once even if it is both delivered and held, and the count is then
            // capped at findsTotal.
            var distinct = new HashSet<string>();
            for (int i = 0; i < state.delivered.Count; i++) distinct.Add(state.delivered[i]);
            for (int i = 0; i < state.held.Count; i++) distinct.Add(state.held[i]);
            int listed = config != null && config.finds != null && config.finds.finds != null ? config.finds.finds.Length : 0;
            int findsTotal = config != null && config.ending != null && config.ending.findsTotal > 0 ? config.ending.findsTotal : listed;
            receipt.findsTotal = Math.Max(1, findsTotal);
            receipt.finds = Math.Min(distinct.Count, receipt.findsTotal);
            receipt.orders = Math.Max(0, state.ordersDone);
            receipt.scarabs = Math.Max(0, state.scarabs);
            receipt.meteors = Math.Max(0, state.meteors);
            // Uses the frozen end time when it is set, otherwise live play time; NaN or a negative
            // value becomes 0.
            float seconds = state.endSeconds > 0f ? state.endSeconds : state.playSeconds;
            receipt.seconds = float.IsNaN(seconds) || seconds < 0f ? 0f : seconds;
            return receipt;
        }
    }
}
