/*
 * Faults seen in play, each from the start: the crew's pace, the scarab and meteor waits and the
 * detector under their research; the sand a sample reads at a hole's rim; the reset's fade; the
 * crater of a falling meteor; the orders the debug panel finishes.
 */
using System.Linq;
using UnityEngine;
using VideUnDesert.Audio;
using VideUnDesert.Core;
using VideUnDesert.DebugTools;
using VideUnDesert.Gameplay;
using VideUnDesert.Host;
using VideUnDesert.Progression;
using Xunit;

namespace VideUnDesert.Tests
{
    public class FaultTests
    {
        /// <summary>
        /// The tests read bonuses immediately after changing research, so Bonus.Invalidate is
        /// called once all the nodes have been added.
        /// </summary>
        private static void Research(params string[] nodes)
        {
            foreach (string node in nodes) Game.State.research.Add(node);
            Bonus.Invalidate();
        }

        [Fact]
        public void CantineSpeedsTheCrewAndItsAutomaticRate()
        {
            Play.NewGame();
            GameState state = Game.State;
            Play.Menu("Embaucher un ouvrier");
            Commands.Wait(1f);
            // The rate and the volume dug in 2 seconds are taken one second after hiring, as a
            // baseline before the research.
            double auto = Economy.AutoLitersPerMinute, removed = state.removedVolume;
            Commands.Wait(2f);
            double dug = state.removedVolume - removed;
            Research("cantine");
            removed = state.removedVolume;
            Commands.Wait(2f);
            // The Cantine multiplies the automatic rate by 1.2, and the digging measured over the
            // same 2 seconds must grow by between 1.18 and 1.22 times.
            Assert.Equal(auto * 1.2, Economy.AutoLitersPerMinute, 3);
            Assert.InRange(state.removedVolume - removed, dug * 1.18, dug * 1.22);
            Play.Clean();
        }

        [Fact]
        public void BaitAndMagnetShortenTheScarabAndMeteorWaits()
        {
            Play.NewGame();
            GameState state = Game.State;
            EventsConfig events = Game.Config.events;
            Play.Menu("Marcel au niveau 5");
            Research("appat", "aimant");
            // Each wait is the first draw of the frame, cut by the bonus's 1.3.
            (state.scarabTimer, state.meteorTimer) = (0f, 1000f);
            // Seeding 5 twice lets the test draw the same first value the game will draw in its
            // zero-length step.
            Random.InitState(5);
            float draw = Random.Range(events.scarabMin, events.scarabMax);
            Random.InitState(5);
            Commands.Wait(0f);
            Assert.Equal(draw / 1.3f, state.scarabTimer, 3);
            (state.scarabTimer, state.meteorTimer) = (1000f, 0f);
            Random.InitState(5);
            draw = Random.Range(events.meteorMin, events.meteorMax);
            Random.InitState(5);
            Commands.Wait(0f);
            Assert.Equal(draw / 1.3f, state.meteorTimer, 3);
            Play.Clean();
        }

        [Fact]
        public void DetectorSingsNearAFindNotYetTakenOnceOwned()
        {
            Play.NewGame();
            bool Sings() => AudioManager.Instance.GetComponentsInChildren<AudioSource>()
                .Any(a => a.isPlaying && a.volume > 0f && a.clip.name == "detecteur_1");
            // A capsule lies 17 m from the start.
            Commands.Wait(0.3f);
            // Before any research the detector stays silent, even near the capsule.
            Assert.False(Sings());
            Play.Menu("Toute la recherche");
            Commands.Wait(0.3f);
            Assert.True(Sings());
            // Far from any find, the detector stops again.
            DebugActions.Teleport(new Vector3(-70f, 0f, -70f));
            Commands.Wait(0.3f);
            Assert.False(Sings());
            Play.Clean();
        }

        [Fact]
        public void SandASampleReadsAtAHolesRimCanBeTaken()
        {
            Play.NewGame();
            SandField field = SandField.Instance;
            // A hundred removals at the same spot dig a deep hole; the scan then covers an 8 m
            // square around it in 5 cm steps.
            for (int i = 0; i < 100; i++) field.Remove(new Vector3(0f, 0f, -20f), 3f, 5f);
            for (float x = -4f; x < 4f; x += 0.05f)
            {
                for (float z = -24f; z < -16f; z += 0.05f)
                {
                    Vector3 aim = new Vector3(x, 0f, z);
                    // Any point that samples more than 0.0005 of sand must give up some sand to a
                    // small removal; the aim point is the failure message.
                    if (field.SampleSand(aim) > 0.0005f) Assert.True(field.Remove(aim, 0.45f, 0.00019f) > 0f, aim.ToString());
                }
            }
            Play.Clean();
        }

        [Fact]
        public void ResetStartsAfreshWhileTheEmpireAndTheCrewRun()
        {
            Play.NewGame();
            Play.Menu("Recevoir l'industrie", "Construire un empire", "Embaucher un ouvrier", "Embaucher un ouvrier");
            Commands.Wait(1f);
            Commands.Press("P");
            Commands.Click("Recommencer à zéro");
            Commands.Click("Sûr ? Cliquer encore");
            Commands.Wait(1f);
            // After the reset, the money and the remaining grains are back to a new game's values
            // while the crew and empire had been running.
            Assert.Contains("0 sous", Commands.Screen());
            Assert.Contains(NumberFormat.Full(8e12) + " grains restants", Commands.Screen());
            Play.Clean();
        }

        [Fact]
        public void CraterIsKnownFromTheMeteorsAnnouncement()
        {
            Play.NewGame();
            // While the meteor is still falling, the crater shortcut gives a wait note; 5.1
            // seconds later it reaches the rim.
            Assert.Equal("Elle tombe encore : patienter cinq secondes.", Play.Menu("Faire tomber une météorite", "Aller au cratère"));
            Commands.Wait(5.1f);
            Assert.StartsWith("Au bord du cratère", Play.Menu("Aller au cratère"));
            Play.Clean();
        }

        [Fact]
        public void EveryOrderTheDebugPanelFinishesCompletes()
        {
            Play.NewGame();
            GameState state = Game.State;
            Play.Menu("Niveau de Marcel + 1");
            // 80 L sold, then an order for 8.8 L more: 80 - (80 - 8.8) falls short of 8.8.
            state.soldGrains = 80d * Game.Config.GrainsPerLiter;
            var order = new OrderState { kind = (int)OrderKind.Sell, target = 8.8, start = 80d };
            state.orders.Add(order);
            // The note counts exactly one finished order, and the order itself is marked done.
            Assert.Equal("1 commande terminée : un tampon chacune.", Play.Menu("Terminer les commandes"));
            Assert.True(order.done);
            Play.Clean();
        }
    }
}
