/*
 * Saving and continuing as a player does it, the sand reset of the debug menu, then the save's
 * round trip of the collections and pose it carries beside the state's fields, and the saves it
 * refuses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using VideUnDesert.Gameplay;
using VideUnDesert.Host;
using VideUnDesert.Player;
using VideUnDesert.Progression;
using Xunit;

namespace VideUnDesert.Tests
{
    /// <summary>
    /// Drives whole games through Play and Commands, with key presses, menu clicks and simulated
    /// waits, and checks what a save brings back. The first two tests use the debug menu's actions
    /// to add sous, empty part of the desert and save, then check that Continue, New game and the
    /// sand reset put the state, the sand volume and the player's pose where they should be. The
    /// round-trip test fills every collection in the state, saves and loads, and compares
    /// reflective descriptions of the state from before and after. The last checks that the
    /// autosave writes after a minute, except while suppressed or while the ending plays. Tests
    /// that start a game end with Play.Clean.
    /// </summary>
    public class SaveTests
    {
        [Fact]
        public void ContinueBringsBackTheStateTheSandAndThePoseAndNewGameStartsAfresh()
        {
            // The returned data is passed to Boot twice below, so both restarts begin from the
            // same data and find the save written here.
            string data = Play.NewGame();
            // Turns and walks back for a second so the saved pose differs from the spawn.
            Commands.Mouse(200f, 0f);
            Commands.Hold("S", 1f);
            Commands.Wait(1f);
            Assert.Equal("Partie sauvegardée.", Play.Menu("+ 10 000 sous", "Vider 2 % du désert", "Sauvegarder maintenant"));
            PlayerLook look = Play.Find<PlayerLook>();
            Vector3 at = look.transform.position;
            float pan = look.Pan;
            // Pose and sand are read after saving, as the values a continued game must restore.
            double volume = SandField.Instance.LiveVolume;

            Play.Boot(data);
            Assert.True(Commands.Click("Continuer"));
            Commands.Wait(0.5f);
            look = Play.Find<PlayerLook>();
            Assert.Equal(10000d, Game.State.money);
            // Sand volume must match to a relative 1e-5.
            Assert.Equal(volume, SandField.Instance.LiveVolume, volume * 1e-5);
            Assert.True(Vector3.Distance(at, look.transform.position) < 0.01f);
            Assert.Equal(pan, look.Pan, 0.01f);

            // A new game from the same data ignores the save: no sous and a full desert.
            Play.Boot(data);
            Assert.True(Commands.Click("Nouvelle partie"));
            Commands.Wait(0.5f);
            Assert.Equal(0d, Game.State.money);
            Assert.Equal(Game.Config.sandField.targetVolume, SandField.Instance.LiveVolume, 1d);
            Play.Clean();
        }

        [Fact]
        public void SandResetReloadsAFullDesertAndSavingWorksAgain()
        {
            Play.NewGame();
            Commands.Press("P");
            Commands.Click("+ 10 000 sous");
            Commands.Click("Vider 2 % du désert");
            Commands.Click("Sauvegarder maintenant");
            // Both clicks return true; afterwards the 10 000 sous are kept while the sand is full
            // again and the save is gone.
            Assert.True(Commands.Click("Remettre tout le sable"));
            Assert.True(Commands.Click("Remettre tout le sable"));
            Commands.Wait(1f);
            Assert.Equal(10000d, Game.State.money);
            Assert.Equal(Game.Config.sandField.targetVolume, SandField.Instance.LiveVolume, 1d);
            Assert.False(SaveGame.Exists);
            // Saving works again right after the reset.
            Assert.True(Play.Find<AutoSave>().SaveNow());
            Play.Clean();
        }

        [Fact]
        public void TheCollectionsAndThePoseBesideTheStateMakeTheRoundTrip()
        {
            Play.Boot();
            GameState s = Game.State;
            // One entry in each collection, so a round trip that dropped a collection could not
            // pass by leaving it empty.
            foreach (ICollection<string> names in new ICollection<string>[] { s.research, s.perks, s.held, s.delivered, s.stock, s.ownedTools, s.ownedContainers, s.ownedMachines })
                names.Add("v");
            s.taken.Add(4);
            s.orders.Add(new OrderState { target = 2d });
            s.milestones.Add(new Milestone { label = "m" });
            s.structures.Add(new StructureState { id = "pompe", x2 = 3f });
            // Described before saving; a fresh state from NewGame must be loaded back to the same
            // description.
            string saved = Describe(s);
            Assert.True(SaveGame.Save(new Vector3(1f, 2f, 3f), 40f));
            Game.NewGame();
            Assert.True(SaveGame.Load());
            Assert.Equal(saved, Describe(Game.State));
            // The pose travels beside the state, read from LoadedPosition and LoadedYaw rather
            // than from GameState.
            Assert.Equal((new Vector3(1f, 2f, 3f), 40f), (SaveGame.LoadedPosition, SaveGame.LoadedYaw));
        }

        [Fact]
        public void AutoSaveWritesNowAndThenButNotWhileSuppressedOrWhileTheEndingIsBusy()
        {
            Play.NewGame();
            SaveGame.Suppressed = true;
            // A minute's wait writes nothing while saves are suppressed, and writes one once they
            // are not.
            Commands.Wait(61f);
            Assert.False(SaveGame.Exists);
            SaveGame.Suppressed = false;
            Commands.Wait(61f);
            Assert.True(SaveGame.Exists);
            Commands.Press("P");
            Assert.True(Commands.Click("Jouer la fin"));
            Assert.True(EndingDirector.Busy);
            // Drops the saves so far: the autosave's and the one the debug action writes first.
            SaveGame.Delete();
            Commands.Click("Sauvegarder maintenant");
            // While the ending is busy, saving is refused with a message on screen and no file is
            // written.
            Assert.Contains("La fin ne s'enregistre pas en cours de route.", Commands.Screen());
            Assert.False(SaveGame.Exists);
            Commands.Click("Après la fin");
            // Once past the ending, saving succeeds again.
            Assert.True(Play.Find<AutoSave>().SaveNow());
            Play.Clean();
        }

        /// <summary>
        /// Renders a value as text so two states compare by content: strings and primitives as
        /// invariant-culture text, anything enumerable as a bracketed list, any other object as its
        /// public fields, recursively. The string check comes first since a string is itself
        /// enumerable and would otherwise become a list of characters. Properties are not read,
        /// only fields.
        /// </summary>
        private static string Describe(object value)
        {
            if (value is null or string || value.GetType().IsPrimitive) return Convert.ToString(value, CultureInfo.InvariantCulture);
            if (value is IEnumerable items) return "[" + string.Join(",", items.Cast<object>().Select(Describe)) + "]";
            return "{" + string.Join(",", value.GetType().GetFields().Select(f => f.Name + "=" + Describe(f.GetValue(value)))) + "}";
        }
    }
}
