/*
 * The debug panel as its developer uses it: P or F1 in a development build, the game's input at
 * rest while it is open; each column's buttons with the note they leave on the status line; then
 * the release build that keeps it shut, and the resets' two-click guard.
 */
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
    public class DebugMenuTests
    {
        /// <summary>A button clicked on the open panel, and the status line it leaves.</summary>
        private static string Note(string button)
        {
            // Click returns false if no such button is on screen, and the button name is printed
            // when that happens.
            Assert.True(Commands.Click(button), button);
            string note = Play.Find<DebugMenu>().LastNote;
            // The note a button leaves is also the last line on the screen.
            Assert.Equal(note, Commands.Screen().Last());
            return note;
        }

        [Fact]
        public void PAndF1OpenAndCloseThePanelWhileTheGameRests()
        {
            Play.NewGame();
            DebugMenu menu = Play.Find<DebugMenu>();
            PlayerInputReader input = Play.Find<PlayerInputReader>();
            Transform player = input.transform;
            // Both keys are tried in turn, each one opening the panel and then closing it again.
            foreach (string key in new[] { "P", "F1" })
            {
                Commands.Press(key);
                Assert.True(menu.IsOpen);
                // While the panel is open, gameplay input is off and the cursor is free and
                // visible.
                Assert.False(input.GameplayEnabled);
                Assert.Equal((CursorLockMode.None, true), (Cursor.lockState, Cursor.visible));
                Assert.Contains("[Recommencer à zéro]", Commands.Screen());
                Vector3 at = player.position;
                Commands.Hold("W", 0.5f);
                // Holding W for half a second must not move the player while the panel is open.
                Assert.Equal(at, player.position);

                Commands.Press(key);
                Assert.False(menu.IsOpen);
                Assert.True(input.GameplayEnabled);
                // Closing the panel hands the controls back and locks and hides the cursor again.
                Assert.Equal((CursorLockMode.Locked, false), (Cursor.lockState, Cursor.visible));
                Assert.DoesNotContain("[Recommencer à zéro]", Commands.Screen());
            }
            Play.Clean();
        }

        [Fact]
        public void EndingColumnSaysWhatItDidAndWhyItRefuses()
        {
            Play.NewGame();
            Commands.Press("P");
            // No milestones have been recorded yet in a new game.
            Assert.Equal("Aucune étape notée pour l'instant.", Note("Étapes chronométrées"));
            Assert.StartsWith("La fin n'est pas en cours", Note("Scène suivante"));
            Assert.StartsWith("Désert vidé à 96", Note("Presque fini (95 %)"));
            // The near-done button empties the desert to between 95 and 97 per cent, and its note
            // names the share it reached.
            Assert.InRange(Game.EmptiedRatio, 0.95, 0.97);

            Note("Jouer la fin");
            // While the ending plays, the buttons that would clash with it refuse and explain why.
            Assert.StartsWith("La fin est déjà en cours", Note("Jouer la fin"));
            Assert.StartsWith("La fin est en cours", Note("Presque fini (95 %)"));
            Assert.Equal("La fin est en cours : « Scène suivante » pour avancer.", Note("Avancer de 3 heures"));
            Assert.StartsWith("La fin est en cours", Note("Rejouer le réveil"));
            Assert.Equal("Indisponible pendant la fin.", Note("Voir les nouveautés"));
            // A refused button does not close the panel.
            Assert.True(Play.Find<DebugMenu>().IsOpen);
            Note("Voir le reçu");
            // A second receipt request is refused while the first receipt is still on screen.
            Assert.Equal("Le reçu est déjà à l'écran.", Note("Voir le reçu"));

            // Leaving one grain stops the ending that was running and leaves exactly one grain in
            // the desert.
            Assert.StartsWith("Il reste 1 grain", Note("Un grain restant"));
            Assert.False(EndingDirector.Instance.Running);
            Assert.Equal(1d, Game.RemainingGrains);
            // With only one grain left, the near-done button refuses because the desert has
            // already been swept.
            Assert.StartsWith("Le désert est déjà balayé", Note("Presque fini (95 %)"));
            Commands.Wait(1.1f);
            // After 1.1 s the milestone note gives the count, the formatted time of the last
            // milestone and the file path.
            Assert.Equal($"{Game.State.milestones.Count} étapes notées. Dernière : Désert balayé à "
                       + $"{Milestones.Format(Game.State.milestones.Last().seconds)}. Fichier : {Milestones.FilePath}",
                Note("Étapes chronométrées"));
            Play.Clean();
        }

        [Fact]
        public void AlreadyThereColumnGivesWhatItSaysOrSaysWhyNot()
        {
            Play.NewGame();
            GameState state = Game.State;
            Commands.Press("P");
            // Orders only open at Marcel's level 2.
            Assert.Equal("Les commandes ouvrent au niveau 2 de Marcel.", Note("Terminer les commandes"));
            int sorts = Game.Config.finds.finds.Length;
            // The showcase fill sells one find of every sort and earns money, and a second click
            // is refused because the showcase is full.
            Assert.Equal($"{sorts} sortes vendues à Marcel. La vitrine apparaît au niveau 2 de Marcel.", Note("Remplir la vitrine"));
            Assert.Equal(sorts, state.delivered.Count);
            Assert.True(state.money > 0d);
            Assert.Equal("La vitrine est déjà complète.", Note("Remplir la vitrine"));
            Assert.StartsWith("Rien d'industriel", Note("Aller à l'empire"));
            Assert.StartsWith("Aucune météorite", Note("Aller au cratère"));

            // Jumping Marcel to level 5 leaves four gifts waiting, and since 5 is his maximum, the
            // +1 button is refused.
            Assert.Equal("Marcel est au niveau 5. 4 cadeaux attendent chez lui.", Note("Marcel au niveau 5"));
            Assert.Equal("Marcel est déjà au niveau maximum.", Note("Niveau de Marcel + 1"));
            Note("Un cadeau de Marcel");
            // Taking one more gift brings the count to five.
            Assert.Equal(5, state.gifts);
            double eclats = state.eclats;
            Note("+ 50 éclats");
            Assert.Equal(eclats + 50d, state.eclats);
            // Finishing all research reports the number of research nodes, and repeating it is
            // refused.
            Assert.StartsWith($"{Game.Config.research.nodes.Length} recherches faites.", Note("Toute la recherche"));
            Assert.Equal("Toutes les recherches sont déjà faites.", Note("Toute la recherche"));

            // Now that Marcel is above level 2, orders are open, but none is active.
            Assert.StartsWith("Aucune commande en cours", Note("Terminer les commandes"));

            Note("Faire sortir un scarabée");
            // Only one beetle can be out at a time.
            Assert.Equal("Un scarabée est déjà dehors.", Note("Faire sortir un scarabée"));
            Note("Faire tomber une météorite");
            // A second meteorite is refused while one is already falling or when there is no room
            // for it.
            Assert.Equal("Une météorite tombe déjà, ou la place manque.", Note("Faire tomber une météorite"));

            Note("Recevoir l'industrie");
            Note("Construire un empire");
            // Only one empire can be placed, and going to it puts the player 6 to 8 m from its
            // claim structure.
            Assert.StartsWith("Un empire est déjà posé.", Note("Construire un empire"));
            Assert.StartsWith("Vous êtes au milieu de vos machines.", Note("Aller à l'empire"));
            PlacedStructure claim = StructureSite.Instance.Placed.Single(p => p.Definition.kind == StructureKind.Claim);
            Assert.InRange(Vector3.Distance(claim.transform.position, Play.Find<PlayerMotor>().transform.position), 6f, 8f);
            Play.Clean();
        }

        [Fact]
        public void MoneyAndKitColumnGivesMovesTimesAndCaptures()
        {
            string data = Play.NewGame();
            GameConfig config = Game.Config;
            GameState state = Game.State;
            Commands.Press("P");
            foreach (string amount in new[] { "10 000", "10 millions de", "1 milliard de", "20 milliards de", "1 000 milliards de" })
            {
                Assert.True(Commands.Click($"+ {amount} sous"));
            }
            // The five gifts add up to 10 000 + 10 000 000 + 1 000 000 000 + 20 000 000 000 + 1
            // 000 000 000 000 = 1 021 010 010 000.
            Assert.Equal(1021010010000d, state.money);
            Commands.Click("Tout débloquer");
            // Unlocking everything equips the last tool and last container in the config, and
            // every owned machine must be one that the config lists.
            Assert.Equal((config.tools.Last().id, config.containers.Last().id), (state.toolId, state.containerId));
            Assert.Superset(config.machines.Select(m => m.id).ToHashSet(), state.ownedMachines.ToHashSet());

            double remaining = Game.RemainingGrains;
            Commands.Click("Vider 2 % du désert");
            // Emptying 2 % removes between 2 and 2.5 % of the config's total grain count.
            Assert.InRange((remaining - Game.RemainingGrains) / config.economy.totalGrains, 0.02, 0.025);
            Commands.Click("Aller au centre du désert");
            Vector3 at = Play.Find<PlayerMotor>().transform.position;
            // The centre move puts the player at x = 0, z = 0, whatever the height.
            Assert.Equal(Vector2.zero, new Vector2(at.x, at.z));

            // The same button toggles between a time scale of ×10 and ×1, and each press says
            // which one is now in effect.
            Assert.Equal("Le temps passe dix fois plus vite.", Note("Vitesse ×10 / ×1"));
            Assert.Equal(10f, Time.timeScale);
            Assert.Equal("Vitesse normale.", Note("Vitesse ×10 / ×1"));
            Assert.Equal(1f, Time.timeScale);

            Commands.Click("Capture d'écran HD");
            // The HD capture writes a single capture_*.png file into the data folder at 3840 ×
            // 2160.
            string shot = Assert.Single(Directory.GetFiles(data, "capture_*.png"));
            Assert.Equal((SkiaSharp.SKEncodedImageFormat.Png, 3840, 2160), DebugActionsTests.Picture(shot));
            SaveGame.Suppressed = true;
            // While saves are suppressed, the save button reports that nothing was saved.
            Assert.Equal("Rien n'a été enregistré.", Note("Sauvegarder maintenant"));
            Play.Clean();
        }

        [Fact]
        public void ThePanelStaysShutInAReleaseBuild()
        {
            Play.NewGame();
            DebugMenu menu = Play.Find<DebugMenu>();
            // With a release build simulated, neither P nor F1 opens the panel.
            ReleaseBuild.Simulate = true;
            try
            {
                Commands.Press("P");
                Commands.Press("F1");
                Assert.False(menu.IsOpen);
            }
            finally
            {
                // The flag is cleared in finally so that a failed assertion cannot leave later
                // tests running as a release build.
                ReleaseBuild.Simulate = false;
            }
            Play.Clean();
        }

        [Fact]
        public void ResetsActOnTheSecondClickWithinFourRealSecondsOnly()
        {
            Play.NewGame();
            Commands.Press("P");
            Commands.Click("+ 10 000 sous");
            Commands.Click("Vitesse ×10 / ×1");
            // Arming the second reset disarms the first, so the sand reset shows its own label
            // again.
            Commands.Click("Remettre tout le sable");
            Commands.Click("Recommencer à zéro");
            Assert.Contains("[Remettre tout le sable]", Commands.Screen());
            // The ×10 speed stays on while the guard is timed: the armed label still shows after
            // 3.8 waited seconds and has gone back to its name by 4.2.
            Commands.Wait(3.8f);
            Assert.DoesNotContain("[Recommencer à zéro]", Commands.Screen());
            Commands.Wait(0.4f);
            Assert.Contains("[Recommencer à zéro]", Commands.Screen());
            Commands.Click("Recommencer à zéro");
            Commands.Wait(4.2f);
            // A click after the window has lapsed only arms the reset again, so the money is
            // untouched.
            Commands.Click("Recommencer à zéro");
            Assert.Equal(10000d, Game.State.money);

            // Armed again, then taken at its word: the level reloads with its panel shut.
            Assert.True(Commands.Click("Sûr ? Cliquer encore"));
            Commands.Wait(1f);
            // The confirmed reset reloads a new game with no money and the panel closed.
            Assert.Equal(0d, Game.State.money);
            Assert.False(Play.Find<DebugMenu>().IsOpen);
            DebugActions.PlayEnding();
            EndingDirector.Instance.JumpTo(EndingConfig.Grain);
            Commands.Wait(0.5f);
            // Jumping the reloaded game's ending to its Grain beat must leave gameplay input
            // enabled, not the input the closed panel had turned off.
            Assert.True(EndingDirector.Instance.Input.GameplayEnabled);
            Play.Clean();
        }
    }
}
