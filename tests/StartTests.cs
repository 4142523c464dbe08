/*
 * The start as a player uses it: the menu's buttons, a new game's fade into its scene, the launch
 * capture and quitting.
 */
using System.Diagnostics;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using VideUnDesert.Core;
using VideUnDesert.Host;
using VideUnDesert.UI;
using Xunit;

namespace VideUnDesert.Tests
{
    public class StartTests
    {
        /// <summary>
        /// The click starts a fade rather than loading at once. The menu scene stays loaded while
        /// the fade exists. After 0.6 s the game scene is in place, the fade is gone and the grain
        /// count is shown.
        /// </summary>
        [Fact]
        public void MenuShowsItsButtonsAndNewGameFadesIntoTheGameScene()
        {
            Play.Boot();
            Assert.Equal(new[] { "Vide un désert", "[Nouvelle partie]", "[Quitter]" }, Commands.Screen());
            Assert.True(Commands.Click("Nouvelle partie"));
            Assert.Equal(SceneNames.MainMenu, SceneManager.LoadedScene);
            Assert.NotNull(Play.Find<ScreenFade>());
            Commands.Wait(0.6f);
            Assert.Equal(SceneNames.Game, SceneManager.LoadedScene);
            Assert.Null(Play.Find<ScreenFade>());
            Assert.Contains(Commands.Screen(), line => line.EndsWith(" grains restants"));
            Play.Clean();
        }

        [Fact]
        public void QuitButtonEndsTheProgram()
        {
            Play.Boot();
            Assert.True(Commands.Click("Quitter"));
            Assert.True(Engine.QuitRequested);
        }

        [Fact]
        public void CaptureWritesTheMenuPictureAndQuits()
        {
            // A fresh folder name per run keeps one run's picture from satisfying another.
            string folder = Path.Combine(Path.GetTempPath(), "videundesert-capture-" + System.Guid.NewGuid().ToString("N"));
            string host = Path.Combine(System.AppContext.BaseDirectory, "VideUnDesert.dll");
            // Runs the built host as a child process with -capture and the folder. Its data goes
            // to a separate folder through the environment, and stdin is closed at once.
            var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true };
            start.ArgumentList.Add(host);
            start.ArgumentList.Add("-capture");
            start.ArgumentList.Add(folder);
            start.Environment["VIDEUNDESERT_DATA"] = folder + "-data";
            using Process process = Process.Start(start);
            process.StandardInput.Close();
            // The process gets up to 60 s to exit, then the menu picture must exist.
            Assert.True(process.WaitForExit(60000));
            Assert.True(File.Exists(Path.Combine(folder, "menu.png")));
        }
    }
}
