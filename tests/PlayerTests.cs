/*
 * The player on foot as the start drives it: walking, sprinting, jumping, slopes, bare rock and the
 * edge; the mouse look and the camera's feel; the three tools taking sand, and their refusals.
 */
using UnityEngine;
using VideUnDesert.Core;
using VideUnDesert.DebugTools;
using VideUnDesert.Gameplay;
using VideUnDesert.Host;
using VideUnDesert.Player;
using VideUnDesert.Progression;
using Xunit;

namespace VideUnDesert.Tests
{
    public class PlayerTests
    {
        /// <summary>Ground covered holding the keys from a spot (the player faces north, +z).</summary>
        private static float Walk(PlayerMotor motor, Vector3 from, string keys, float seconds)
        {
            // Only horizontal distance is returned, so slopes and jumps do not add to the ground
            // covered.
            DebugActions.Teleport(from);
            Commands.Hold(keys, seconds);
            Vector3 to = motor.transform.position;
            return new Vector2(to.x - from.x, to.z - from.z).magnitude;
        }

        [Fact]
        public void WalkSprintJumpClimbAndStopAtBareRockAndTheEdge()
        {
            Play.NewGame();
            PlayerMotor motor = Play.Find<PlayerMotor>();
            int landed = 0, edge = 0;
            // These counters track landings and edge events raised by the motor during the test.
            motor.Landed += speed => landed++;
            motor.EdgeReached += () => edge++;

            // Along the pad, then the same sprinted; up the dune south of the pad, then down it.
            float walk = Walk(motor, new Vector3(-8f, 0f, 9f), "D", 1f);
            // One second of walking covers 4 to 5.3 m, and sprinting covers more than 1.4 times
            // that.
            Assert.InRange(walk, 4f, 5.3f);
            Assert.True(Walk(motor, new Vector3(-8f, 0f, 9f), "Shift+D", 1f) > walk * 1.4f);
            // Walking up the dune for 0.6 seconds covers less than 0.8 of the same time spent
            // going down it.
            Assert.True(Walk(motor, new Vector3(0f, 0f, -5f), "S", 0.6f) < Walk(motor, new Vector3(0f, 0f, -15f), "W", 0.6f) * 0.8f);

            Commands.Press("Space");
            Assert.False(motor.Grounded);
            Commands.Wait(1f);
            // One jump leaves the ground and lands exactly once within a second.
            Assert.True(motor.Grounded && landed == 1);

            // Dug down to the rock beside the pad, its edge is a wall.
            for (int i = 0; i < 100; i++) SandField.Instance.Remove(new Vector3(0f, 0f, -4f), 3f, 5f);
            Walk(motor, new Vector3(0f, 0f, -5.5f), "W", 1f);
            // Starting in the hole and walking toward the pad, the player stays beyond z = -3 and
            // down near the rock, held back by the hole's wall.
            Assert.True(motor.transform.position.z < -3f && motor.transform.position.y < 0.1f);

            Walk(motor, new Vector3(0f, 0f, -138f), "S", 1f);
            // Walking south from -138 stops exactly at -140, and the edge event fires.
            Assert.Equal(-140f, motor.transform.position.z, 3);
            Assert.True(edge > 0);
            Play.Clean();
        }

        [Fact]
        public void MouseTurnsTheBodyAndTiltsTheCameraWithItsFeel()
        {
            Play.NewGame();
            PlayerLook look = Play.Find<PlayerLook>();
            Camera camera = Camera.main;
            Commands.Mouse(300f, -300f);
            // 300 counts give 33 degrees on each axis, which is 0.11 degrees per count. A negative
            // vertical move tilts the view down.
            Assert.Equal(33f, look.Pan, 2);
            Assert.Equal(33f, look.Tilt, 2);
            Assert.True(camera.transform.forward.x > 0.4f && camera.transform.forward.y < -0.5f);
            Commands.Mouse(0f, -5000f);
            // A large move clamps the tilt at the configured limit.
            Assert.Equal(Game.Config.player.tiltLimit, look.Tilt, 2);

            // Sprinting widens the view; standing brings it back.
            DebugActions.Teleport(new Vector3(-8f, 0f, 9f));
            look.LookAt(90f, 0f);
            Commands.Hold("Shift+W", 1f);
            // Sprinting pushes the field of view above 74, and after a second standing it is back
            // at 72.
            Assert.True(camera.fieldOfView > 74f);
            Commands.Wait(1f);
            Assert.Equal(72f, camera.fieldOfView, 2);
            Play.Clean();
        }

