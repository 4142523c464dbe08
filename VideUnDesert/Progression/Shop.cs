/*
 * Turns the config and the state into flat lists of ShopOffer snapshots per category, and buys
 * them. Tools, containers and machines form chains: each item is locked until the one before it is
 * owned. The crew is one repeatable offer priced by how many workers are hired. Structures and
 * industry give one offer per definition, which reads as owned once every slot is used. Buy checks
 * CanBuy, takes the money, records the purchase according to its kind, announces the change and
 * raises Bought. Offers are snapshots, so they must be rebuilt after any purchase.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using VideUnDesert.Core;

namespace VideUnDesert.Progression
{
    // What the player has done with the money: tools to take more sand, the dumper that hauls it,
    // the machines that take it away, and the people who do it instead of them.
    [Serializable]
    public sealed class ShopTab
    {
        public string id;
        public string label;
        public Sprite icon;
        public OfferKind kind;
        public ShopPage page;
        public int minLevel = 1;
    }

    /// <summary>
    /// Built once per listing; owned, locked and price do not follow later changes to the state.
    /// </summary>
    public readonly struct ShopOffer
    {
        public readonly OfferKind kind;
        public readonly string id;
        public readonly string title;
        public readonly string description;
        public readonly string detail;
        public readonly Sprite icon;
        public readonly double price;
        /// <summary>
        /// For tools and containers, the ratio to the current item; 0 everywhere else.
        /// </summary>
        public readonly double boost;
        public readonly bool owned;
        public readonly bool locked;
        /// <summary>
        /// Only the broom offer sets this.
        /// </summary>
        public readonly string lockedNote;

        public ShopOffer(OfferKind kind, string id, string title, string description, string detail,
                         Sprite icon, double price, double boost, bool owned, bool locked, string lockedNote = null)
        {
            this.kind = kind;
            this.id = id;
            this.title = title;
            this.description = description;
            this.detail = detail;
            this.icon = icon;
            this.price = price;
            this.boost = boost;
            this.owned = owned;
            this.locked = locked;
            this.lockedNote = lockedNote;
        }
    }

    public static class Shop
    {
        public static event Action<ShopOffer> Bought;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void ResetStatics()
        {
            Bought = null;
        }

        // Grains per real second that a hand tool produces -- used for comparison between tools.
        public static double Throughput(ToolDefinition tool)
        {
            if (tool == null)
                return 0;

            double grainsPerLiter = Game.Config.GrainsPerLiter;
            // The manual tool uses the economy's fixed pick rate, already in grains, with no hand
            // bonus.
            if (tool.kind == ToolKind.Pick)
                return Game.Config.economy.pickGrainsPerSecond;

            double hand = Bonus.Get(Stat.Hand);
            // A scoop gives liters per action times actions per second, so 0.5 L at 2 per second
            // is 1 L per second, then converted to grains with the bonus.
            if (tool.kind == ToolKind.Scoop)
                return tool.litersPerAction * tool.actionsPerSecond * grainsPerLiter * hand;

            // Every other kind digs continuously at its per-second rate.
            return tool.litersPerSecond * grainsPerLiter * hand;
        }

        // Every offer, in buyable order: the tools, then the hauling, then the machines and the
        // people, then the structures.
        public static void BuildOffers(List<ShopOffer> offers)
        {
            // Cleared first, so the caller's list holds only this build.
            offers.Clear();
            Append(offers, OfferKind.Tool);
            Append(offers, OfferKind.Container);
            Append(offers, OfferKind.Machine);
            Append(offers, OfferKind.Crew);
            Append(offers, OfferKind.Structure);
            Append(offers, OfferKind.Industry);
        }


        // Just the offers of one kind: what a shop page shows, so that the pages do not have to keep
        // a list of their own alongside this one.
        public static void BuildOffers(List<ShopOffer> offers, OfferKind kind)
        {
            offers.Clear();
            Append(offers, kind);
        }

        static void Append(List<ShopOffer> offers, OfferKind kind)
        {
            GameConfig config = Game.Config;
            GameState state = Game.State;

            if (kind == OfferKind.Tool)
            {
                // The denominator for every tool's boost. Without a current tool it is 0, and
                // every ratio shows 0.
                double current = Throughput(Game.CurrentTool);
                // The first tool is never locked. Each later one is locked unless the one before
                // it is owned: owning tools 0 and 1 leaves tool 2 open and tool 3 locked.
                bool previous = true;
                for (int i = 0; i < config.tools.Length; i++)
                {
                    ToolDefinition tool = config.tools[i];
                    bool owned = state.ownedTools.Contains(tool.id);
                    float hand = Bonus.Get(Stat.Hand);
                    string detail = tool.kind == ToolKind.Pick
                        ? "1 grain par geste"
                        : tool.kind == ToolKind.Scoop
                            ? NumberFormat.Liters(tool.litersPerAction * hand) + " par geste"
                            : NumberFormat.Liters(tool.litersPerSecond * hand) + " par seconde";
                    double ratio = current > 0 ? Throughput(tool) / current : 0;
                    offers.Add(new ShopOffer(kind, tool.id, tool.displayName, tool.description, detail,
                                             tool.icon, tool.price, ratio, owned, !previous));
                    previous = owned;
                }

                // The broom: shown once visible, locked until EndingState.BroomUnlocked.
                var ending = config.ending;
                // The broom sits outside the chain and is locked only by the ending state, with
                // its own note.
                if (ending != null && ending.broom != null && EndingState.BroomVisible)
                {
                    var broom = ending.broom;
                    bool unlocked = EndingState.BroomUnlocked;
                    offers.Add(new ShopOffer(kind, broom.id, broom.displayName, broom.description,
                                             ending.broomDetail, broom.icon, broom.price, 0,
                                             state.ownedTools.Contains(broom.id), !unlocked, ending.broomLockedText));
                }
                return;
            }

            if (kind == OfferKind.Machine)
            {
                if (config.machines == null)
                    return;
                bool previous = true;
                for (int i = 0; i < config.machines.Length; i++)
                {
                    MachineDefinition machine = config.machines[i];
                    bool owned = state.ownedMachines.Contains(machine.id);
                    // The detail text applies the bucket and load bonuses.
                    string detail = NumberFormat.Liters(machine.bucketLiters * Bonus.Get(Stat.Machine)) + " par godet\n"
                                + "Benne de " + NumberFormat.Liters(machine.capacityLiters * Bonus.Get(Stat.MachineLoad));
                    offers.Add(new ShopOffer(kind, machine.id, machine.displayName, machine.description, detail,
                                             machine.icon, machine.price, 0, owned, !previous));
                    previous = owned;
                }
                return;
            }

            if (kind == OfferKind.Crew)
            {
                CrewConfig crew = config.crew;
                if (crew == null)
                    return;
                // Being full is passed as owned, so CanBuy refuses once the team is complete.
                bool full = state.workers >= crew.maxWorkers;
                string title = full
                    ? "Équipe au complet"
                    : state.workers == 0 ? crew.displayName : crew.displayName + " n° " + (state.workers + 1);
                string detail = state.workers + " sur " + crew.maxWorkers + (state.workers > 1 ? " embauchés" : " embauché")
                              + "\n" + NumberFormat.Liters(crew.loadLiters * Bonus.Get(Stat.Crew)) + " par voyage";
                offers.Add(new ShopOffer(kind, crew.id, title, crew.description, detail,
                                         crew.icon, crew.PriceFor(state.workers), 0, full, false));
                return;
            }

            if (kind == OfferKind.Structure || kind == OfferKind.Industry)
            {
                StructuresConfig set = config.structures;
                if (set == null || set.definitions == null)
                    return;
                for (int i = 0; i < set.definitions.Length; i++)
                {
                    StructureDefinition definition = set.definitions[i];
                    // Structures and industry share one definition list and are split by the
                    // industry flag.
                    if (definition.industry != (kind == OfferKind.Industry))
                        continue;
                    int owned = Structures.Owned(definition.kind);
                    int slots = Structures.Slots(definition);
                    // Full once owned reaches the slot count, and locked while Marcel is below the
                    // definition's level.
                    bool full = owned >= slots;
                    string title = full
                        ? definition.title
                        : owned == 0 ? definition.title : definition.title + " n° " + (owned + 1);
                    string detail = owned + " sur " + slots + "\n" + Rate(definition);
                    offers.Add(new ShopOffer(kind, definition.id, title, definition.description, detail,
                                             definition.icon, Structures.PriceFor(definition), 0, full,
                                             Marcel.Level < definition.minLevel));
                }
                return;
            }

            // Every kind not handled above, Container among them, lands here.
            ContainerDefinition currentContainer = Game.CurrentContainer;
            bool previousContainer = true;
            for (int i = 0; i < config.containers.Length; i++)
            {
                ContainerDefinition container = config.containers[i];
                bool owned = state.ownedContainers.Contains(container.id);
                string detail = "Contient " + NumberFormat.Liters(container.capacityLiters * Bonus.Get(Stat.Capacity));
                // Compares raw capacities without the bonus: 40 L against a current 20 L gives 2.
                double ratio = currentContainer != null && currentContainer.capacityLiters > 0
                    ? container.capacityLiters / currentContainer.capacityLiters
                    : 0;
                offers.Add(new ShopOffer(kind, container.id, container.displayName, container.description, detail,
                                         container.icon, container.price, ratio, owned, !previousContainer));
                previousContainer = owned;
            }
        }

        // What a structure does once it is up: its rate, or the one ability that is not a rate at all
        // (selling on the spot, the reach of a claim, the length of a conveyor).
        public static string Rate(StructureDefinition definition)
        {
            // Most kinds report a rate; relays, claims, conveyors and hydraulics report their one
            // other ability.
            switch (definition.kind)
            {
                case StructureKind.Pump:
                    return NumberFormat.Liters(definition.litersPerSecond * Bonus.Get(Stat.Pump)) + " par seconde";
                case StructureKind.Relay:
                    return "Vente sur place";
                case StructureKind.Claim:
                    return "Rayon de " + Mathf.RoundToInt(definition.reach) + " m";
                case StructureKind.Conveyor:
                    return "Jusqu'à " + Mathf.RoundToInt(Structures.BeltLength(definition)) + " m";
                case StructureKind.Hydraulic:
                    // Formats with at most one decimal, so 1.5 reads "1.5" and 2 reads "2".
                    return "Machines voisines x " + Game.Config.structures.hydraulicBoost.ToString("0.#");
                case StructureKind.Drones:
                    return Structures.Units(definition) + " drones, "
                           + NumberFormat.Liters(Structures.NominalLiters(definition)) + " par seconde";
                default:
                    return NumberFormat.Liters(Structures.NominalLiters(definition)) + " par seconde";
            }
        }

        // Whether any purchase of the kind would do something.
        public static bool AnyAffordable(OfferKind kind, List<ShopOffer> scratch)
        {
            // Overwrites the caller's scratch list with this kind's offers.
            BuildOffers(scratch, kind);
            for (int i = 0; i < scratch.Count; i++)
            {
                ShopOffer offer = scratch[i];
                if (CanBuy(in offer))
                    return true;
            }
            return false;
        }
        public static bool CanBuy(in ShopOffer offer)
        {
            // Owned and locked both block a purchase, and the price is compared against current
            // money.
            return !offer.owned && !offer.locked && Game.State.money >= offer.price;
        }

        public static bool Buy(in ShopOffer offer)
        {
            // The same test as CanBuy, run on the offer's own snapshot.
            if (!CanBuy(in offer))
                return false;

            GameState state = Game.State;
            state.money -= offer.price;

            if (offer.kind == OfferKind.Tool)
            {
                state.ownedTools.Add(offer.id);
                // Buying a tool or a container also equips it.
                state.toolId = offer.id;
            }
            else if (offer.kind == OfferKind.Container)
            {
                state.ownedContainers.Add(offer.id);
                state.containerId = offer.id;
            }
            else if (offer.kind == OfferKind.Machine)
            {
                // Machines are only recorded, not selected.
                state.ownedMachines.Add(offer.id);
            }
            else if (offer.kind == OfferKind.Structure || offer.kind == OfferKind.Industry)
            {
                // Structures go to stock to be placed later, and the structure listeners are told
                // as well.
                state.stock.Add(offer.id);
                Structures.NotifyChanged();
            }
            else
            {
                // Any remaining kind, in practice the crew, hires one more worker.
                state.workers++;
            }

            // The state change is announced before Bought fires.
            state.NotifyChanged();
            Bought?.Invoke(offer);
            return true;
        }
    }
}
