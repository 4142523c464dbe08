/*
 * Counts, prices and sells installations using the shared game state. Placed counts saved
 * placements, while Stocked and Owned also count the carried stock; each resolves ids through the
 * config's definitions, so an unknown id counts for nothing. Slot limits, units, belt length and
 * output figures add player bonuses to a definition's base values. Buy checks slot room, money and
 * level against these counts. It then turns money into a new stock entry and raises both the
 * state's and this class's change notices.
 */
using System;
using UnityEngine;

namespace VideUnDesert.Progression
{
    /// <summary>
    /// Static hub for the installations. The shop writes, the build rig reads, and
    /// Save owns their lifetime.
    /// </summary>
    public static class Structures
    {
        public static event Action Changed;

        // Guards the domain-reload-disabled path.
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void ResetStatics()
        {
            // Clearing the event drops subscribers left over from an earlier play session when
            // static fields survive between runs.
            Changed = null;
        }

        public static void NotifyChanged()
        {
            Changed?.Invoke();
        }

        /// <summary>
        /// Returns 0 when no structures config is loaded, and skips placements whose id matches no
        /// definition.
        /// </summary>
        public static int Placed(StructureKind kind)
        {
            var set = Game.Config.structures;
            if (set == null) return 0;
            var count = 0;
            var list = Game.State.structures;
            for (var i = 0; i < list.Count; i++)
            {
                var d = set.Find(list[i].id);
                if (d != null && d.kind == kind) count++;
            }
            return count;
        }

        /// <summary>How many pieces of one id the cart is carrying.</summary>
        public static int Stocked(string id)
        {
            var count = 0;
            var stock = Game.State.stock;
            for (var i = 0; i < stock.Count; i++)
                if (stock[i] == id) count++;
            return count;
        }

        /// <summary>What the player holds of one install kind — placed or carried.</summary>
        public static int Owned(StructureKind kind)
        {
            var set = Game.Config.structures;
            if (set == null) return 0;
            var count = Placed(kind);
            var stock = Game.State.stock;
            for (var i = 0; i < stock.Count; i++)
            {
                var d = set.Find(stock[i]);
                if (d != null && d.kind == kind) count++;
            }
            return count;
        }

        /// <summary>
        /// Relay, Pump, Claim, Conveyor and Hydraulic are not machines.
        /// </summary>
        public static bool IsMachine(StructureKind kind)
        {
            return kind == StructureKind.Extractor
                || kind == StructureKind.Crane
                || kind == StructureKind.Drones
                || kind == StructureKind.Pivot;
        }

        /// <summary>
        /// Every kind without its own case, including Hydraulic and all the machines, shares the
        /// industry slot stat.
        /// </summary>
        public static Stat SlotStat(StructureKind kind)
        {
            switch (kind)
            {
                case StructureKind.Pump: return Stat.PumpSlots;
                case StructureKind.Relay: return Stat.RelaySlots;
                case StructureKind.Claim: return Stat.ClaimSlots;
                case StructureKind.Conveyor: return Stat.BeltSlots;
                default: return Stat.IndustrySlots;
            }
        }

        /// <summary>
        /// Example: an Extractor with baseSlots 2 and Bonus.Count returning 3 for IndustrySlots
        /// gets 5 slots.
        /// </summary>
        public static int Slots(StructureDefinition definition)
        {
            return definition.baseSlots + Bonus.Count(SlotStat(definition.kind));
        }

        public static int Units(StructureDefinition definition)
        {
            return definition.units + (definition.kind == StructureKind.Drones ? Bonus.Count(Stat.Drones) : 0);
        }

        public static float BeltLength(StructureDefinition definition)
        {
            return definition.maxLength * Bonus.Get(Stat.BeltLength);
        }

        /// <summary>What one machine draws at full tilt, so the shop can show what a rate costs.</summary>
        public static double NominalLiters(StructureDefinition definition)
        {
            double multiplier = Bonus.Get(Stat.Industry);
            switch (definition.kind)
            {
                case StructureKind.Extractor:
                case StructureKind.Pivot:
                    return definition.litersPerSecond * multiplier;
                case StructureKind.Crane:
                    // Cycle time is floored at one second. A Crane with cycleLiters 30 and
                    // cycleSeconds 6 at multiplier 1 gives 5 L/s, while cycleSeconds 0.5 counts as
                    // 1 and gives 30.
                    return definition.cycleLiters * multiplier / Mathf.Max(1.0f, definition.cycleSeconds);
                case StructureKind.Drones:
                    // Drones also multiply by the unit count, which includes bonus units from
                    // Units.
                    return definition.cycleLiters * multiplier * Units(definition)
                        / Mathf.Max(1.0f, definition.cycleSeconds);
                default:
                    return 0.0;
            }
        }

        public static int PlacedIndustry()
        {
            var set = Game.Config.structures;
            if (set == null) return 0;
            var count = 0;
            var list = Game.State.structures;
            for (var i = 0; i < list.Count; i++)
            {
                var d = set.Find(list[i].id);
                if (d != null && d.industry) count++;
            }
            return count;
        }

        public static double PriceFor(StructureDefinition definition)
        {
            // Owned counts both carried and placed pieces, so placing a piece leaves the price
            // unchanged. With basePrice 100, growth 2 and three owned, the price is 800 before
            // Economy.Nice.
            return Economy.Nice(definition.basePrice * Math.Pow(definition.priceGrowth, Owned(definition.kind)));
        }

        /// <summary>Shallow well, short flow -- a fuller sand reservoir raises the output, capped at 2x.</summary>
        public static float PumpFlow(StructureDefinition definition, float sandDepth)
        {
            // Depth is divided by fullDepth, which is floored at 0.1, and the result is clamped to
            // 0..2. With fullDepth 3, a depth of 1.5 gives 0.5 and a depth of 9 gives 2.
            var fullness = Mathf.Clamp(sandDepth / Mathf.Max(0.1f, definition.fullDepth), 0f, 2f);
            return definition.litersPerSecond * Bonus.Get(Stat.Pump) * fullness;
        }

        /// <summary>
        /// What the placed pumps would pull from the well at their nominal rate.
        /// </summary>
        public static double PumpLitersPerSecond()
        {
            var definition = Game.Config.structures != null
                ? Game.Config.structures.Find(StructureKind.Pump)
                : null;
            if (definition == null) return 0.0;
            // Counts only placed pumps at their nominal rate and ignores sand depth.
            return Placed(StructureKind.Pump) * definition.litersPerSecond * Bonus.Get(Stat.Pump);
        }

        public static bool Buy(StructureDefinition definition)
        {
            var state = Game.State;
            var price = PriceFor(definition);
            // Owned includes carried stock, so unplaced purchases still fill slots. Any failing
            // check returns false and leaves money and stock untouched.
            if (Owned(definition.kind) >= Slots(definition)) return false;
            if (state.money < price) return false;
            if (Marcel.Level < definition.minLevel) return false;
            state.money -= price;
            // With this entry in stock, the next PriceFor call sees one more owned piece and
            // multiplies the price by priceGrowth again.
            state.stock.Add(definition.id);
            // Both the state's notice and Changed fire, so listeners on either one see the
            // purchase.
            state.NotifyChanged();
            Changed?.Invoke();
            return true;
        }
    }
}
