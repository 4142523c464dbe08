/*
 * The site as a player uses it: build mode, the pump and the industrial field at work, the crew
 * at the flag; then the placement rules and their reasons, and what industry draws.
 */
using System.Linq;
using UnityEngine;
using VideUnDesert.DebugTools;
using VideUnDesert.Gameplay;
using VideUnDesert.Host;
using VideUnDesert.Progression;
using Xunit;

namespace VideUnDesert.Tests
{
    public class SiteTests
    {
        private static bool Shows(string end) => Commands.Screen().Any(line => line.EndsWith(end));

        /// <summary>
        /// Walks build mode from entering to leaving. The first click is refused for distance to
        /// the stall, and the piece picked next with the wheel is refused for its level. Wheeling
        /// back places the relay, and a later click in build mode takes it back into stock.
        /// </summary>
        [Fact]
        public void BuildModePlacesTheChosenPieceSaysWhyNotAndTakesItBack()
        {
            Play.NewGame();
            // One level raise is not enough for the piece that needs level 3, so wheeling onto
            // that piece later shows a refusal instead of placing it.
            Play.Menu("Recevoir pompe et relais", "Niveau de Marcel + 1");
            Commands.Press("B");
            Assert.True(Play.Find<Builder>().Active);
            // The prompt shows the relay as the first selected piece, with its stock count.
            Assert.True(Shows("Construction : Relais (1 en réserve). Molette : choisir, clic : poser ou reprendre. B : sortir."));
            // Looking down by the stall.
            Commands.Mouse(0f, -300f);
            // Looking down near the stall, the click is refused with the stall's minimum distance,
            // and nothing is placed.
            Commands.Press("Clic");
            Assert.True(Shows("Trop près de l'étal : 7 m au moins."));
            // Backing away for two seconds clears the stall rule, so the next refusal must come
            // from another rule.
            Commands.Hold("S", 2f);
            // A wheel step of +120 moves the selection to the next piece, whose level requirement
            // refuses the click.
            Commands.Mouse(0f, 0f, 120f);
            Commands.Press("Clic");
            Assert.True(Shows("Marcel doit être au niveau 3."));
            // A step of −120 returns to the relay, which can now be placed.
            Commands.Mouse(0f, 0f, -120f);
            Commands.Press("Clic");
            Assert.True(Shows("En place : Relais."));
            Assert.Equal(1, Structures.Placed(StructureKind.Relay));
            Commands.Press("B");
            Assert.False(Play.Find<Builder>().Active);
            // Leaving build mode removes every screen line that starts with the build prompt.
            Assert.DoesNotContain(Commands.Screen(), line => line.StartsWith("Construction"));

            // The relay, a step closer, buys the load on the spot.
            Commands.Hold("W", 0.3f);
            // The load is read before E so the payment can be checked against it afterward.
            Play.Menu("Remplir le contenant");
            double load = Game.State.carriedGrains;
            Commands.Press("E");
            Assert.Equal(0d, Game.State.carriedGrains);
            // The relay buys the whole load: carried grains drop to zero and money equals load ×
            // SousPerGrain, to three decimals.
            Assert.Equal(load * Game.SousPerGrain, Game.State.money, 3);

            // Entering build mode again and clicking takes the relay back: the placed count drops
            // to zero and the stock of "relais" returns to one.
            Commands.Press("B");
            Commands.Press("Clic");
            Assert.Equal(0, Structures.Placed(StructureKind.Relay));
            Assert.Equal(1, Structures.Stocked("relais"));
            Play.Clean();
        }

