/*
 * Saving and continuing as a player does it, the level resets of the debug menu, then the save's
 * round trip of every GameState field and collection, and the saves it refuses.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using VideUnDesert.Gameplay;
using VideUnDesert.Host;
using VideUnDesert.Player;
using VideUnDesert.Progression;
using Xunit;

namespace VideUnDesert.Tests
{
    public class SaveTests
    {
        [Fact]
        public void ContinueBringsBackTheStateTheSandAndThePoseAndNewGameStartsAfresh()
        {
            string data = Play.NewGame();
            Commands.Mouse(200f, 0f);
            Commands.Hold("S", 1f);
            Commands.Wait(1f);
            Commands.Press("P");
            Commands.Click("+ 10 000 sous");
            Commands.Click("Vider 2 % du désert");
            Assert.True(Commands.Click("Sauvegarder maintenant"));
            Assert.Contains("Partie sauvegardée.", Commands.Screen());
            PlayerLook look = Play.Find<PlayerLook>();
            Vector3 at = look.transform.position;
            float pan = look.Pan;
            double volume = SandField.Instance.LiveVolume;

            Play.Boot(data);
            Assert.True(Commands.Click("Continuer"));
            Commands.Wait(0.5f);
            look = Play.Find<PlayerLook>();
            Assert.Equal(10000d, Game.State.money);
            Assert.Equal(volume, SandField.Instance.LiveVolume, volume * 1e-5);
            Assert.True(Vector3.Distance(at, look.transform.position) < 0.01f);
            Assert.Equal(pan, look.Pan, 0.01f);

            Play.Boot(data);
            Assert.True(Commands.Click("Nouvelle partie"));
            Commands.Wait(0.5f);
            Assert.Equal(0d, Game.State.money);
            Assert.Equal(Game.Config.sandField.targetVolume, SandField.Instance.LiveVolume, 1d);
            Play.Clean();
        }

        [Theory]
        [InlineData("Remettre tout le sable", 10000d)]
        [InlineData("Recommencer à zéro", 0d)]
        public void ResetsReloadAFullDesertAndSavingWorksAgain(string button, double money)
        {
            Play.NewGame();
            Commands.Press("P");
            Commands.Click("+ 10 000 sous");
            Commands.Click("Vider 2 % du désert");
            Commands.Click("Sauvegarder maintenant");
            Assert.True(Commands.Click(button));
            Assert.True(Commands.Click(button));
            Commands.Wait(1f);
            Assert.Equal(money, Game.State.money);
            Assert.Equal(Game.Config.sandField.targetVolume, SandField.Instance.LiveVolume, 1d);
            Assert.False(SaveGame.Exists);
            Assert.True(Play.Find<AutoSave>().SaveNow());
            Play.Clean();
        }

        [Fact]
        public void EveryFieldAndCollectionOfTheStateMakesTheRoundTrip()
        {
            Play.Boot();
            GameState saved = (GameState)Filled(Game.State, 0);
            Assert.True(SaveGame.Save(new Vector3(1f, 2f, 3f), 40f));
            Game.NewGame();
            Assert.True(SaveGame.Load());
            Assert.NotSame(saved, Game.State);
            Assert.Equal(Describe(saved), Describe(Game.State));
            Assert.True(SaveGame.HasLoadedPlayer);
            Assert.Equal(new Vector3(1f, 2f, 3f), SaveGame.LoadedPosition);
            Assert.Equal(40f, SaveGame.LoadedYaw);
        }

        [Fact]
        public void AutoSaveWritesNowAndThenButNotWhileSuppressedOrWhileTheEndingIsBusy()
        {
            string data = Play.NewGame();
            SaveGame.Suppressed = true;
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
            Assert.Contains("La fin ne s'enregistre pas en cours de route.", Commands.Screen());
            Play.Boot(data);
            Assert.DoesNotContain("[Continuer]", Commands.Screen());
        }

        // Every public field set to a value of its type unlike the defaults; collections get one item.
        private static object Filled(object target, int seed)
        {
            foreach (FieldInfo field in target.GetType().GetFields())
            {
                seed++;
                if (!field.IsInitOnly)
                {
                    field.SetValue(target, Value(field.FieldType, seed));
                    continue;
                }
                Type item = field.FieldType.GetGenericArguments()[0];
                field.FieldType.GetMethod("Add").Invoke(field.GetValue(target), new[] { Value(item, seed) });
            }
            return target;
        }

        private static object Value(Type type, int seed)
        {
            if (type == typeof(double)) return seed + 0.5d;
            if (type == typeof(float)) return seed + 0.25f;
            if (type == typeof(int)) return seed + 2;
            if (type == typeof(bool)) return true;
            if (type == typeof(string)) return "v" + seed;
            return Filled(Activator.CreateInstance(type), seed);
        }

        private static string Describe(object value)
        {
            if (value is string || value.GetType().IsPrimitive) return Convert.ToString(value, CultureInfo.InvariantCulture);
            if (value is IEnumerable items) return "[" + string.Join(",", items.Cast<object>().Select(Describe)) + "]";
            return "{" + string.Join(",", value.GetType().GetFields().Select(f => f.Name + "=" + Describe(f.GetValue(value)))) + "}";
        }
    }
}
