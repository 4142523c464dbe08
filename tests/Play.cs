/*
 * Starts the game for a test the way a player starts it: the start's three scenes registered, a
 * fresh data folder, the engine booted on the Boot scene, then the main menu's buttons. Tests run
 * one at a time, since the engine and the game keep their state in statics.
 */
using System;
using System.IO;
using UnityEngine;
using VideUnDesert.Core;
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

        /// <summary>Nothing the game ran logged an error or threw.</summary>
        public static void Clean()
        {
            Assert.Empty(Engine.Errors);
        }
    }
}
