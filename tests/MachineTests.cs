/*
 * The minipelle as a player drives it: in at E, driven, aimed on its ring, digging bucket after
 * bucket, tipped and sold at the stall, out at its door; then the bucket cycle and the load's sums.
 */
using UnityEngine;
using VideUnDesert.DebugTools;
using VideUnDesert.Gameplay;
using VideUnDesert.Host;
using VideUnDesert.Player;
using VideUnDesert.Progression;
using Xunit;

namespace VideUnDesert.Tests
{
    public class MachineTests
    {
        [Fact]
        public void MinipelleDrivesDigsSellsAtTheStallAndLetsThePlayerOut()
        {
            Play.NewGame();
            Play.Menu("Recevoir la minipelle");
            Excavator machine = Excavator.Instance;
            MachineDefinition definition = machine.Definition;
            PlayerVehicle vehicle = Play.Find<PlayerVehicle>();
            // Turned to the machine by the garage, a few steps, then E.
            Commands.Mouse(760f, 0f);
            Commands.Hold("W", 0.8f);
            Commands.Press("E");
            Assert.True(vehicle.Driving);

            Vector3 parked = machine.transform.position;
            Commands.Hold("W", 2f);
            Assert.True(Vector3.Distance(parked, machine.transform.position) > 4f);
            Commands.Mouse(300f, 0f);
            Vector3 reach = machine.AimPoint - machine.transform.position;
            Assert.InRange(new Vector2(reach.x, reach.z).magnitude, definition.reachMin - 0.01f, definition.reachMax + 0.01f);
            Assert.Equal(machine.AimPoint, Play.Find<GroundRing>().Point);

            // Two buckets in three seconds, tipped at once this close to the stall.
            Commands.Hold("Clic", 3f);
            GameState state = Game.State;
            Assert.Equal(2d * definition.bucketLiters, Play.Liters(state.machineSold), 2);
            Assert.Equal(state.machineSold * Game.SousPerGrain, state.money, 0);

            Commands.Wait(2f);
            Commands.Press("E");
            Assert.False(vehicle.Driving);
            Vector3 door = vehicle.transform.position - machine.ExitPosition;
            Assert.True(new Vector2(door.x, door.z).magnitude < 0.5f);

            // A machine destroyed under the player lets them out where they sit, on their own feet.
            Commands.Press("E");
            Assert.True(vehicle.Driving);
            Commands.Wait(1f);
            Vector3 seat = vehicle.transform.position;
            Object.Destroy(machine.gameObject);
            Commands.Wait(0.1f);
            Assert.False(vehicle.Driving);
            Assert.True(Play.Find<PlayerMotor>().enabled);
            Assert.True(Vector3.Distance(seat, vehicle.transform.position) < 0.5f);
            Play.Clean();
        }

        [Fact]
        public void BucketCycleFillsTheLoadToItsCapacityAndTheEndSettlesIt()
        {
            Play.NewGame();
            DebugActions.GiveMachine();
            Excavator machine = Excavator.Instance;
            MachineDefinition definition = machine.Definition;
            GameState state = Game.State;
            // Out of the stall's reach, so nothing is tipped.
            machine.transform.position = new Vector3(30f, 0f, -10f);
            Commands.Wait(0.1f);
            DebugActions.Drive(true);

            Commands.Hold("Clic", definition.plungeSeconds + 0.1f);
            Assert.True(machine.Busy);
            Assert.Equal(definition.bucketLiters, Play.Liters(state.machineGrains), 2);
            Commands.Wait(definition.crowdSeconds + definition.liftSeconds + definition.dumpSeconds + definition.returnSeconds);
            Assert.False(machine.Busy);
            Assert.Equal(definition.bucketLiters, Play.Liters(state.machineGrains), 2);

            // Room for 100 L: the bucket takes only that, and the full load turns the aim invalid.
            state.machineGrains = (definition.capacityLiters - 100d) * Game.Config.GrainsPerLiter;
            Commands.Hold("Clic", definition.plungeSeconds + 0.1f);
            Assert.Equal(definition.capacityLiters, Play.Liters(state.machineGrains), 2);
            Assert.False(machine.AimValid);
            Assert.Equal(0d, state.machineSold);

            Play.Menu("Un grain restant");
            Assert.Equal(0d, state.machineGrains);
            Assert.Equal(definition.capacityLiters, Play.Liters(state.machineSold), 2);
            Assert.True(SiteFreeze.Frozen);
            Play.Clean();
        }
    }
}
