/*
 * Selling to Marcel: E at his stall sells the load and the finds in hand; the sale's sums, the
 * fever's price and the full-load orders.
 */
using VideUnDesert.Gameplay;
using VideUnDesert.Host;
using VideUnDesert.Progression;
using Xunit;

namespace VideUnDesert.Tests
{
    /// <summary>
    /// Sells at Marcel's stall both through the game, picking up a find and walking to him, and by
    /// calling Merchant.SellAll directly, checking the money, sold grains and the best load
    /// recorded by a full-load order.
    /// </summary>
    public class SellingTests
    {
        [Fact]
        public void EAtTheStallSellsTheLoadAndTheFinds()
        {
            Play.NewGame();
            GameState state = Game.State;
            // Fills the container and walks to a find, which E then picks up into held.
            Play.Menu("Remplir le contenant", "Aller à la trouvaille");
            Commands.Press("E");
            string find = Assert.Single(state.held);
            double load = state.carriedGrains;
            // Expected pay is the load at the per-grain price plus the find's value.
            double expected = load * Game.SousPerGrain + Collection.ValueOf(Game.Config.finds.Find(find));
            Play.AtMarcel();
            // Compared to a relative 1e-9 since the sum mixes floating values.
            Assert.Equal(expected, state.money, expected * 1e-9);
            Assert.Equal(load, state.soldGrains);
            Assert.Equal(0d, state.carriedGrains);
            Assert.Empty(state.held);
            Assert.Equal(new[] { find }, state.delivered);
            Play.Clean();
        }

        [Fact]
        public void SaleSumsFollowTheFeverAndCountOnlyFullLoads()
        {
            Play.NewGame();
            GameState state = Game.State;
            Merchant merchant = Merchant.Instance;
            OrderState order = Orders.Build(OrderKind.FullLoads);
            state.orders.Add(order);
            double full = Game.CapacityGrains;

            state.carriedGrains = full;
            GameDirector.Instance.StartFever(30f);
            // The fever doubles the price, so a full load brings twice its grains in sous, and the
            // order records a full load as 1.
            Assert.Equal(full * 2d, merchant.SellAll(), 1e-6);
            Assert.Equal(1d, order.best);

            state.feverSeconds = 0f;
            state.carriedGrains = full * 0.8;
            Assert.Equal(full * 0.8, merchant.SellAll(), 1e-6);
            // A load at 80 % leaves the order's best at 1.
            Assert.Equal(1d, order.best);
            // Totals 2 + 0.8 full loads in sous and 1 + 0.8 in grains sold.
            Assert.Equal(full * 2.8, state.money, 1e-6);
            Assert.Equal(full * 1.8, state.soldGrains, 1e-6);
            // With nothing carried, a sale brings 0.
            Assert.Equal(0d, merchant.SellAll());
        }
    }
}