        [Fact]
        public void PinceScoopAndSuctionTakeSandIntoTheContainer()
        {
            Play.NewGame();
            GameState state = Game.State;
            PlayerTool tool = Play.Find<PlayerTool>();
            DebugActions.Teleport(new Vector3(0f, 0f, -10f));
            DebugActions.LookAt(180f, 45f);

            Commands.Press("Clic");
            // One click of the pince takes a single grain, and the remaining count on screen drops
            // by one.
            Assert.Equal(1d, state.carriedGrains);
            Assert.Contains(NumberFormat.Full(8e12 - 1d) + " grains restants", Commands.Screen());

            // Three strokes of 0.4 L in a second.
            DebugActions.SetTool("pelle");
            DebugActions.SetContainer("seau");
            Commands.Hold("Clic", 1f);
            // Three strokes of 0.4 L make 1.2 L, and the HUD shows it against the bucket's 8 L.
            Assert.Equal(1.2, (state.carriedGrains - 1d) / Game.Config.GrainsPerLiter, 3);
            Assert.Equal(8e12 - state.carriedGrains, Game.RemainingGrains, 1d);
            Assert.Contains(NumberFormat.Liters(1.2) + " / " + NumberFormat.Liters(8d), Commands.Screen());

            // 3 L a second once spooled, on a battery lasting 30 s; it recharges idle.
            DebugActions.SetTool("aspirateur");
            DebugActions.SetContainer("benne");
            double before = state.carriedGrains;
            Commands.Hold("Clic", 2f);
            Assert.True(tool.Spool > 0.9f);
            // At 3 L a second, 2 seconds would be 6 L; the spool-up accounts for the lower bound
            // of 5.2.
            Assert.InRange((state.carriedGrains - before) / Game.Config.GrainsPerLiter, 5.2, 6d);
            float drained = state.battery;
            // Two seconds of a 30 second battery use 2/30 of it, leaving about 0.933.
            Assert.InRange(drained, 0.92f, 0.94f);
            Commands.Wait(2f);
            Assert.True(state.battery > drained + 0.03f);
            Play.Clean();
        }

        [Fact]
        public void ToolRefusesAMissAFullContainerAndAFlatBattery()
        {
            Play.NewGame();
            GameState state = Game.State;
            PlayerTool tool = Play.Find<PlayerTool>();
            DebugActions.Teleport(new Vector3(0f, 0f, 9f));
            DebugActions.LookAt(0f, 60f);
            Commands.Press("Clic");
            // Aiming from the pad registers a miss.
            Assert.Equal(ToolFeedback.Missed, tool.LastFeedback);

            DebugActions.Teleport(new Vector3(0f, 0f, -10f));
            DebugActions.LookAt(180f, 45f);
            state.carriedGrains = Game.CapacityGrains;
            // The short wait lets the full load be seen before the click, which is then refused as
            // full.
            Commands.Wait(0.3f);
            Commands.Press("Clic");
            Assert.Equal(ToolFeedback.Full, tool.LastFeedback);

            DebugActions.SetTool("aspirateur");
            state.carriedGrains = 0d;
            state.battery = 0f;
            Commands.Press("Clic");
            Assert.Equal(ToolFeedback.NoBattery, tool.LastFeedback);
            // None of the three refusals took any sand.
            Assert.Equal(8e12, Game.RemainingGrains);
            Play.Clean();
        }
    }
}