        /// <summary>
        /// A pump is refused below its level and is placed after two level raises. It then draws at
        /// its computed flow. An industrial field adds between its nominal liters and the boosted
        /// amount, and every drawn grain ends up sold.
        /// </summary>
        [Fact]
        public void PumpAndEmpireDrawTheSandAndSellIt()
        {
            Play.NewGame();
            Assert.EndsWith("Impossible devant : Marcel doit être au niveau 3.", Play.Menu("Poser une pompe ici"));
            Assert.StartsWith("Pompe posée", Play.Menu("Niveau de Marcel + 1", "Niveau de Marcel + 1", "Poser une pompe ici"));
            PlacedStructure pump = StructureSite.Instance.Placed.Single();
            // The expected flow comes from the pump's definition and the sand sampled at its own
            // position, so it holds only for that spot.
            double flow = Structures.PumpFlow(pump.Definition, SandField.Instance.SampleSand(pump.transform.position));
            GameState state = Game.State;
            double before = state.pumpGrains;
            Commands.Wait(2f);
            // Two seconds should add about twice the flow. The 1.95 to 2.01 bounds allow for frame
            // timing: a flow of 10 must give between 19.5 and 20.1 liters.
            Assert.InRange(Play.Liters(state.pumpGrains - before), flow * 1.95, flow * 2.01);

            Assert.StartsWith("Empire posé", Play.Menu("Recevoir l'industrie", "Construire un empire"));
            // The sum covers every placed structure, because Placed is not filtered.
            double nominal = StructureSite.Instance.Placed.Sum(p => Structures.NominalLiters(p.Definition));
            before = state.industryGrains;
            Commands.Wait(1f);
            // One second of industry must lie between the nominal liters and the nominal liters
            // times hydraulicBoost.
            Assert.InRange(Play.Liters(state.industryGrains - before), nominal, nominal * Game.Config.structures.hydraulicBoost);
            // Pump and industry grains together equal the sold grains, and money equals sold
            // grains at SousPerGrain. Both are compared to whole units.
            Assert.Equal(state.pumpGrains + state.industryGrains, state.soldGrains, 0);
            Assert.Equal(state.soldGrains * Game.SousPerGrain, state.money, 0);
            Play.Clean();
        }

        /// <summary>
        /// Two hired workers dig at a planted flag. Once the one-grain stage is set they stop
        /// adding grains. After the ending is rewound they resume, and the settled total matches
        /// the rate over the time they actually worked.
        /// </summary>
        [Fact]
        public void CrewDigsAtTheFlagStopsWithTheEndingAndSettlesItsBarrows()
        {
            Play.NewGame();
            Play.Menu("Embaucher un ouvrier", "Embaucher un ouvrier");
            DebugActions.PlantFlag(new Vector3(20f, 0f, 30f));
            CrewConfig crew = Game.Config.crew;
            Vector3 funnel = Merchant.Instance.FunnelPoint;
            // The expected rate is two workers times the crew's liters per second for the flat
            // distance from the flag at (20, 30) to the funnel. Height is ignored, and the result
            // is scaled by the crew bonus.
            double rate = 2 * crew.LitersPerSecond(Vector2.Distance(new Vector2(20f, 30f), new Vector2(funnel.x, funnel.z)))
                        * Bonus.Get(Stat.Crew);
            GameState state = Game.State;
            float worked = Time.time;
            Commands.Wait(50f);
            // One full barrow each so far.
            Assert.Equal(2d * crew.loadLiters, Play.Liters(state.crewGrains), 0);

            // Setting the stage halts digging. worked is closed here, so the ten stopped seconds
            // are not counted.
            EndingState.SetStage(EndingState.OneGrain);
            worked = Time.time - worked;
            Commands.Wait(10f);
            Assert.Equal(2d * crew.loadLiters, Play.Liters(state.crewGrains), 0);
            // After the rewind, only these ten seconds are added to worked.
            EndingState.Rewind();
            float again = Time.time;
            Commands.Wait(10f);
            worked += Time.time - again;

            // This entry settles the barrows still in progress, so crewGrains reflects all the
            // work, not just whole loads. It is checked within 1%.
            Play.Menu("Un grain restant");
            Assert.InRange(Play.Liters(state.crewGrains), rate * worked * 0.99, rate * worked * 1.01);
            Assert.Equal(state.crewGrains * Game.SousPerGrain, state.money, 0);
            Play.Clean();
        }

