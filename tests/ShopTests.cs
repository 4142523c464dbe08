/*
 * Marcel's shop as E at his stall opens it: the panel holding the controls until closed, the tools
 * bought or refused and the pelle dug with, the Marcel tab with his level, orders and gifts and his
 * level-up line, the research and the showcase.
 */
using System.Collections.Generic;
using UnityEngine;
using VideUnDesert.Core;
using VideUnDesert.DebugTools;
using VideUnDesert.Gameplay;
using VideUnDesert.Host;
using VideUnDesert.Player;
using VideUnDesert.Progression;
using VideUnDesert.UI;
using Xunit;

namespace VideUnDesert.Tests
{
    /// <summary>
    /// Opens Marcel's shop as a player does, through a new game and the walk to his stall, then
    /// reads the screen's text lines and clicks buttons by title to check each tab. The Opened
    /// helper lets a test set up the state before reaching the counter, so a sale, delivery or
    /// level-up happens on arrival. Tabs gain a bullet when something in them can be acted on, and
    /// Marcel's bubble line is checked against the config's lists of greetings, refusals and
    /// thanks. The Shop property here names the panel, hiding the progression Shop class within
    /// this class.
    /// </summary>
    public class ShopTests
    {
        private static ShopPanel Shop => Play.Find<ShopPanel>();
        private static string Line => Play.Find<SpeechBubble>().Line;

        /// <summary>A new game, its state set up, then the shop opened at Marcel's counter.</summary>
        private static GameState Opened(System.Action<GameState> setUp)
        {
            Play.NewGame();
            // Runs before reaching Marcel, so whatever is carried or held is sold on arrival.
            setUp(Game.State);
            Play.AtMarcel();
            Assert.True(Shop.IsOpen);
            return Game.State;
        }

        [Fact]
        public void EAtTheStallOpensTheShopWhichHoldsTheControlsUntilClosed()
        {
            Play.NewGame();
            Commands.Wait(15f);
            PlayerInputReader input = Play.Find<PlayerInputReader>();
            Play.AtMarcel();
            Assert.True(Shop.IsOpen);
            // While the shop is open, gameplay input is off and P does not open the debug menu.
            Assert.False(input.GameplayEnabled);
            Assert.Contains(Line, Game.Config.merchant.greeting);
            List<string> screen = Commands.Screen();
            Assert.Contains("[Fermer]", screen);
            Assert.Contains("[Marcel]", screen);
            // At Marcel level 1 the research tab is not shown.
            Assert.DoesNotContain("[Recherche]", screen);
            Commands.Press("P");
            Assert.False(Play.Find<DebugMenu>().IsOpen);
            Commands.Press("Escape");
            Assert.False(Shop.IsOpen);
            Assert.True(input.GameplayEnabled);
            // E reopens the shop, and the Fermer button closes it like Escape.
            Commands.Press("E");
            Assert.True(Commands.Click("Fermer"));
            Assert.False(Shop.IsOpen);
            Play.Clean();
        }

        [Fact]
        public void ToolsTabRefusesThePelleWithoutTheSousThenSellsItAndItDigsAScoop()
        {
            // One sous short of the pelle.
            GameState state = Opened(s => s.money = 249d);
            Assert.Contains("[Outils]", Commands.Screen());
            Assert.Contains("[La pelle — 250 sous]", Commands.Screen());
            Assert.True(Commands.Click("La pelle"));
            Assert.Contains(Line, Game.Config.merchant.tooDear);
            Assert.Equal("pince", state.toolId);

            Commands.Press("Escape");
            state.money = 250d;
            Commands.Press("E");
            // The bullet marks a tab with something affordable.
            Assert.Contains("[Outils •]", Commands.Screen());
            Assert.True(Commands.Click("La pelle"));
            Assert.Equal(0d, state.money);
            Assert.Contains(Line, Game.Config.merchant.purchase);
            Assert.Contains("[La pelle — 250 sous — possédé]", Commands.Screen());
            // Owning the pelle reveals the next tool with its price.
            Assert.Contains($"[L'aspirateur — {NumberFormat.Short(5e6)} sous]", Commands.Screen());

            Commands.Press("Escape");
            // Stands at a spot and looks down at the sand so the click digs with the new tool,
            // filling the container's whole capacity in one scoop.
            DebugActions.Teleport(new Vector3(0f, 0f, -10f));
            DebugActions.LookAt(180f, 45f);
            Commands.Press("Clic");
            Assert.Equal("pelle", state.toolId);
            Assert.Equal(Game.CapacityGrains, state.carriedGrains);
            Play.Clean();
        }

