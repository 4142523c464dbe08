/*
 * Starts the game for a test the way a player starts it: the start's three scenes registered, a
 * fresh data folder, the engine booted on the Boot scene, then the main menu's buttons; and the
 * steps tests share: the debug panel's buttons, E at Marcel, grains in liters. Tests run one at a
 * time, since the engine and the game keep their state in statics.
 */
using System;
using System.IO;
using UnityEngine;
using VideUnDesert.Core;
using VideUnDesert.DebugTools;
using VideUnDesert.Host;
using VideUnDesert.Progression;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VideUnDesert.Tests
{
    public static class Play
    {
        static Play()
        {
            Scenes.Register();
        }

        /// <summary>The game booted to its main menu, with an empty data folder of its own.</summary>
        public static string Boot(string data = null)
        {
            data ??= Path.Combine(Path.GetTempPath(), "videundesert-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(data);
            Environment.SetEnvironmentVariable("VIDEUNDESERT_DATA", data);
            Engine.Reset();
            Engine.Boot(SceneNames.Boot);
            Engine.Run(0.2f);
            return data;
        }

        /// <summary>"Nouvelle partie" clicked from the main menu, the Game scene running.</summary>
        public static string NewGame()
        {
            string data = Boot();
            Assert.True(Commands.Click("Nouvelle partie"));
            Engine.Run(0.5f);
            Assert.Equal(SceneNames.Game, UnityEngine.SceneManagement.SceneManager.LoadedScene);
            return data;
        }

        /// <summary>A new game's state, the menu still shown: the rules without the Game scene.</summary>
        public static GameState Fresh()
        {
            Boot();
            Game.NewGame();
            return Game.State;
        }

        public static T Find<T>() where T : UnityEngine.Object
        {
            return UnityEngine.Object.FindAnyObjectByType<T>();
        }

        public static double Liters(double grains) => grains / Game.Config.GrainsPerLiter;

        /// <summary>Buttons of the debug panel clicked in turn, the panel closed again; the last one's note.</summary>
        public static string Menu(params string[] buttons)
        {
            Commands.Press("P");
            foreach (string button in buttons) Assert.True(Commands.Click(button), button);
            string note = Find<DebugMenu>().LastNote;
            Commands.Press("P");
            return note;
        }

        /// <summary>E at Marcel's counter.</summary>
        public static void AtMarcel()
        {
            DebugActions.TeleportToMerchant();
            Commands.Press("E");
        }

        /// <summary>Nothing the game ran logged an error or threw.</summary>
        public static void Clean()
        {
            Assert.Empty(Engine.Errors);
        }
    }
}
