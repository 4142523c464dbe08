/*
 * The progression's rules on the shipped data, called as the game calls them on a new game: the
 * shop, research, Marcel's levels and gifts, orders, finds, milestones, structures, the economy's
 * rates and the bonuses, each with the refusals and thresholds it rests on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using VideUnDesert.Progression;
using Xunit;

namespace VideUnDesert.Tests
{
    /// <summary>
    /// Each test starts a new game with Play.Fresh(), which returns the live GameState, then calls
    /// the static progression classes directly and checks both their results and the fields they
    /// change in that state. Shop tests rebuild the shared offers list after every change to the
    /// state, because offers carry their owned, locked, price and title values as of the last
    /// build. Where a test writes research or perks straight into the state it calls
    /// Bonus.Invalidate before reading a bonus, while Research.Buy shows its bonus at once. Events
    /// such as Shop.Bought and Orders.Added are counted through handlers the test subscribes.
    /// </summary>
    public class ProgressionTests
    {
        /// <summary>
        /// BuildOffers replaces the list's contents on each call, as offers[3] being the broom
        /// after a second build shows, so an index always refers to the latest build.
        /// </summary>
        private readonly List<ShopOffer> offers = new List<ShopOffer>();

        [Fact]
        public void ShopSellsEveryKindAlongItsChains()
        {
            GameState s = Play.Fresh();
            Shop.BuildOffers(offers);
            // Tools, containers and machines come first in their chain order, then the single
            // offers such as workers and relays.
            Assert.Equal(new[] { "pince", "pelle", "aspirateur", "gobelet", "seau", "brouette", "benne", "minipelle",
                "ouvrier", "relais", "pompe", "concession", "convoyeur", "extracteur", "grue", "drones", "pivot",
                "hydraulique" }, offers.Select(o => o.id));
            // The starting tool and cup are owned, the next link of each chain is open, the one after locked.
            Assert.Equal(new[] { true, false, false, true, false, false }, offers.Take(6).Select(o => o.owned));
            Assert.Equal(new[] { false, false, true, false, false, true }, offers.Take(6).Select(o => o.locked));
            var bought = new List<string>();
            // Records purchases in order, so the check below also proves each successful Buy
            // raises the event exactly once.
            Shop.Bought += offer => bought.Add(offer.id);
            s.money = 1e12;
            // A second Marcel level is needed, since at level 1 the relay is refused even with
            // ample sous, as the next test shows.
            Marcel.ForceLevelUp();
            Shop.BuildOffers(offers);
            string[] ids = { "pelle", "seau", "minipelle", "ouvrier", "relais" };
            foreach (string id in ids)
                Assert.True(Shop.Buy(offers.Find(o => o.id == id)));
            Assert.Equal(ids, bought);
            // A bought relay goes into the stock rather than being placed, the minipelle becomes
            // the owned machine and the worker raises the count from 0 to 1.
            Assert.Equal(("pelle", "seau", "minipelle", 1, "relais"), (s.toolId, s.containerId, Game.OwnedMachine.id, s.workers, s.stock[0]));
            // Prices of the five purchases: pelle 250, seau 2 500, minipelle 150 000 000, worker 8
            // 000 000, relay 2 000 000.
            Assert.Equal(1e12 - 250 - 2500 - 150e6 - 8e6 - 2e6, s.money);
            Shop.BuildOffers(offers);
            // Owning the pelle unlocks the next tool in its chain.
            Assert.False(offers[2].locked);
            // The boost is the aspirateur's rate over the current tool's: 3 / 0.88 ≈ 3.409, 0.88
            // being the pelle's liters a second in the economy test.
            Assert.Equal(3 / 0.88, offers[2].boost, 4);
            // The second worker is priced at 10 400 000, 1.3 times the first's 8 000 000, and the
            // second relay at 5 000 000, 2.5 times the first's 2 000 000.
            Assert.Equal(("Ouvrier n° 2", 10.4e6, "Relais n° 2", 5e6), (offers[8].title, offers[8].price, offers[9].title, offers[9].price));
        }

        [Fact]
        public void ShopRefusesWhatIsOwnedLockedFullOrTooDear()
        {
            GameState s = Play.Fresh();
            s.money = 1e12;
            Shop.BuildOffers(offers);
            // Refusals at level 1: the tweezers are already owned, the aspirateur is locked and
            // the relay needs a higher level.
            Assert.False(Shop.Buy(offers[0]));
            Assert.False(Shop.Buy(offers[2]));
            Assert.False(Shop.Buy(offers.Find(o => o.id == "relais")));
            // Twelve workers and two stocked relays at level 2 fill both offers: the worker offer
            // becomes a full-team title, the relay title loses its number and neither can be
            // bought.
            s.workers = 12;
            s.marcelLevel = 2;
            s.stock.AddRange(new[] { "relais", "relais" });
            Shop.BuildOffers(offers);
            Assert.Equal(("Équipe au complet", "Relais"), (offers[8].title, offers[9].title));
            Assert.False(Shop.Buy(offers[8]) || Shop.Buy(offers[9]));
            // One sous short of the pelle's 250, so no tool is affordable and a failed Buy leaves
            // both money and tool unchanged.
            s.money = 249;
            Assert.False(Shop.AnyAffordable(OfferKind.Tool, offers));
            Assert.False(Shop.Buy(offers[1]));
            Assert.Equal((249d, "pince"), (s.money, s.toolId));
        }

        [Fact]
        public void BroomOfferShowsAt85PercentAndSellsAt95()
        {
            GameState s = Play.Fresh();
            double target = Game.Config.sandField.targetVolume;
            s.money = 1;
            // Below 85 % of the target volume only the three chain tools are listed.
            s.removedVolume = target * 0.84;
            Shop.BuildOffers(offers, OfferKind.Tool);
            Assert.Equal(3, offers.Count);
            // Past 85 % the broom appears, locked, with a note naming the 95 % threshold.
            s.removedVolume = target * 0.86;
            Shop.BuildOffers(offers, OfferKind.Tool);
            Assert.Equal(("balai", true, "Pour finir. Disponible à 95 %."), (offers[3].id, offers[3].locked, offers[3].lockedNote));
            Assert.False(Shop.Buy(offers[3]));
            // At exactly 95 % the lock lifts; buying makes it the current tool and the money goes
            // from 1 to 0.
            s.removedVolume = target * 0.95;
            Shop.BuildOffers(offers, OfferKind.Tool);
            Assert.True(Shop.Buy(offers[3]));
            Assert.Equal(("balai", 0d), (Game.CurrentTool.id, s.money));
        }

        [Fact]
        public void ResearchOpensWithMarcelAndIsPaidInEclats()
        {
            GameState s = Play.Fresh();
            ResearchConfig tree = Game.Config.research;
            ResearchNode manche = tree.Find("manche"), lame = tree.Find("lame"), batterie = tree.Find("batterie");
            // At Marcel level 1 even the root node is gated by level.
            Assert.Equal(ResearchStatus.NeedsLevel, Research.Status(manche));
            Marcel.ForceLevelUp();
            // After one level-up the root opens, its child waits on the parent and the battery
            // waits on a later level.
            Assert.Equal((ResearchStatus.Available, ResearchStatus.NeedsParent, ResearchStatus.NeedsLevel),
                         (Research.Status(manche), Research.Status(lame), Research.Status(batterie)));
            // The level-up gave 5 éclats and the handle costs 3, leaving 2; its hand bonus of 1.2
            // applies without an Invalidate call.
            Assert.True(Research.Buy(manche));
            Assert.Equal((2d, ResearchStatus.Owned, 1.2f), (s.eclats, Research.Status(manche), Bonus.Get(Stat.Hand)));
            Assert.Equal(ResearchStatus.Available, Research.Status(lame));
            // The blade is now available but costs 6 éclats against 2 held, so neither it nor
            // anything else is affordable.
            Assert.False(Research.Buy(lame));
            Assert.False(Research.AnyAffordable());
            // An owned node cannot be bought twice.
            Assert.False(Research.Buy(manche));
        }

        [Fact]
        public void MarcelLevelsUpOnHisCriteriaAndHandsOutGiftsOfEveryKind()
        {
            GameState s = Play.Fresh();
            MarcelLevel next = Marcel.Next;
            // Two criteria stand between level 1 and level 2.
            Assert.Equal(("Maître sableux", 2), (next.title, Marcel.Criteria(next)));
            s.soldGrains = 100 * Game.Config.GrainsPerLiter;
            // 100 liters sold and no find delivered yet give a quarter of the progress, and
            // LevelUp refuses.
            Assert.Equal(0.25f, Marcel.Progress(next));
            Assert.False(Marcel.LevelUp());
            s.soldGrains *= 2;
            s.delivered.Add("capsule");
            // Doubling the sale to 200 liters and delivering a capsule meet the criteria.
            Assert.True(Marcel.LevelUp());
            // The level-up grants 5 éclats and one gift to choose.
            Assert.Equal((2, 5d, 1), (Marcel.Level, s.eclats, s.gifts));
            var offer = new List<PerkDefinition>();
            Marcel.DrawGifts(offer, 3);
            // Drawn gifts are distinct.
            Assert.Equal(3, offer.Distinct().Count());
            // Éclats by level (3 × 3), three minutes of income, a worker, a stat.
            MarcelConfig c = Game.Config.marcel;
            // Four gifts to spend, one per TakeGift below; the fifth call fails once they run out.
            s.gifts = 4;
            // Read before taking the gifts, since the bonus gift pays three minutes of this
            // income.
            double income = Economy.SousPerMinute();
            foreach (string id in new[] { "poignee", "prime", "cousin", "bras" })
                Assert.True(Marcel.TakeGift(c.FindPerk(id)));
            // Éclats go from 5 to 14 with the 9 the gift adds, and the stat gift raises the hand
            // bonus to 1.25.
            Assert.Equal((14d, 3 * income, 1, 1.25f), (s.eclats, s.money, s.workers, Bonus.Get(Stat.Hand)));
            Assert.False(Marcel.TakeGift(c.FindPerk("bras")));
        }

        [Fact]
        public void GiftsLeaveOutWhatCannotApplyAndLevelsStop()
        {
            GameState s = Play.Fresh();
            var offer = new List<PerkDefinition>();
            Marcel.ForceLevelUp();
            Marcel.ForceLevelUp();
            // Asking for 20 draws only the 8 gifts that can apply at level 3.
            Marcel.DrawGifts(offer, 20);
            Assert.Equal(new[] { "bagou", "bras", "cousin", "pile", "poches", "poignee", "prime", "semelles" },
                         offer.Select(p => p.id).OrderBy(id => id));
            // Three stat perks taken, a full crew and a machine owned: the stat perk and the
            // worker gift drop out, and the perks tied to a crew or machine join the draw.
            s.perks.AddRange(new[] { "bras", "bras", "bras" });
            s.workers = 12;
            s.ownedMachines.Add("minipelle");
            Marcel.DrawGifts(offer, 20);
            string[] ids = offer.Select(p => p.id).ToArray();
            Assert.DoesNotContain("bras", ids);
            Assert.DoesNotContain("cousin", ids);
            Assert.Contains("cafe", ids);
            Assert.Contains("graisse", ids);
            // Once the ending has started, even a huge sale does not allow a level-up.
            s.endingStage = 1;
            s.soldGrains = 1e15;
            Assert.False(Marcel.CanLevelUp);
            // ForceLevelUp returns false once at the top level, here 5, where Next is null.
            while (Marcel.ForceLevelUp())
            {
            }
            Assert.Equal(5, Marcel.Level);
            Assert.Null(Marcel.Next);
        }

        [Fact]
        public void OrdersBuildEveryKindFromTheRates()
        {
            Play.Fresh();
            // One title per OrderKind in enum order; narrow no-break spaces are swapped for plain
            // spaces before comparing.
            Assert.Equal(new[] { "Livrer 8,8 L de sable", "Livrer 5 L avant la fin du chrono", "Ramasser 4 L à la main",
                "Vendre 3 chargements pleins", "Rapporter 1 trouvaille", "Attraper 1 scarabée doré",
                "Faire livrer 20 L par l'équipe", "Livrer 16 m³ à la minipelle", "Pomper 50 L de sable" },
                Enum.GetValues<OrderKind>().Select(k => Orders.Title(Orders.Build(k)).Replace('\u202F', ' ')));
            OrderState sell = Orders.Build(OrderKind.Sell);
            // A sell order pays 330 000 sous and 2 éclats.
            Assert.Equal((330000d, 2), (sell.sous, sell.eclats));
        }

        [Fact]
        public void OrdersArriveAndPayWithAStampAndEveryFourthAGift()
        {
            GameState s = Play.Fresh();
            int added = 0, gifts = 0;
            Orders.Added += _ => added++;
            Orders.GiftEarned += () => gifts++;
            // No orders arrive at level 1, even after time passes.
            Orders.Tick(4f);
            Assert.Equal(0, added);
            Marcel.ForceLevelUp();
            // From level 2 a 4-second tick brings one order.
            Orders.Tick(4f);
            Assert.Equal(1, added);
            // Cleared so that only the four sell orders built below are checked.
            s.orders.Clear();
            for (int i = 0; i < 4; i++)
            {
                OrderState order = Orders.Build(OrderKind.Sell);
                s.orders.Add(order);
                // Sells one liter past each order's target.
                s.soldGrains += (order.target + 1) * Game.Config.GrainsPerLiter;
                // A zero-length tick is enough to detect and pay a completed order.
                Orders.Tick(0f);
                Assert.True(order.done);
            }
            // Four orders paid 4 × 330 000 sous and 4 × 2 éclats on top of the level's 5, making
            // 13; the fourth turned the stamps into one gift, added to the level's gift.
            Assert.Equal((4, 0, 2, 4 * 330000d, 13d, 1), (s.ordersDone, s.stamps, s.gifts, s.money, s.eclats, gifts));
        }

        [Fact]
        public void RushOrdersExpireUnpaidAndFullLoadsCountNearlyFullSales()
        {
            GameState s = Play.Fresh();
            Marcel.ForceLevelUp();
            int expired = 0;
            Orders.Expired += _ => expired++;
            OrderState rush = Orders.Build(OrderKind.Rush), loads = Orders.Build(OrderKind.FullLoads);
            s.orders.AddRange(new[] { rush, loads });
            // At 99 seconds the rush order is still open.
            Orders.Tick(99f);
            Assert.Contains(rush, s.orders);
            // Against the 0.2 L cup, 0.19 L counts as a full load and 0.17 L does not, so one of
            // three.
            Orders.NoteSale(0.19);
            Orders.NoteSale(0.17);
            // One more second expires the rush order, which leaves the list with no sous paid.
            Orders.Tick(1f);
            Assert.DoesNotContain(rush, s.orders);
            Assert.Equal((1, 0d, "1 / 3"), (expired, s.money, Orders.Status(loads)));
        }

        [Fact]
        public void DeliveredFindsPayAndAFirstOfItsKindPaysDoubleEclats()
        {
            GameState s = Play.Fresh();
            FindsConfig finds = Game.Config.finds;
            Collection.Pick(finds.Find("amphore"), 4);
            Collection.Pick(finds.Find("amphore"), 5);
            // A find picked with -1 is held but adds no index to taken.
            Collection.Pick(finds.Find("meteorite"), -1);
            Assert.Equal(new[] { 4, 5 }, s.taken.OrderBy(i => i));
            // Delivers all three held finds at once and returns their count.
            Assert.Equal(3, Collection.DeliverHeld(out double sous, out int eclats));
            // Amphoras 12 × 2 then 12, the meteorite's first 10 × 2; each at its 20 000 sous floor.
            Assert.Equal((60000d, 56, 60000d, 56d, 2), (sous, eclats, s.money, s.eclats, Collection.DistinctTypes()));
            Assert.Empty(s.held);
            // Two kinds delivered lift the price bonus to 1.06, 0.03 per kind.
            Assert.Equal(1.06f, Bonus.Get(Stat.Price), 5);
            Collection.Pick(finds.Find("meteorite"), -1);
            // A second meteorite is no longer the first of its kind, so it brings 10 éclats, not
            // 20.
            Collection.DeliverHeld(out _, out eclats);
            Assert.Equal(10, eclats);
            // With nothing held, delivering returns 0.
            Assert.Equal(0, Collection.DeliverHeld(out _, out _));
        }

        [Fact]
        public void MilestonesNoteEveryToolLevelShareAndStageOnceInTheirFile()
        {
            GameState s = Play.Fresh();
            s.money = 250;
            Shop.BuildOffers(offers, OfferKind.Tool);
            Shop.Buy(offers[1]);
            // The pelle bought at 125 seconds of play is recorded at 2 min 05 s.
            s.playSeconds = 125f;
            Milestones.Tick(0f);
            Marcel.ForceLevelUp();
            Marcel.ForceLevelUp();
            // 30 % removed crosses the 1, 10 and 25 % shares; ending stage 2 adds the two ending
            // milestones.
            s.removedVolume = Game.Config.sandField.targetVolume * 0.3;
            s.endingStage = 2;
            // 3 725.4 seconds is written as 1 h 02 min 05 s.
            s.playSeconds = 3725.4f;
            Milestones.Tick(1f);
            Assert.Equal(new[] { "Outil : La pelle", "Marcel niveau 2", "Marcel niveau 3", "Désert vidé à 1 %", "Désert vidé à 10 %",
                "Désert vidé à 25 %", "Désert balayé", "Fin vue" }, s.milestones.Select(m => m.label));
            string file = File.ReadAllText(Milestones.FilePath);
            Assert.StartsWith("Vide un désert : étapes de la partie (temps de jeu)\n\n      2 min 05 s   Outil : La pelle\n", file);
            Assert.EndsWith(" 1 h 02 min 05 s   Fin vue\n", file);
        }

        [Fact]
        public void StructuresFillTheirSlotsAtRisingPrices()
        {
            GameState s = Play.Fresh();
            StructureDefinition pompe = Game.Config.structures.Find("pompe");
            s.money = 1e9;
            // Pumps are refused at level 1 even with 1 000 000 000 sous.
            Assert.False(Structures.Buy(pompe));
            Marcel.ForceLevelUp();
            Marcel.ForceLevelUp();
            // At level 3 there are three pump slots and the first pump costs 60 000 000.
            Assert.Equal((3, 60e6), (Structures.Slots(pompe), Structures.PriceFor(pompe)));
            Assert.True(Structures.Buy(pompe));
            Assert.True(Structures.Buy(pompe));
            // Moves one pump from stock to a placed structure, as placing it in the world would.
            s.stock.Remove("pompe");
            s.structures.Add(new StructureState { id = "pompe" });
            // Owned counts placed and stocked pumps; the third is priced at 240 000 000 after 60
            // and 120 million, and one placed pump pumps 5 liters a second.
            Assert.Equal((1, 1, 2, 240e6, 5d), (Structures.Placed(StructureKind.Pump), Structures.Stocked("pompe"),
                Structures.Owned(StructureKind.Pump), Structures.PriceFor(pompe), Structures.PumpLitersPerSecond()));
            Assert.True(Structures.Buy(pompe));
            // The fourth is refused because all three slots are taken.
            Assert.False(Structures.Buy(pompe));
            // Paid 60 + 120 + 240 = 420 million.
            Assert.Equal(1e9 - 420e6, s.money);
            s.research.Add("puits");
            // The well research adds two slots, read only after Invalidate.
            Bonus.Invalidate();
            s.money = 1;
            Assert.Equal(5, Structures.Slots(pompe));
            Assert.False(Structures.Buy(pompe));
        }

        [Fact]
        public void EconomyRatesFollowTheToolAndContainer()
        {
            GameState s = Play.Fresh();
            // Tweezers at 2 grains a second, 62 500 grains a liter, a 0.2 L cup and an 18 s trip.
            double liters = 0.2 / (0.2 / (2 / 62500d) + 18) * 60;
            Assert.Equal(liters, Economy.HandLitersPerMinute(), 6);
            Economy.AutoLitersPerMinute = 10;
            // Each liter of hand and automatic flow sells for 62 500 sous, one per grain.
            Assert.Equal((liters + 10) * 62500, Economy.SousPerMinute(), 2);
            s.toolId = "pelle";
            s.containerId = "seau";
            // The seau holds 8 L and the pelle digs 0.88 L a second.
            Assert.Equal(8 / (8 / 0.88 + 18) * 60, Economy.HandLitersPerMinute(), 4);
            // Nice keeps two significant figures and clamps negatives to 0: 1 234 becomes 1 200,
            // 15.4 becomes 15, -2 becomes 0.
            Assert.Equal(new[] { 1200d, 15, 0 }, new[] { 1234, 15.4, -2 }.Select(Economy.Nice));
            Assert.Equal(3.5, Economy.Nice(3.456), 9);
        }

        [Fact]
        public void BonusesCompoundResearchPerksAndFinds()
        {
            GameState s = Play.Fresh();
            s.research.UnionWith(new[] { "manche", "puits", "balance" });
            s.perks.AddRange(new[] { "bras", "bagou", "bagou" });
            s.delivered.Add("capsule");
            Bonus.Invalidate();
            // Multipliers from research and perks multiply: 1.2 for the handle times 1.25 for the
            // stat perk.
            Assert.Equal(1.2 * 1.25, Bonus.Get(Stat.Hand), 5);
            // Price: balance 1.1, each of two bagou perks 1.05 and one delivered find 1.03, all
            // multiplied.
            Assert.Equal(1.1 * 1.05 * 1.05 * 1.03, Bonus.Get(Stat.Price), 5);
            // The well adds two pump slots; speed stays at 1 with nothing raising it.
            Assert.Equal((2, 1f), (Bonus.Count(Stat.PumpSlots), Bonus.Get(Stat.Speed)));
        }
    }
}