        [Fact]
        public void MarcelLevelsUpSayingSoThenHisTabShowsLevelOrdersAndAGiftToChoose()
        {
            OrderState order = null;
            GameState state = Opened(s =>
            {
                // 200 liters sold and a capsule delivered on arrival meet the two criteria for
                // level 2.
                s.soldGrains = 200d * Game.Config.GrainsPerLiter;
                s.held.Add("capsule");
                order = Orders.Build(OrderKind.Sell);
                s.orders.Add(order);
            });
            Assert.Equal(2, Marcel.Level);
            Assert.Contains(Line, Game.Config.marcel.levelUp);
            // Level 2 opens the research tab, already marked as actionable.
            Assert.Contains("[Recherche •]", Commands.Screen());

            Assert.True(Commands.Click("Marcel"));
            List<string> screen = Commands.Screen();
            Assert.Contains("Marcel, niveau 2 : Maître sableux", screen);
            // The next level's line names its title and four criteria.
            Assert.Contains(screen, l => l.StartsWith("Niveau 3, Bâtisseur : 4 critères, "));
            Assert.Contains($"{Orders.Title(order)} : {Orders.Status(order)}", screen);
            Assert.True(Commands.Click("Choisir mon cadeau"));
            var gifts = new List<PerkDefinition>();
            // The draw repeated here matches the one the panel shows, since its first gift appears
            // as a button.
            Marcel.DrawGifts(gifts, 3);
            Assert.Equal(3, gifts.Count);
            Assert.Contains($"[{gifts[0].title} — {Marcel.GiftEffect(gifts[0])}]", Commands.Screen());
            Assert.True(Commands.Click(gifts[0].title));
            // Choosing spends the pending gift and counts it as taken.
            Assert.Equal(0, state.gifts);
            Assert.Equal(1, state.giftsTaken);
            Assert.Contains(Line, System.Array.ConvertAll(Game.Config.marcel.gift, g => string.Format(g, gifts[0].title)));
            Assert.DoesNotContain("[Choisir mon cadeau]", Commands.Screen());

            // Once the ending is under way, the Marcel tab shows that orders are closed.
            state.endingStage = EndingState.OneGrain;
            Assert.True(Commands.Click("Marcel"));
            Assert.Contains(Game.Config.ending.ordersClosed, Commands.Screen());
            Play.Clean();
        }

        [Fact]
        public void ResearchTabBuysAnAvailableNodeAndRefusesTheOthers()
        {
            // 3 éclats, exactly the handle's price.
            GameState state = Opened(s => { s.marcelLevel = 2; s.eclats = 3d; });
            Assert.True(Commands.Click("Recherche •"));
            List<string> screen = Commands.Screen();
            Assert.Contains("[Lame élargie — 6 éclats — après Manche rallongé]", screen);
            Assert.Contains("[Grosse batterie — 10 éclats — niveau 3 de Marcel]", screen);
            // A locked node's button does not take the click; the backpack takes it but is too
            // dear.
            Assert.False(Commands.Click("Lame élargie"));
            Assert.True(Commands.Click("Sac à dos"));
            Assert.Contains(Line, Game.Config.merchant.tooDear);
            Assert.Empty(state.research);
            Assert.True(Commands.Click("Manche rallongé"));
            Assert.Equal(new[] { "manche" }, state.research);
            Assert.Equal(0d, state.eclats);
            // An owned node is marked as acquired.
            Assert.Contains("[Manche rallongé — 3 éclats — acquise]", Commands.Screen());
            Play.Clean();
        }

        [Fact]
        public void ShowcaseCountsTheFindsDelivered()
        {
            // The capsule was delivered before, so this delivery makes 2 of that kind while still
            // 1 distinct kind.
            Opened(s => { s.marcelLevel = 2; s.held.Add("capsule"); s.delivered.Add("capsule"); });
            Assert.True(Commands.Click("Vitrine"));
            List<string> screen = Commands.Screen();
            Assert.Contains($"Sortes livrées : 1 sur {Game.Config.finds.finds.Length}", screen);
            Assert.Contains("Capsule de soda : 2", screen);
            Assert.Contains("Boussole : 0", screen);
            Play.Clean();
        }
    }
}