        [Fact]
        public void SiteRefusesWithItsReasonAndJoinsBeltsEndToEnd()
        {
            Play.NewGame();
            StructureSite site = StructureSite.Instance;
            StructuresConfig config = Game.Config.structures;
            StructureDefinition pump = config.Find("pompe"), claim = config.Find("concession"), belt = config.Find("convoyeur");
            StructureDefinition extractor = config.Find("extracteur"), crane = config.Find("grue");
            // Why returns an empty string when placement is allowed and the reason otherwise, so
            // each assertion compares the exact message.
            string Why(StructureDefinition d, float x, float z) => site.CanPlace(d, new Vector3(x, 0f, z), out string r) ? "" : r;
            string WhyBelt(float x, float z, float x2, float z2) =>
                site.CanPlaceBelt(belt, new Vector3(x, 0f, z), new Vector3(x2, 0f, z2), out string r) ? "" : r;

            Assert.Equal("Marcel doit être au niveau 3.", Why(pump, 30f, 30f));
            // Before this call the pump is refused for its level; afterward the same spot is
            // allowed.
            DebugActions.IndustryNote();
            Assert.Equal("", Why(pump, 30f, 30f));
            // The point (0, 14) is near the stall, (0, −34) is near the jar, and x = 79.5 lies
            // outside the desert.
            Assert.Equal("Trop près de l'étal : 7 m au moins.", Why(pump, 0f, 14f));
            Assert.Equal("Trop près du bocal : 16 m au moins.", Why(pump, 0f, -34f));
            Assert.Equal("Hors du désert.", Why(pump, 79.5f, 0f));
            Assert.StartsWith("Hors concession", Why(extractor, 30f, 30f));
            site.Place(claim, new Vector3(30f, 0f, 30f));
            // The extractor at (32, 30) is 2 m from the claim at (30, 30), which is under the 3 m
            // minimum.
            Assert.Equal("Trop près : Concession à moins de 3 m.", Why(extractor, 32f, 30f));
            site.Place(extractor, new Vector3(34f, 0f, 30f));
            // The crane at (38, 30) is 4 m from the extractor at (34, 30), under 5 m. At (39.5,
            // 30) it is 5.5 m away and allowed.
            Assert.Equal("Trop près : Extracteur à moins de 5 m.", Why(crane, 38f, 30f));
            Assert.Equal("", Why(crane, 39.5f, 30f));

            // A belt from z = 20 to z = 22 is 2 m long, below 4 m. One from z = 20 to z = 70 is 50
            // m long, above 40 m.
            Assert.Equal("Trop court : 4 m au moins.", WhyBelt(-30f, 20f, -30f, 22f));
            Assert.Equal("Trop long : 40 m au plus.", WhyBelt(-30f, 20f, -30f, 70f));
            site.Place(belt, new Vector3(-30f, 0f, 20f), new Vector3(-30f, 0f, 40f));
            // A belt at x = −31 runs 1 m beside the one at x = −30, which is under 3 m.
            Assert.Equal("Trop près : Convoyeur à moins de 3 m.", WhyBelt(-31f, 25f, -31f, 35f));
            // Starting about 2.8 m from the first belt's end is still allowed, and Place moves the
            // new belt's From onto that end, so the two belts join.
            Assert.Equal("", WhyBelt(-28f, 42f, -28f, 60f));
            Assert.Equal(new Vector3(-30f, 0f, 40f), site.Place(belt, new Vector3(-28f, 0f, 42f), new Vector3(-28f, 0f, 60f)).From);

            EndingState.SetStage(EndingState.OneGrain);
            // At the one-grain stage, every placement is refused with the stopped-site reason.
            Assert.Equal("Le chantier est à l'arrêt.", Why(pump, 30f, 60f));
        }

        /// <summary>
        /// An extractor draws nothing without a claim. It draws its nominal liters once a claim
        /// lies 20 m away, and nominal liters times hydraulicBoost once a hydraulic is placed
        /// between them.
        /// </summary>
        [Fact]
        public void IndustryDrawsOnlyInsideAClaimAndFasterWithinTheHoses()
        {
            Play.NewGame();
            DebugActions.IndustryNote();
            StructureSite site = StructureSite.Instance;
            StructuresConfig config = Game.Config.structures;
            GameState state = Game.State;
            // Drawn returns the liters of industry grains added during one second of play.
            double Drawn()
            {
                double before = state.industryGrains;
                Commands.Wait(1f);
                return Play.Liters(state.industryGrains - before);
            }
            StructureDefinition extractor = config.Find("extracteur");
            site.Place(extractor, new Vector3(30f, 0f, 30f));
            Assert.Equal(0d, Drawn());
            site.Place(config.Find("concession"), new Vector3(30f, 0f, 50f));
            // Each draw is compared to one decimal.
            Assert.Equal(Structures.NominalLiters(extractor), Drawn(), 1);
            site.Place(config.Find("hydraulique"), new Vector3(30f, 0f, 40f));
            Assert.Equal(Structures.NominalLiters(extractor) * config.hydraulicBoost, Drawn(), 1);
        }
    }
}
