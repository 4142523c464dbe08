/*
 * Runs Marcel's commissions. Each order snapshots, in start, a counter the state already keeps,
 * and its progress is that counter's growth past the snapshot. Full-load orders are the exception:
 * NoteSale counts their sales into best. Once orders are open, Tick ages out finished orders,
 * completes those that reach their target, and expires rush orders whose clock runs out. When
 * there is room below the cap, it also builds a new order every orderDelay seconds, drawn at
 * random from the kinds that are allowed and not already running. Completion pays money and
 * shards, adds a stamp, and turns every stampsPerGift stamps into a gift. Events report each of
 * these steps.
 */
using System.Collections.Generic;
using UnityEngine;
using VideUnDesert.Core;

namespace VideUnDesert.Progression
{
    // A commission. What counts towards it is always a counter the game already keeps somewhere else,
    // by whatever route the sand took: one way to count a thing, so there is nothing new to keep in step.
    [System.Serializable]
    public sealed class OrderState
    {
        /// <summary>
        /// Stored as an int so it serializes with the state; Kind casts it back.
        /// </summary>
        public int kind;
        public double target;
        /// <summary>
        /// The counter's value when the order was built. Progress is measured from here, so earlier
        /// work never counts.
        /// </summary>
        public double start;
        /// <summary>
        /// Full loads sold so far, raised by NoteSale. Other kinds do not use it.
        /// </summary>
        public double best;
        public double sous;
        public int eclats;
        /// <summary>
        /// Only rush orders count this down.
        /// </summary>
        public float timeLeft;

        public bool done;
        /// <summary>
        /// Seconds a finished order stays in the list before Tick removes it.
        /// </summary>
        public float doneTimer;

        public OrderKind Kind => (OrderKind)kind;
    }

    public static class Orders
    {
        public static event System.Action<OrderState> Added;
        public static event System.Action<OrderState> Completed;
        public static event System.Action<OrderState> Expired;
        public static event System.Action GiftEarned;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void ResetStatics()
        {
            // Cleared on subsystem registration so handlers from an earlier editor play session do
            // not keep firing.
            Added = null;
            Completed = null;
            Expired = null;
            GiftEarned = null;
        }

        /// <summary>
        /// False without a Marcel config, and then Tick does nothing at all.
        /// </summary>
        public static bool Open => Game.Config.marcel != null && Marcel.Level >= Game.Config.marcel.ordersLevel;

        /// <summary>
        /// These kinds all measure sand delivered or gathered, so Active treats them as one family
        /// and only one of them runs at a time.
        /// </summary>
        static bool Volume(OrderKind kind) => kind == OrderKind.Sell || kind == OrderKind.Rush || kind == OrderKind.Hand;

        // One way to count what each kind is worth. Everything here is a counter the game already
        // keeps, by whatever route the sand took.
        static double Counter(OrderKind kind)
        {
            var state = Game.State;
            double grainsPerLiter = Game.Config.GrainsPerLiter;
            switch (kind)
            {
                case OrderKind.Sell:
                // Sell and Rush read the same sold-grain counter. Grains become liters here, so
                // 50000 grains at 1000 grains per liter is 50.
                case OrderKind.Rush: return state.soldGrains / grainsPerLiter;
                case OrderKind.Hand: return state.handGrains / grainsPerLiter;
                // Counts deliveries, not liters.
                case OrderKind.Finds: return state.delivered.Count;
                case OrderKind.Scarabs: return state.scarabs;
                case OrderKind.Crew: return state.crewGrains / grainsPerLiter;
                case OrderKind.Machine: return state.machineSold / grainsPerLiter;
                case OrderKind.Pump: return state.pumpGrains / grainsPerLiter;
                default: return 0;
            }
        }

        // What has been done of it so far.
        public static double Value(OrderState order)
        {
            // A finished order reports its full target while it stays on screen.
            if (order.done) return order.target;
            if (order.Kind == OrderKind.FullLoads) return order.best;
            // Clamped at zero so a counter below the snapshot never shows negative progress.
            return System.Math.Max(0, Counter(order.Kind) - order.start);
        }

