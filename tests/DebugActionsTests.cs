/*
 * The debug calls a developer types: the refusals outside the game, the reports in every state of
 * the ending, the captures and their picture files, the moves and gifts, and the trailer rig's
 * frames and camera moves.
 */
using System;
using System.IO;
using System.Linq;
using SkiaSharp;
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
    public class DebugActionsTests
    {
        /// <summary>A picture file's format and size.</summary>
        public static (SKEncodedImageFormat, int, int) Picture(string path)
        {
            using SKCodec codec = SKCodec.Create(path);
            // Only the codec's encoded format and image info are read, which is enough to check
            // the type and size of a capture.
            return (codec.EncodedFormat, codec.Info.Width, codec.Info.Height);
        }

        private static string[] Reports()
        {
            // The six reports come in a fixed order, and the tests depend on it: index 1 is the
            // hour, 4 the receipt and 5 the bubble, and the first four begin with the scene id.
            return new[]
            {
                DebugActions.ActorReport(), DebugActions.HourReport(), DebugActions.NightReport(),
                DebugActions.AfterReport(), DebugActions.ReceiptReport(), DebugActions.BubbleReport()
            };
        }

        [Fact]
        public void OutsideTheGameSceneEveryActionIsUnavailableAndReportsAnswerDuringAndAfterTheEnding()
        {
            // Booting without starting a game leaves the title scene loaded, which is where every
            // action has to refuse.
            Play.Boot();
            Func<string>[] calls =
            {
                DebugActions.BuildEmpire, DebugActions.GoToEmpire, DebugActions.PlacePump, DebugActions.ExposeFindNote,
                DebugActions.GoToFind, DebugActions.Fever, DebugActions.NearlyDone, DebugActions.LeaveOneGrain,
                DebugActions.PlayEnding, DebugActions.NextBeat, DebugActions.AfterEnding, DebugActions.ShowReceipt,
                DebugActions.SkipHours, DebugActions.ReplayEnding, DebugActions.BeforeEnding, DebugActions.ShowNotes
            };
            // Every one of the sixteen actions and six reports must answer with the same refusal
            // text.
            Assert.All(calls.Select(call => call()).Concat(Reports()), r => Assert.Equal("Indisponible ici.", r));
            Commands.Click("Nouvelle partie");
            Commands.Wait(0.5f);
            // Half a second into a new game, the merchant's bubble shows the first of his wake
            // lines.
            Assert.StartsWith("bulle « " + Game.Config.merchant.wake[0], DebugActions.BubbleReport());
            EndingDirector director = EndingDirector.Instance;
            DebugActions.PlayEnding();
            foreach (EndingBeatScript beat in Game.Config.ending.beats)
            {
                // Each beat is given one second to start before its reports are checked, and then
                // NextBeat skips to the following beat.
                Commands.Wait(1f);
                Assert.Equal(beat.id, director.Beat);
                string[] reports = Reports();
                Assert.All(reports.Take(4), r => Assert.StartsWith($"scène={beat.id} ", r));
                // The hour report names the phase that HourPhase computes at that moment.
                Assert.Contains($"phase={DebugActions.HourPhase()} ", reports[1]);
                Assert.Contains("exact=True", reports[4]);
                SpeechBubble bubble = Play.Find<SpeechBubble>();
                // The bubble report follows the bubble's own state: it quotes the shown line when
                // the bubble is visible and says there is none otherwise.
                Assert.StartsWith(bubble.Visible ? $"bulle « {bubble.Line} » pointe=" : "pas de bulle", reports[5]);
                // Each beat's first line must have played its cue with the suffix _1.
                Assert.Contains(beat.lines[0].cue + "_1", DebugActions.RecentSounds());
                DebugActions.NextBeat();
            }
            // Once the last beat has been skipped, the director stops and the game is at stage 2,
            // with no scene and no bubble.
            Assert.False(director.Running);
            Assert.Contains("palier=2 ", DebugActions.AfterReport());
            Assert.Contains("scène=- ", DebugActions.HourReport());
            Assert.Equal("pas de bulle", DebugActions.BubbleReport());
            Play.Clean();
        }

        [Fact]
        public void CapturesWriteTheirPicturesWhenTheyAreDue()
        {
            string data = Play.NewGame();
            string Shot(string name) => Path.Combine(data, name + ".png");
            Vector3 above = new Vector3(0f, 80f, -40f);
            // AerialShot returns the target path at once, and the file only exists after the next
            // engine step has rendered it.
            Assert.Equal(Shot("air"), DebugActions.AerialShot(Shot("air"), above, Vector3.zero, 50f));
            Engine.Step();
            Assert.Equal((SKEncodedImageFormat.Png, 1920, 1080), Picture(Shot("air")));

            DebugActions.Burst(Path.Combine(data, "b"), 3, 0.5f);
            DebugActions.BurstWithAerial(Path.Combine(data, "c"), 2, 0.5f, above, Vector3.zero, 50f);
            DebugActions.BurstWhen("grain_honneur", 0.5f, Path.Combine(data, "w"), 2, 0.1f);
            DebugActions.ShotAfter(Shot("later"), 1f);
            // After 0.9 s the burst with 0.5 s gaps has taken two shots but not its third, and the
            // shot delayed by 1 s is not written yet.
            Commands.Wait(0.9f);
            Assert.True(DebugActions.BurstRunning);
            Assert.False(File.Exists(Shot("later")));
            Assert.False(File.Exists(Shot("b_3")));
            Commands.Wait(0.3f);
            // At 1.2 s every burst frame is written, and BurstWithAerial has produced each
            // numbered shot together with its aerial twin.
            foreach (string name in new[] { "b_1", "b_2", "b_3", "c_1", "c_air_1", "c_2", "c_air_2", "later" })
            {
                Assert.Equal((SKEncodedImageFormat.Png, 1920, 1080), Picture(Shot(name)));
            }
            // BurstWhen waits for the grain_honneur event, so nothing is captured until the ending
            // reaches its Grain beat.
            Assert.False(File.Exists(Shot("w_1")));
            DebugActions.PlayEnding();
            EndingDirector.Instance.JumpTo(EndingConfig.Grain);
            Commands.Wait(2f);
            Assert.True(File.Exists(Shot("w_2")));
            // The burst is no longer running once all of its requested frames are saved.
            Assert.False(DebugActions.BurstRunning);

            Camera camera = Camera.main;
            Assert.Equal("vue aérienne", DebugActions.AerialView(true, above, Vector3.zero, 50f));
            Commands.Wait(0.5f);
            // After 0.5 s the aerial view has put the camera at the given point with the given
            // field of view.
            Assert.Equal((above, 50f), (camera.transform.position, camera.fieldOfView));
            Assert.Equal("vue du joueur", DebugActions.AerialView(false, above, Vector3.zero, 50f));
            Commands.Wait(0.1f);
            // Returning to the player view restores a field of view of 72, the settings default,
            // and puts the camera 1.62 above the PlayerLook transform, checked to one decimal.
            Assert.Equal(72f, camera.fieldOfView);
            Assert.Equal(Play.Find<PlayerLook>().transform.position.y + 1.62f, camera.transform.position.y, 1);
            Play.Clean();
        }

        [Fact]
        public void MovesAndGiftsActOnThePlayerAndTheState()
        {
            Play.NewGame();
            GameState state = Game.State;
            SandField field = SandField.Instance;
            PlayerLook look = Play.Find<PlayerLook>();
            Vector3 top = DebugActions.HighestSand(30f);
            // HighestSand(30) returns a point that has sand on it (sample ≥ 0.5), and no point
            // sampled every 2 m along its row from -30 to 30 rises above it.
            Assert.True(field.SampleSand(top) >= 0.5f);
            for (float x = -30f; x <= 30f; x += 2f) Assert.True(field.SampleHeight(new Vector3(x, 0f, top.z)) <= top.y);

            DebugActions.Teleport(new Vector3(0f, 0f, -10f));
            Engine.Step();
            DebugActions.LookAtPoint(Camera.main.transform.position + new Vector3(-10f, -10f, 0f));
            // The target lies 10 m toward -x and 10 m lower than the camera, which gives a pan of
            // 270° and a tilt of 45°, so a positive tilt means looking down.
            Assert.Equal(270f, look.Pan, 2);
            Assert.Equal(45f, look.Tilt, 2);
            // The find report reads as a name followed by a whole distance in metres.
            Assert.Matches(@"^.+ à \d+ m$", DebugActions.ExposeFind());

            DebugActions.GiveMachine();
            DebugActions.Drive(true);
            Assert.True(Play.Find<PlayerVehicle>().Driving);
            DebugActions.Drive(false);
            Assert.False(Play.Find<PlayerVehicle>().Driving);

            DebugActions.ShowInterface(false);
            Assert.Empty(Commands.Screen());
            DebugActions.ShowInterface(true);
            Assert.Contains(NumberFormat.Full(0d) + " sous", Commands.Screen());

            // Sell pays 1000 × SousPerGrain for 1000 grains, counts them as sold and leaves none
            // carried.
            Assert.Equal(1000d * Game.SousPerGrain, DebugActions.Sell(1000d));
            Assert.Equal((1000d, 0d), (state.soldGrains, state.carriedGrains));
            Play.Clean();
        }

        [Fact]
        public void TrailerRigRecordsFramesAtItsRateAndMovesTheCamera()
        {
            string folder = Path.Combine(Play.NewGame(), "film");
            Camera camera = Camera.main;
            Assert.Equal("idle", TrailerRig.Stop());
            // A second Record while one is running answers busy and does not restart the first.
            Assert.Equal("recording 10", TrailerRig.Record(folder, 10, 30));
            Assert.Equal("busy", TrailerRig.Record(folder, 10, 30));
            Engine.Step();
            // While recording, the frame step is fixed at 1/30 s, and the status counts frames
            // against the total.
            Assert.Equal(("rec 1/10", 1f / 30f), (TrailerRig.Status, Time.deltaTime));

            Vector3 from = new Vector3(0f, 50f, -50f), to = new Vector3(0f, 20f, -20f);
            Assert.Equal("fly", TrailerRig.Fly(from, to, Vector3.zero, Vector3.zero, 60f, 40f, 0.2f, true));
            // With its last argument true, Fly places the camera at its start point at once.
            Assert.Equal(from, camera.transform.position);
            Commands.Wait(0.3f);
            // By 0.3 s the 0.2 s flight is over, and the camera rests at its end point with the
            // end field of view.
            Assert.Equal((to, 40f), (camera.transform.position, camera.fieldOfView));
            Commands.Wait(0.1f);
            Assert.Equal("done 10", TrailerRig.Status);
            // Once the ten frames are done, the capture frame rate goes back to 0, which lets time
            // flow freely again.
            Assert.Equal(0, Time.captureFramerate);
            // Frames are numbered from f0000, with four digits, and exactly ten JPEG files are
            // written.
            Assert.Equal(Enumerable.Range(0, 10).Select(i => $"f{i:0000}.jpg"), Directory.GetFiles(folder).Select(Path.GetFileName).Order());
            Assert.Equal((SKEncodedImageFormat.Jpeg, 1920, 1080), Picture(Path.Combine(folder, "f0009.jpg")));

            Assert.Equal("orbit", TrailerRig.Orbit(Vector3.zero, 30f, 10f, 0f, 90f, 1f, 50f, 1f));
            Commands.Wait(0.5f);
            Vector3 at = camera.transform.position;
            // Midway through the orbit the camera lies 30 m from the centre horizontally, at a
            // height of 10 m.
            Assert.Equal(30f, new Vector2(at.x, at.z).magnitude, 3);
            Assert.Equal(10f, at.y, 3);
            Assert.Equal("stopped", TrailerRig.Stop());
            Commands.Wait(0.5f);
            // Stop freezes the camera where it was, and it does not move during the next 0.5 s.
            Assert.Equal(at, camera.transform.position);

            PlayerLook look = Play.Find<PlayerLook>();
            Assert.Equal("pan", TrailerRig.Pan(0f, 90f, 0f, 20f, 1f));
            Commands.Wait(1.1f);
            // Pan drives PlayerLook itself, so the pan and tilt end at the requested 90° and 20°.
            Assert.Equal((90f, 20f), (look.Pan, look.Tilt));
            Play.Clean();
        }
    }
}
