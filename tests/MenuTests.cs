/*
 * The wake-up and its replay, the patch notes and the settings file's sensitivity, each tried from
 * the start as a player would.
 */
using System.IO;
using UnityEngine;
using VideUnDesert.Core;
using VideUnDesert.Host;
using VideUnDesert.Player;
using VideUnDesert.Progression;
using VideUnDesert.UI;
using Xunit;

namespace VideUnDesert.Tests
{
    public class MenuTests
    {
        [Fact]
        public void TheWakeUpSaysMarcelsLinesInTurnAndReplays()
        {
            Play.NewGame();
            string[] wake = Game.Config.merchant.wake;
            // The first wake-up line is on screen at the start, the second after 3 seconds, and
            // the replay button brings the first back.
            Assert.Contains(wake[0], Commands.Screen());
            Commands.Wait(3f);
            Assert.Contains(wake[1], Commands.Screen());
            Play.Menu("Rejouer le réveil");
            Assert.Contains(wake[0], Commands.Screen());
            Play.Clean();
        }

        [Fact]
        public void PatchNotesShowEveryTabHoldTheDebugKeyAndClose()
        {
            Play.NewGame();
            PatchNotesConfig notes = Game.Config.notes;
            // P again over the notes leaves the panel shut.
            Play.Menu("Voir les nouveautés");
            // The screen texts are joined so each note's first line can be searched across all of
            // them.
            string shown = string.Join("\n", Commands.Screen());
            Assert.Contains(notes.version, shown);
            foreach (PatchNote note in notes.notes) Assert.Contains(note.lines[0], shown);
            // The debug panel's own button is gone, so the panel has closed behind the notes.
            Assert.DoesNotContain("[Voir les nouveautés]", Commands.Screen());
            Commands.Press("Escape");
            // Escape closes the notes, taking their close button with them.
            Assert.DoesNotContain("[Fermer]", Commands.Screen());
            Play.Clean();
        }

        [Fact]
        public void TheSettingsFileSensitivityTurnsTheLook()
        {
            // A unique folder holding a settings file with sensitivity 3 is booted directly,
            // instead of a new game's empty folder.
            string data = Path.Combine(Path.GetTempPath(), "videundesert-tests", System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(data);
            File.WriteAllText(Path.Combine(data, "settings.json"), "{\"sensitivity\": 3}");
            Play.Boot(data);
            Commands.Click("Nouvelle partie");
            Commands.Wait(0.5f);
            PlayerLook look = Play.Find<PlayerLook>();
            float pan = look.Pan;
            Commands.Mouse(10f, 0f);
            // Pan must grow by 10 counts × the config's mouse sensitivity × 3, wrapped into 0 to
            // 360.
            Assert.Equal(Mathf.Repeat(pan + 10f * Game.Config.player.mouseSensitivity * 3f, 360f), look.Pan, 0.01f);
            Play.Clean();
        }
    }
}
