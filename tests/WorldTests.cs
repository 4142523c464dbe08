/*
 * The world around the player: the director's clock, the finds in the sand, the scarab and the
 * meteorite, and the sand field's removal ledger.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
    public class WorldTests
    {
        [Fact]
        public void DirectorRunsTheClockFeverOrdersMilestonesAndAutoRate()
        {
            // NewGame returns the data folder, which is read later for the milestones file.
            string data = Play.NewGame();
            GameState state = Game.State;
            float start = state.playSeconds;
            DebugActions.Teleport(new Vector3(0f, 0f, -14f));
            Play.Menu("Fièvre dorée", "Marcel au niveau 5", "Recevoir pompe et relais", "Poser une pompe ici");
            Commands.Wait(5f);
            // Five seconds of waiting must add between 5 and 5.3 seconds of play time.
            Assert.InRange(state.playSeconds - start, 5f, 5.3f);
            Assert.InRange(state.feverSeconds, 34.7f, 35.1f);
            Assert.NotEmpty(state.orders);
            Assert.True(Economy.AutoLitersPerMinute > 0d);
            // Reaching level 5 writes a milestone line to the file in the data folder.
            Assert.Contains("Marcel niveau 5", File.ReadAllText(Path.Combine(data, Milestones.FileName)));
            Play.Clean();
        }

        [Fact]
        public void FindsLieInTheSandUntilDugOutThenArePicked()
        {
            Play.NewGame();
            List<BuriedFind> items = Finds.Instance.Items.ToList();
            // Each configured placement yields exactly one find.
            Assert.Equal(Game.Config.finds.TotalPlacements, items.Count);
            int exposed = items.Count(f => f.Exposed);
            // At the start, at least one find is exposed and at least one is still buried.
            Assert.InRange(exposed, 1, items.Count - 1);
            Play.Menu("Dégager une trouvaille");
            Assert.Equal(exposed + 1, items.Count(f => f.Exposed));

            Play.Menu("Aller à la trouvaille");
            Commands.Press("E");
            // After E, exactly one find is taken, and its placement is recorded in state.taken.
            BuriedFind find = Assert.Single(items, f => f.Taken);
            Assert.Contains(find.Placement, Game.State.taken);
            Play.Clean();
        }

        [Fact]
        public void ScarabComesFromItsLevelAndAMeteorDigsItsCrater()
        {
            Play.NewGame();
            GameState state = Game.State;
            Transform Scarab() => Object.FindObjectsByType<Transform>().FirstOrDefault(t => t.name == "Scarabée doré");
            // At the starting level no scarab appears within 50 s. After one level raise, one
            // appears within 46 s.
            Commands.Wait(50f);
            Assert.Null(Scarab());
            Play.Menu("Niveau de Marcel + 1");
            Commands.Wait(46f);
            DebugActions.Teleport(Scarab().position);
            state.orders.Clear();
            double eclats = state.eclats;
            // A click at the scarab's position catches it: the count becomes 1, eclats rise by 2
            // and fever starts.
            Commands.Press("Clic");
            Assert.Equal(1, state.scarabs);
            Assert.Equal(eclats + 2d, state.eclats);
            Assert.True(Game.Fever);

            Happenings happenings = Happenings.Instance;
            double remaining = Game.RemainingGrains;
            Play.Menu("Faire tomber une météorite");
            Assert.True(happenings.MeteorFalling);
            Commands.Wait(5.1f);
            Assert.True(happenings.HasCrater && !happenings.MeteorFalling);
            // The crater removes 55 cubic meters of sand, converted to grains, within two grains.
            Assert.Equal(55d * Game.Config.GrainsPerCubicMeter, remaining - Game.RemainingGrains, 2d);
            Play.Menu("Aller au cratère");
            Commands.Hold("W", 1.5f);
            // Walking into the crater adds 8 × 2 eclats on top of the scarab's 2.
            Assert.Equal(eclats + 2d + 8 * 2, state.eclats);
            Commands.Press("E");
            // E picks up the meteorite as the only held item.
            Assert.Equal(new[] { "meteorite" }, state.held);
            Play.Clean();
        }

        [Fact]
        public void RemoveKeepsTheLedgerTheVolumeAndTheEndingInStep()
        {
            Play.NewGame();
            SandField field = SandField.Instance;
            double live = field.LiveVolume, remaining = Game.RemainingGrains;
            // A new field holds the configured target volume within 0.01.
            Assert.Equal(Game.Config.sandField.targetVolume, live, 0.01);

            // Where the sand is deep enough, an ask of 0.5 is met in full.
            float taken = field.Remove(new Vector3(0f, 0f, -10f), 1f, 0.5f);
            Assert.Equal(0.5f, taken, 4);
            // The removal ledger, the remaining grains and the live volume all move by the same
            // amount. EndingState reads the field's live volume.
            Assert.Equal(taken, Game.State.removedVolume, 1e-6);
            Assert.Equal(taken * Game.Config.GrainsPerCubicMeter, remaining - Game.RemainingGrains, 1d);
            Assert.Equal(live - taken, field.LiveVolume, 1e-3);
            Assert.Equal(field.LiveVolume, EndingState.FieldVolume);

            // Bare rock gives nothing; a deep ask takes what there is, down to the rock.
            Assert.Equal(0f, field.Remove(new Vector3(0f, 0f, 9f), 1f, 1f));
            // A huge ask takes only what lies there, between 1 and 100, and leaves no sand at that
            // point.
            float deep = field.Remove(new Vector3(0f, 0f, -20f), 0.3f, 1000f);
            Assert.InRange(deep, 1f, 100f);
            Assert.Equal(0f, field.SampleSand(new Vector3(0f, 0f, -20f)));
            Assert.Equal(Game.State.removedVolume, taken + deep, 1e-3);

            // Thin returns the resulting live volume. Thinning toward 1000 leaves between 1000 and
            // 1100.
            Assert.Equal(field.Thin(1000d, 9f, 0.3f), field.LiveVolume);
            Assert.InRange(field.LiveVolume, 1000d, 1100d);
            Assert.Equal(field.LiveVolume, EndingState.FieldVolume);
            // Clearing the field brings the volume seen by the ending to zero.
            field.Clear();
            Assert.Equal(0d, EndingState.FieldVolume);
        }
    }
}
