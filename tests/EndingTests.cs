/*
 * The ending as a player reaches it: the broom's announcements, its purchase in the shop and its
 * grand sweep, the sequence of beats with its lines, voices and hints, the receipt, the stage it
 * leaves, replay and rewind, and the day after with its clock, HUD, sounds and greetings; then the
 * sequencer's branches and the receipt's lines.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using VideUnDesert.Audio;
using VideUnDesert.Core;
using VideUnDesert.DebugTools;
using VideUnDesert.Gameplay;
using VideUnDesert.Host;
using VideUnDesert.Progression;
using VideUnDesert.UI;
using Xunit;

namespace VideUnDesert.Tests
{
    public class EndingTests
    {
        /// <summary>
        /// Shorthand for the ending section of the loaded game config, which every test compares
        /// its screen text and timings against.
        /// </summary>
        private static EndingConfig Config => Game.Config.ending;
        private static EndingDirector Director => EndingDirector.Instance;
        /// <summary>
        /// Formats a grain count the way the receipt does, so expected receipt lines can be built
        /// from plain numbers.
        /// </summary>
        private static string N(double grains) => NumberFormat.Full(grains);

        /// <summary>The looping sound of a cue, playing and audible.</summary>
        private static bool Looping(string cue)
        {
            // Only sources named "Boucle " plus the cue count, and a volume of 0.001 or less
            // counts as silent, so a loop that has faded out reads as not looping.
            return AudioManager.Instance.GetComponentsInChildren<AudioSource>()
                .Any(s => s.name == "Boucle " + cue && s.isPlaying && s.volume > 0.001f);
        }

        [Fact]
        public void BroomIsAnnouncedBoughtInTheShopSweepsTheDesertPaysWhatItBanksAndStopsTheSiteOnOneGrain()
        {
            Play.NewGame();
            // The 95 % shortcut is enough to unlock the broom: its toast and Marcel's line are
            // checked right away, before any purchase.
            Play.Menu("Presque fini (95 %)");
            SpeechBubble bubble = Play.Find<SpeechBubble>();
            Assert.Contains(Config.broomUnlockToast, Commands.Screen());
            Assert.Equal(Config.broomUnlockLine, bubble.Line);
            // Exactly the broom's price is granted, so the click on "Le balai" can succeed.
            DebugActions.AddMoney(Config.broom.price);
            Play.AtMarcel();
            Assert.True(Commands.Click("Le balai"));
            Assert.Equal(Config.broomBoughtLine, bubble.Line);
            Commands.Press("Escape");
            Commands.Wait(5f);
            Assert.Contains(Config.broomHint, Commands.Screen());
            double money = Game.State.money;
            // These are the grains the sweep should pay for, keeping one grain in the desert for
            // the ending. With a total of 8e12 and nothing sold, that is 8e12 - 1.
            double unsold = Game.Config.economy.totalGrains - 1d - Game.State.soldGrains;
            double sand = SandField.Instance.LiveVolume;

            // Holding the click half a second past the configured hold time starts the grand
            // sweep.
            Commands.Hold("Clic", Config.sweepHoldSeconds + 0.5f);
            Assert.True(GrandSweep.Running);
            Commands.Wait(2.5f);
            // Part way through, the sand has dropped below 90 % of its start but is not gone, and
            // the money has risen by between 1 and unsold - 1. The sweep therefore pays while it
            // runs rather than in one lump at the end.
            Assert.InRange(SandField.Instance.LiveVolume, 0.001, sand * 0.9);
            Assert.InRange(Game.State.money, money + 1d, money + unsold - 1d);
            Assert.Equal(EndingState.Playing, EndingState.Stage);

            // The remaining sweep time brings it to its end, which must leave exactly one grain, a
            // frozen site and every unsold grain paid and recorded as broom grains.
            Commands.Wait(Config.sweepSeconds);
            Assert.False(GrandSweep.Running);
            Assert.Equal(EndingState.OneGrain, EndingState.Stage);
            Assert.True(SiteFreeze.Frozen);
            Assert.Equal(0d, SandField.Instance.LiveVolume);
            Assert.Equal(1d, Game.RemainingGrains);
            Assert.Equal(money + unsold, Game.State.money, 0);
            Assert.Equal(unsold, Game.State.broomGrains);
            // The one-grain text and the wait objective appear together on screen, joined by a
            // single space.
            Assert.Contains($"{Config.oneGrainText} {Config.waitObjective}", Commands.Screen());
            Assert.Contains(Config.stopToast, Commands.Screen());
            Play.Clean();
        }

        [Fact]
        public void BroomUnlocksOnALowFieldAndSweepNowStrikesFromAnyTool()
        {
            Play.NewGame();
            // On a new game the debug sweep refuses with this note; clearing the field is what
            // unlocks the broom.
            Assert.Equal("Impossible pour l'instant.", DebugActions.SweepNow());
            SandField.Instance.Clear();
            Assert.True(EndingState.BroomUnlocked);
            Assert.True(Game.EmptiedRatio < Config.sweepRatio);
            Assert.Equal("Le grand coup de balai est parti.", DebugActions.SweepNow());
            Commands.Wait(1f);
            Assert.True(GrandSweep.Running);
            Play.Clean();
        }

        [Fact]
        public void MarcelStartsTheEndingAndItsBeatsSpeakAndPromptInOrderUpToTheSeenStage()
        {
            Play.NewGame();
            Play.Menu("Un grain restant");
            Play.AtMarcel();
            Assert.True(Director.Running);
            Assert.Contains(Config.skipHint, Commands.Screen());
            SpeechBubble bubble = Play.Find<SpeechBubble>();
            AudioSource voice = AudioManager.Instance.GetComponentsInChildren<AudioSource>().First(s => s.name == "Parole");
            var beats = new List<string>();
            var voices = new List<string>();
            var lines = new HashSet<string>();
            double money = Game.State.money;
            // The walk is capped at 20000 frames so a stuck sequence fails the assertions instead
            // of hanging. Each frame records beat changes, voice clip changes and any visible
            // line.
            for (int frame = 0; frame < 20000 && Director.Running; frame++)
            {
                // A beat is appended only when it differs from the last one recorded, so the list
                // is the order of beats, each one counted once per stretch.
                if (beats.LastOrDefault() != Director.Beat) beats.Add(Director.Beat);
                if (voice.clip != null && voices.LastOrDefault() != voice.clip.name) voices.Add(voice.clip.name);
                if (bubble.Visible) lines.Add(bubble.Line);
                // After the first half second of a beat, gameplay input is enabled only during the
                // Grain and Nuit beats, and the HUD is fully hidden throughout.
                if (Director.BeatClock > 0.5f)
                {
                    Assert.Equal(Director.Beat == EndingConfig.Grain || Director.Beat == EndingConfig.Nuit, Director.Input.GameplayEnabled);
                    Assert.Equal(0f, Director.HudAlpha);
                }
                // The grain is still there up to and including the Grain beat, and gone in every
                // beat after it.
                Assert.Equal(Config.BeatIndex(Director.Beat) > Config.BeatIndex(EndingConfig.Grain) ? 0d : 1d, Game.RemainingGrains);
                // A shown prompt must appear under the beat's objective as "E : " plus its text;
                // pressing E answers it, and otherwise the engine steps one frame.
                if (Director.PromptShown)
                {
                    Assert.Contains($"{Config.Beat(Director.Beat).objective}\nE : {Director.PromptText}", Commands.Screen());
                    Commands.Press("E");
                }
                else Engine.Step();
            }
            Assert.Equal(Config.beats.Select(b => b.id), beats);
            // Voice clips play in config order, each line's cue with the suffix "_1".
            Assert.Equal(Config.beats.SelectMany(b => b.lines).Select(l => l.cue + "_1"), voices);
            // Assert.Subset here checks that every configured line was shown at some point; the
            // wake-up lines must never appear.
            Assert.Subset(lines, Config.beats.SelectMany(b => b.lines).Select(l => l.text).ToHashSet());
            Assert.DoesNotContain(lines, Game.Config.merchant.wake.Contains);
            Assert.Equal(EndingState.Seen, EndingState.Stage);
            Assert.False(Play.Find<ShopPanel>().IsOpen);
            // Taking the last grain pays lastGrainSous exactly once over the whole ending.
            Assert.Equal(money + Config.lastGrainSous, Game.State.money);
            Assert.True(Director.Input.GameplayEnabled);
            Play.Clean();
        }

        [Fact]
        public void NextSceneAndHoldingSpaceEachSkipABeat()
        {
            Play.NewGame();
            Play.Menu("Jouer la fin");
            Assert.Equal(EndingConfig.Compte, Director.Beat);
            // The next-scene button moves from "compte" to the second scene, and its note says so.
            Assert.StartsWith("Scène « compte » passée (2 sur", Play.Menu("Scène suivante"));
            Assert.Equal(EndingConfig.MarcelWalk, Director.Beat);
            // Holding Space for half the skip time leaves the beat where it is; holding it just
            // past the full time skips one beat.
            Commands.Hold("Space", Config.skipHoldSeconds * 0.5f);
            Assert.Equal(EndingConfig.MarcelWalk, Director.Beat);
            Commands.Hold("Space", Config.skipHoldSeconds + 0.1f);
            Assert.Equal(EndingConfig.Aveu, Director.Beat);
            Play.Clean();
        }

        [Fact]
        public void SeeTheReceiptPrintsItLineByLineThenTheEndingIsSeen()
        {
            Play.NewGame();
            Assert.Equal(Config.receiptCheatText, Play.Menu("Voir le reçu"));
            Assert.Equal(EndingConfig.Recu, Director.Beat);
            Assert.Equal(0d, Game.RemainingGrains);
            ReceiptPanel receipt = Director.Receipt;
            // After the black screen, the paper's entrance and one more second, the receipt is
            // part printed: at least one line, but not all of them.
            Commands.Wait(Config.after.blackBefore + Config.after.paperIn + 1f);
            Assert.InRange(receipt.Printed, 1, receipt.Lines - 1);
            // A single on-screen text carries both the house line and the title, so the receipt is
            // one block rather than separate labels.
            Assert.Contains(Config.receiptTitle, Commands.Screen().Single(t => t.Contains(Config.receiptHouse)));
            Commands.Wait(8f);
            Assert.True(receipt.Complete);
            // Once printing is complete, that block matches the transcript exactly.
            Assert.Equal(receipt.Transcript, Commands.Screen().Single(t => t.StartsWith(Config.receiptTitle + "\n")));
            // Clicking the receipt prompt moves to the wake-up beat, and 30 seconds later the
            // sequence has ended, with the receipt hidden and the ending marked as seen.
            Assert.True(Commands.Click(Config.receiptPrompt));
            Assert.Equal(EndingConfig.Reveil, Director.Beat);
            Commands.Wait(30f);
            Assert.False(Director.Running);
            Assert.False(receipt.Shown);
            Assert.Equal(EndingState.Seen, EndingState.Stage);
            Play.Clean();
        }

        [Fact]
        public void ReplayLooksAsBeforeTheGrainLeavesTheGameAsItWasAndRewindGoesBackBeforeTheStop()
        {
            Play.NewGame();
            // Replay is refused until the ending has been seen.
            Assert.StartsWith("La fin n'a pas encore été vue", Play.Menu("Revoir la fin"));
            Play.Menu("Après la fin");
            Assert.Equal(EndingState.Seen, EndingState.Stage);
            Assert.Equal(0d, Game.RemainingGrains);
            Assert.StartsWith(Config.replayNote, Play.Menu("Revoir la fin"));
            GameState state = Game.State;
            // These fields are snapshotted so the test can check that a full replay leaves the
            // saved game exactly as it found it.
            var before = (state.money, state.soldGrains, state.removedVolume, state.endClock, state.endSeconds, state.endingStage);
            Assert.True(Director.Replaying);
            HudClock clock = Play.Find<HudClock>();
            Commands.Wait(1f);
            // During a replay the skip hint and the quit hint are shown stacked, the clock is
            // hidden and no music plays.
            Assert.Contains($"{Config.skipHint}\n{Config.replayQuitHint}", Commands.Screen());
            Assert.False(clock.Visible);
            Assert.Null(AudioManager.MusicId);
            Commands.Wait(20f);
            Assert.Contains(Config.replayQuitHint, Commands.Screen());
            // The replay shows one grain left, even though the state holds none, until the Heure
            // beat, where the clock returns and the shown count drops to 0.
            Assert.Equal(1d, EndingState.ShownRemaining);
            Director.JumpTo(EndingConfig.Heure);
            Assert.True(clock.Visible);
            Assert.Equal(0d, EndingState.ShownRemaining);
            Director.FinishAll();
            Assert.Equal(before, (state.money, state.soldGrains, state.removedVolume, state.endClock, state.endSeconds, state.endingStage));

            Play.Menu("Revoir la fin");
            Commands.Wait(1f);
            // Escape ends a replay early and gives the clock back.
            Commands.Press("Escape");
            Assert.False(Director.Running);
            Assert.True(clock.Visible);

            // Rewinding returns to normal play with the site unfrozen and the clock stopped at 13
            // h 40, one minute before the after-ending clock starts.
            Play.Menu("Revenir avant la fin");
            Assert.Equal(EndingState.Playing, EndingState.Stage);
            Assert.False(SiteFreeze.Frozen);
            Assert.Equal("13 h 40", Config.Clock(DayCycle.Instance.Hour));
            Assert.False(DayCycle.Instance.Flowing);
            Play.Clean();
        }

        [Fact]
        public void TheDayAfterFlowsFrom1341WithItsClockHudMusicNightTideGreetingsAndSpace()
        {
            Play.NewGame();
            HudClock clock = Play.Find<HudClock>();
            // The clock is hidden until the ending is over.
            Assert.False(clock.Visible);
            Play.Menu("Après la fin");
            Assert.Equal("13 h 41", clock.Text);
            Assert.Contains("13 h 41", Commands.Screen());
            Commands.Wait(3f);
            // After 3 seconds the time has moved on from 13 h 41 while still reading as some
            // minute of 13 h 40 to 13 h 49.
            Assert.StartsWith("13 h 4", clock.Text);
            Assert.NotEqual("13 h 41", clock.Text);
            Assert.Equal(Config.afterMusic, AudioManager.MusicId);
            Assert.True(Looping(Config.world.tideCue));
            Assert.False(Looping(Config.world.nightCue));

            var status = new HashSet<string>();
            // The HUD status line is sampled four times, 8 seconds apart, to catch each of its
            // rotating messages.
            for (int turn = 0; turn < 4; turn++, Commands.Wait(8f)) status.Add(Play.Find<HudController>().StatusLine);
            Assert.Contains(Config.afterHud, status);
            // One of the messages is the configured time message, with its duration token replaced
            // by the formatted work time.
            Assert.Contains(Config.afterHudTime.Replace(Config.durationToken, EndingConfig.Duration(EndingState.WorkSeconds)), status);
            Assert.Contains(status, s => Regex.IsMatch(s, @"^Désert vidé\. Il est \d+ h \d\d\.$"));
            SpeechBubble bubble = Play.Find<SpeechBubble>();
            Play.AtMarcel();
            // In the afternoon, Marcel greets with the day greeting followed by one of the
            // afternoon lines.
            Assert.Contains(bubble.Line, Config.afternoonLines.Select(l => $"{Config.dayGreeting} {l}"));
            Commands.Press("Escape");
            float endClock = Game.State.endClock;
            Commands.Hold("Space", 2f);
            // Holding Space speeds the after-clock, so 2 seconds must add more than 90 % of 2 ×
            // fastFactor.
            Assert.True(Game.State.endClock - endClock > 2f * Config.after.fastFactor * 0.9f);

            float hour = DayCycle.Instance.Hour;
            Assert.StartsWith("Il est ", Play.Menu("Avancer de 3 heures"));
            // The three-hour jump is measured modulo 24, so it still checks correctly if it
            // crosses midnight.
            Assert.InRange(Mathf.Repeat(DayCycle.Instance.Hour - hour, 24f), 2.99f, 3.01f);
            // A second jump reaches night: after 8 seconds the music is gone, the night loop
            // plays, stars show, and Marcel switches to the evening greeting.
            Play.Menu("Avancer de 3 heures");
            Commands.Wait(8f);
            Assert.Null(AudioManager.MusicId);
            Assert.True(Looping(Config.world.nightCue));
            Assert.True(DayCycle.Instance.StarReveal > 0f);
            Commands.Press("E");
            Assert.Contains(bubble.Line, Config.eveningLines.Select(l => $"{Config.eveningGreeting} {l}"));
            Play.Clean();
        }

        [Fact]
        public void SequencerJumpsCancelsFinishesAndWaitsForClosedPanels()
        {
            Play.NewGame();
            Play.Menu("Un grain restant");
            // An unknown beat id is rejected.
            Assert.False(Director.JumpTo("nulle part"));
            Assert.True(Director.Play());
            // Play starts the sequence only when it is not already running.
            Assert.False(Director.Play());
            // Cancelling before the Grain beat leaves the single grain, the one-grain stage and
            // player control as they were.
            Director.Cancel();
            Assert.False(Director.Running);
            Assert.Equal(EndingState.OneGrain, EndingState.Stage);
            Assert.Equal(1d, Game.RemainingGrains);
            Assert.True(Director.Input.GameplayEnabled);

            double money = Game.State.money;
            Assert.True(Director.Play());
            // Jumping to Tournee, which has index 5, passes the Grain beat and pays for the grain.
            // Later cancels, replays and finishes never pay again.
            Assert.True(Director.JumpTo(EndingConfig.Tournee));
            Assert.Equal(5, Director.BeatIndex);
            Assert.Equal(money + Config.lastGrainSous, Game.State.money);
            Director.Cancel();
            Assert.True(Director.Play());
            Director.FinishAll();
            Assert.Equal(EndingState.Seen, EndingState.Stage);
            Assert.Equal(money + Config.lastGrainSous, Game.State.money);

            Play.Menu("Revenir avant la fin", "Un grain restant");
            // While the patch notes panel is open, the sequence refuses to start.
            Play.Find<PatchNotesPanel>().Open();
            Assert.False(Director.Play());
            Play.Clean();
        }

        [Fact]
        public void ReceiptLinesAddUpToTheTotalWithTheConfigLabels()
        {
            Play.NewGame();
            GameState state = Game.State;
            // Each source is set by hand so the receipt's sums can be checked against a total of
            // 8e12.
            state.handGrains = 1234567d;
            state.crewGrains = 5e12;
            state.machineSold = 4e12;
            state.delivered.Add("a");
            state.held.Add("a");
            state.held.Add("b");
            state.ordersDone = 3;
            state.endSeconds = 3725f;
            string[] lines = Director.Receipt.Transcript.Split('\n');
            Assert.Equal(new[] { Config.receiptTitle, Config.receiptHouse }, lines.Take(2));
            Assert.Contains($"{Config.receiptHand} : {N(1234567)}", lines);
            // The crew line is capped at what the total leaves after the other shown lines: 8e12 -
            // 4e12 - 1234567 - 1 = 3999998765432, not the 5e12 stored.
            Assert.Contains($"{Config.receiptCrew} : {N(3999998765432)}", lines);
            Assert.Contains($"{Config.receiptMachine} : {N(4e12)}", lines);
            Assert.Contains($"{Config.receiptOther} : 0", lines);
            Assert.Contains($"{Config.receiptEye} : 1", lines);
            Assert.Contains($"{Config.receiptTotal} : {N(8e12)}", lines);
            // Finds are counted once each across delivered and held, so "a" twice plus "b" gives
            // 2.
            Assert.Contains($"{Config.receiptFinds} : 2 sur {Config.findsTotal}", lines);
            Assert.Contains($"{Config.receiptOrders} : 3", lines);
            // 3725 seconds is 62 minutes and 5 seconds, so it reads 1 h 02 with the seconds
            // dropped.
            Assert.Contains($"{Config.receiptTime} : 1 h 02", lines);
            // The receipt ends with the signature, the thanks, the credits title and then every
            // credit, in that order.
            Assert.Equal(new[] { Config.receiptSignature, Config.thanks, Config.receiptCreditsTitle }.Concat(Config.credits),
                lines.TakeLast(3 + Config.credits.Length));
            // No line is wider than the paper's inner width.
            Assert.True(Director.Receipt.Widest <= Director.Receipt.Inner);
            // Sources short of the total leave the rest to the other line.
            state.crewGrains = state.machineSold = 0d;
            // Here 8e12 - 1234567 - 1 = 8e12 - 1234568 goes to the other line.
            Assert.Contains($"{Config.receiptOther} : {N(8e12 - 1234568)}", Director.Receipt.Transcript.Split('\n'));
            Play.Clean();
        }
    }
}