        public static float Progress(OrderState order)
        {
            // A target of zero or less reads as finished.
            return order.target > 0 ? Mathf.Clamp01((float)(Value(order) / order.target)) : 1f;
        }

        // Things that are counted, rather than measured: “3 trouvailles” is three things laid down,
        // not roughly three litres of them.
        public static bool Counted(OrderKind kind) =>
            kind == OrderKind.FullLoads || kind == OrderKind.Finds || kind == OrderKind.Scarabs;

        public static string Title(OrderState order)
        {
            // Counted kinds show their target truncated to a whole number, and the others as
            // liters.
            string target = Counted(order.Kind) ? ((int)order.target).ToString() : NumberFormat.Liters(order.target);
            // Decides the plural: a target of 1 is singular, and 2 or more is plural.
            bool many = order.target > 1.5;
            switch (order.Kind)
            {
                case OrderKind.Sell: return "Livrer " + target + " de sable";
                case OrderKind.Rush: return "Livrer " + target + " avant la fin du chrono";
                case OrderKind.Hand: return "Ramasser " + target + " à la main";
                case OrderKind.FullLoads: return "Vendre " + target + (many ? " chargements pleins" : " chargement plein");
                case OrderKind.Finds: return "Rapporter " + target + (many ? " trouvailles" : " trouvaille");
                case OrderKind.Scarabs: return "Attraper " + target + (many ? " scarabées dorés" : " scarabée doré");
                case OrderKind.Crew: return "Faire livrer " + target + " par l'équipe";
                case OrderKind.Machine: return "Livrer " + target + " à la minipelle";
                case OrderKind.Pump: return "Pomper " + target + " de sable";
                default: return string.Empty;
            }
        }

        public static string Status(OrderState order)
        {
            // Counted as whole numbers, liters as liters.
            if (Counted(order.Kind))
                return ((int)System.Math.Min(order.target, System.Math.Floor(Value(order)))) + " / " + ((int)order.target);
            return NumberFormat.Liters(System.Math.Min(order.target, Value(order)))
                   + " / " + NumberFormat.Liters(order.target);
        }

        // A sale counts as a full load for every running full-load commission.
        public static void NoteSale(double liters)
        {
            // A sale of zero liters or less is ignored.
            if (liters <= 0) return;
            var list = Game.State.orders;
            double capacity = Game.CapacityLiters;
            for (int i = 0; i < list.Count; i++)
            {
                var order = list[i];
                if (order.done || order.Kind != OrderKind.FullLoads) continue;
                // A sale counts if it is at least 90 % of the current capacity. With 100 L of
                // capacity, 92 L counts and 85 L does not, and each running full-load order gains
                // one.
                if (liters >= capacity * 0.9) // a load is a full load to within rounding and running waste
                    order.best++;
            }
        }

        public static void Tick(float dt)
        {
            var config = Game.Config.marcel;
            if (config == null || !Open)
                return;

            var state = Game.State;
            var list = state.orders;

            // Walks backwards so that RemoveAt does not shift the next order to be checked.
            for (int i = list.Count - 1; i >= 0; i--)
            {
                var order = list[i];

                if (order.done)
                {
                    order.doneTimer -= dt;
                    // Finished orders leave quietly, with no event.
                    if (order.doneTimer <= 0) list.RemoveAt(i);
                    continue;
                }

                // Completion is checked before the clock, so a rush that reaches its target in its
                // last tick still completes.
                if (Value(order) >= order.target)
                {
                    // The order stays in the list marked done, and keeps taking a slot, until its
                    // doneTimer runs out.
                    Complete(order);
                    continue;
                }

                if (order.Kind == OrderKind.Rush)
                {
                    order.timeLeft -= dt;
                    if (order.timeLeft <= 0)
                    {
                        // An expired rush pays nothing, and its event fires after it is removed.
                        list.RemoveAt(i);
                        Expired?.Invoke(order);
                        continue;
                    }
                }
            }

            // The cap includes finished orders still on display. The spawn timer does not run
            // while the list is full, and it resumes from where it stopped.
            if (list.Count >= config.maxOrders)
                return;

            state.orderTimer -= dt;
            if (state.orderTimer > 0) return;
            // Reset before Create, so when nothing is eligible the next try waits a full
            // orderDelay.
            state.orderTimer = config.orderDelay;

            var newOrder = Create();
            if (newOrder == null)
                return;    // nothing left to ask for: try again later, not every frame
            list.Add(newOrder);
            Added?.Invoke(newOrder);
        }

