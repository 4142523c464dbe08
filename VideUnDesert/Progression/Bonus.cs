/*
 * Keeps one value per Stat, built from owned research nodes, chosen perks and the number of
 * distinct find types. Values are rebuilt lazily. Invalidate marks them stale and fires Changed,
 * and the next Get or Count recomputes everything from Game.Config and Game.State. After anything
 * that feeds the totals changes, Invalidate must be called, or Get keeps returning the old
 * figures.
 */
using System;
using UnityEngine;

namespace VideUnDesert.Progression
{
    public static class Bonus
    {
        public static event Action Changed;

        /// <summary>
        /// There is one slot per Stat, indexed by its integer value, so Stat's values must run from
        /// zero upward without gaps.
        /// </summary>
        static readonly float[] values = new float[Enum.GetValues(typeof(Stat)).Length];
        static bool dirty = true;

        /// <summary>
        /// Runs when play starts, so the stale flag and old event subscribers don't carry over
        /// between sessions when statics are kept.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void ResetStatics()
        {
            dirty = true;
            Changed = null;
        }

        /// <summary>
        /// Slot counts and drones start from zero and add their amounts. Every other stat starts
        /// from one and multiplies.
        /// </summary>
        public static bool Additive(Stat stat)
        {
            return stat == Stat.PumpSlots || stat == Stat.RelaySlots || stat == Stat.Detector
                || stat == Stat.IndustrySlots || stat == Stat.BeltSlots || stat == Stat.ClaimSlots
                || stat == Stat.Drones;
        }

        public static void Invalidate()
        {
            dirty = true;
            Changed?.Invoke();
        }

        public static float Get(Stat stat)
        {
            if (dirty) Recompute();
            return values[(int)stat];
        }

        public static int Count(Stat stat)
        {
            // Additive totals are floats, so Count rounds them to the nearest whole slot or drone.
            return Mathf.RoundToInt(Get(stat));
        }

        static void Apply(Stat stat, float amount)
        {
            if (Additive(stat))
            {
                values[(int)stat] += amount;
                return;
            }
            // Multiplicative amounts compound: bonuses of 0.1 and 0.2 give 1.1 × 1.2 = 1.32, not
            // 1.3.
            values[(int)stat] *= 1f + amount;
        }

        static void Recompute()
        {
            // The flag is cleared before the early return below. If config or state is missing,
            // the neutral values stay until the next Invalidate.
            dirty = false;
            for (int i = 0; i < values.Length; i++)
                values[i] = Additive((Stat)i) ? 0f : 1f;

            GameConfig config = Game.Config;
            GameState state = Game.State;
            if (config == null || state == null) return;

            if (config.research != null && config.research.nodes != null)
            {
                ResearchNode[] nodes = config.research.nodes;
                for (int i = 0; i < nodes.Length; i++)
                    if (state.research.Contains(nodes[i].id))
                        Apply(nodes[i].stat, nodes[i].amount);
            }

            if (config.marcel != null)
            {
                for (int i = 0; i < state.perks.Count; i++)
                {
                    PerkDefinition perk = config.marcel.FindPerk(state.perks[i]);
                    if (perk != null && perk.kind == PerkKind.Stat)
                        Apply(perk.stat, perk.amount);
                }
            }

            // The find bonus scales Price on top of research and perks. At 0.05 per type with four
            // distinct types, that is a further × 1.2.
            if (config.finds != null)
                values[(int)Stat.Price] *= 1f + config.finds.priceBonusPerType * Collection.DistinctTypes();
        }
    }
}