        /// <summary>
        /// Marks the order done and keeps it for display, pays money and shards, and adds a stamp.
        /// When the stamps reach stampsPerGift they go back to 0 and a gift is added: with 5 stamps
        /// per gift, every fifth completion gives one.
        /// </summary>
        static void Complete(OrderState order)
        {
            var config = Game.Config.marcel;
            var state = Game.State;

            order.done = true;
            order.doneTimer = config.orderDoneSeconds;

            state.money += order.sous;
            state.eclats += order.eclats;
            state.ordersDone++;
            state.stamps++;

            bool gift = false;
            if (state.stamps >= config.stampsPerGift)
            {
                state.stamps = 0;
                state.gifts++;
                gift = true;
            }

            // The state change is announced before the Completed and GiftEarned events fire.
            state.NotifyChanged();

            Completed?.Invoke(order);
            if (gift)
                GiftEarned?.Invoke();
        }

        /// <summary>
        /// True when an unfinished order of the same kind exists, or when both kinds belong to the
        /// volume family.
        /// </summary>
        static bool Active(OrderKind kind)
        {
            var list = Game.State.orders;
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].done) continue;
                if (list[i].Kind == kind) return true;
                if (Volume(kind) && Volume(list[i].Kind)) return true;
            }
            return false;
        }

        /// <summary>
        /// Shared scratch list that Create clears before each use, so nothing is allocated per
        /// draw.
        /// </summary>
        static readonly List<OrderKind> eligible = new List<OrderKind>();

        // A kind is only offered when it is allowed and nothing like it is running already.
        static void Offer(OrderKind kind, bool allowed)
        {
            if (allowed && !Active(kind)) eligible.Add(kind);
        }

        static OrderState Create()
        {
            var config = Game.Config;
            var state = Game.State;

            eligible.Clear();
            double hand = Economy.HandLitersPerMinute();
            bool scarabs = config.events != null && Marcel.Level >= config.events.scarabLevel;
            // Finds are only asked for while placements remain untaken.
            bool finds = config.finds != null && state.taken.Count < config.finds.TotalPlacements;

            Offer(OrderKind.Sell, true);
            // A rush needs a hand rate above 1 L per minute. A hand order also needs the automatic
            // rate to exceed a quarter of the hand rate: with 8 L per minute by hand, the
            // automatic rate must pass 2.
            Offer(OrderKind.Rush, hand > 1);
            Offer(OrderKind.Hand, hand > 1 && Economy.AutoLitersPerMinute > hand * 0.25);
            // Full loads need at least 5 L of capacity.
            Offer(OrderKind.FullLoads, Game.CapacityLiters >= 5);
            Offer(OrderKind.Finds, finds);
            // When something is held, Finds is added a second time, which doubles its chance in
            // the draw.
            Offer(OrderKind.Finds, finds && state.held.Count > 0);
            Offer(OrderKind.Scarabs, scarabs);
            Offer(OrderKind.Crew, state.workers > 0);
            Offer(OrderKind.Machine, state.ownedMachines.Count > 0);
            Offer(OrderKind.Pump, Structures.Placed(StructureKind.Pump) > 0);

            if (eligible.Count == 0)
                return null;
            // A uniform pick over the entries, so a kind that appears twice is twice as likely.
            return Build(eligible[UnityEngine.Random.Range(0, eligible.Count)]);
        }

        // Offered to anyone: the kind always has things to be asked of, or it is not on the list.
        public static OrderState Build(OrderKind kind)
        {
            GameConfig config = Game.Config;
            MarcelConfig marcel = config.marcel;
            GameState state = Game.State;

            // Each kind sets a target and a reference amount, toDate, and the reward is priced
            // from toDate rather than from the target.
            double minutes = marcel.orderMinutes;
            // Rates have floors of 4 and 2 L per minute, so targets stay above zero early in the
            // game.
            double perMinute = System.Math.Max(4, Economy.LitersPerMinute());
            double handPerMinute = System.Math.Max(2, Economy.HandLitersPerMinute());

            double target;
            double toDate;
            int eclat;
            float timeLeft = 0;
            switch (kind)
            {
                case OrderKind.Rush:
                    timeLeft = marcel.timedSeconds;
                    // Three quarters of what the general rate yields during the timer, with a
                    // floor of 3. At 20 L per minute over 60 s, that is 15 before rounding with
                    // Nice.
                    target = Economy.Nice(System.Math.Max(3, perMinute * timeLeft / 60.0 * 0.75));
                    toDate = target * 1.5;
                    eclat = 4;
                    break;
                case OrderKind.Hand:
                    // 80 % of the hand rate over the order's minutes, with a floor of 4.
                    target = Economy.Nice(System.Math.Max(4, handPerMinute * minutes * 0.8));
                    toDate = target;
                    eclat = 3;
                    break;
                case OrderKind.FullLoads:
                    target = 3;
                    // Priced as three full loads of the current capacity.
                    toDate = Game.CapacityLiters * 3;
                    eclat = 2;
                    break;
                case OrderKind.Finds:
                    target = 1;
                    toDate = perMinute * minutes;   // what a flood of sand would be worth for the time asked
                    eclat = 5;
                    break;
                case OrderKind.Scarabs:
                    // Asks for two scarabs from Marcel level 4 onwards.
                    target = Marcel.Level >= 4 ? 2 : 1;
                    toDate = perMinute * minutes;
                    eclat = 4;
                    break;
                case OrderKind.Crew:
                    // Workers times the crew's per-second liters, times the crew bonus, times 60,
                    // times the minutes, with a floor of 20. The reward basis is twice that.
                    target = Economy.Nice(System.Math.Max(20, state.workers * config.crew.LitersPerSecond(14f)
                                                          * Bonus.Get(Stat.Crew) * 60 * minutes));
                    toDate = target * 2;
                    eclat = 3;
                    break;
                case OrderKind.Machine:
                    MachineDefinition machine = Game.OwnedMachine;
                    // Two loads of the owned machine, with its load bonus. An 8000 L machine with
                    // a bonus of 1 gives 16000 before rounding with Nice, and the reward basis is
                    // half the target.
                    target = Economy.Nice((machine != null ? machine.capacityLiters : 8000f) * Bonus.Get(Stat.MachineLoad) * 2);
                    toDate = target * 0.5;
                    eclat = 3;
                    break;
                case OrderKind.Pump:
                    // The pumps' per-second output over the order's minutes, with a floor of 50.
                    target = Economy.Nice(System.Math.Max(50, Structures.PumpLitersPerSecond() * 60 * minutes));
                    toDate = target * 2;
                    eclat = 3;
                    break;
                default:
                    // Sell: the general rate over the order's minutes, with a floor of 5.
                    target = Economy.Nice(System.Math.Max(5, perMinute * minutes));
                    toDate = target;
                    eclat = 2;
                    break;
            }

            // toDate in grains, times the base price, Marcel's order bonus and the reward bonus,
            // with a floor of 20. The result is then passed through Nice.
            double reward = System.Math.Max(20, toDate * config.GrainsPerLiter * Game.BasePrice * marcel.orderBonus * Bonus.Get(Stat.OrderReward));

            return new OrderState
            {
                kind = (int)kind,
                target = target,
                start = kind == OrderKind.FullLoads ? 0 : Counter(kind),
                sous = Economy.Nice(reward),
                eclats = Mathf.Max(1, Mathf.RoundToInt((eclat + Mathf.Max(0, Marcel.Level - 2)) * Bonus.Get(Stat.EclatGain))),
                timeLeft = timeLeft,
            };
        }
    }
}
