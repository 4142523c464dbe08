/*
 * Hands the player's control to the current excavator. Enter, subscribed to the interaction's
 * MachineUsed, switches off the motor, controller, look, camera feel, tool and interaction, raises
 * the vehicle camera and starts the engine. Exit undoes all of this at the machine's door. While
 * driving, Update turns look input into an aim cursor kept on the bucket's reach ring, eases the
 * camera yaw behind the machine and passes on the move and dig inputs. LateUpdate then places the
 * camera rig, aims the machine and pins the player. Whether driving or not, the current machine's
 * jolts become camera shake.
 */
using Unity.Cinemachine;
using UnityEngine;
using VideUnDesert.Gameplay;
using VideUnDesert.Progression;
using VideUnDesert.Save;

namespace VideUnDesert.Player
{
    /// <summary>Sits the player in a machine: their controller sleeps, the machine answers the
    /// inputs instead, and a third-person camera with its own clamps follows it.</summary>
    [DefaultExecutionOrder(50)]
    public sealed class PlayerVehicle : MonoBehaviour
    {
        [SerializeField] private PlayerInputReader input;
        [SerializeField] private PlayerMotor motor;
        [SerializeField] private PlayerLook look;
        [SerializeField] private PlayerTool tool;
        [SerializeField] private PlayerInteraction interaction;
        [SerializeField] private ToolViewModel view;
        [SerializeField] private CameraFeel feel;
        [SerializeField] private CinemachineCamera vehicleCamera;
        [SerializeField] private Transform rig;
        [SerializeField] private CinemachineImpulseSource impulse;
        [SerializeField] private GroundRing ring;
        [SerializeField] private Color validColor = Color.white;
        [SerializeField] private Color invalidColor = Color.red;

        /// <summary>
        /// The orbit camera sits distance metres back from a point lift metres above the pivot,
        /// pitched viewPitch and turned viewTurn degrees from the machine's heading.
        /// </summary>
        [SerializeField] private float distance = 7.4f;
        [SerializeField] private float lift = 0.35f;
        [SerializeField] private float viewPitch = 17f;
        [SerializeField] private float viewTurn = 32f;
        [SerializeField] private float followSeconds = 0.45f;
        /// <summary>
        /// The pointer speed applies per input unit; the stick speed is per second and is
        /// multiplied by frame time.
        /// </summary>
        [SerializeField] private float cursorSpeed = 0.014f;
        [SerializeField] private float stickSpeed = 5f;
        /// <summary>
        /// The camera is never placed lower than this height above the sand below it.
        /// </summary>
        [SerializeField] private float clearance = 0.55f;
        /// <summary>
        /// Until this delay after entering, the ground ring stays hidden and the player is not
        /// moved to the door.
        /// </summary>
        [SerializeField] private float settleSeconds = 0.8f;
        /// <summary>Keeps the E that just opened the machine from closing it on the same frame.</summary>
        private int enteredFrame = -1;

        private Excavator machine;

        /// <summary>The machine whose jolts are heard. Machines are unloaded and spawned anew, so
        /// this follows whichever one is current.</summary>
        private Excavator bound;

        /// <summary>
        /// The camera's current yaw and its SmoothDampAngle velocity.
        /// </summary>
        private float yaw;
        private float yawVelocity;
        /// <summary>
        /// The aim offset on the ground plane, relative to the camera yaw; its length is kept
        /// within the machine's reach.
        /// </summary>
        private Vector3 cursor;
        /// <summary>
        /// The eased copy of the machine's camera pivot.
        /// </summary>
        private Vector3 pivot;
        private float seatedAt;

        public bool Driving { get; private set; }
        public event System.Action<bool> Changed;

        /// <summary>The machine last entered.</summary>
        public Excavator Machine => machine;

        private void OnEnable()
        {
            interaction.MachineUsed += Enter;
        }

        private void OnDisable()
        {
            interaction.MachineUsed -= Enter;
            // The jolt subscription is dropped so the bound machine stops calling into a disabled
            // component.
            Bind(null);
        }

        /// <summary>Listens to the jolts of the given machine, letting go of the last one.</summary>
        private void Bind(Excavator target)
        {
            if (bound == target) return;
            if (bound != null) bound.Jolted -= OnJolted;
            bound = target;
            if (bound != null) bound.Jolted += OnJolted;
        }

        /// <summary>A jolt of the machine: felt in full while seated, fading with distance on foot
        /// and gone at 14 m.</summary>
        private void OnJolted(float force)
        {
            if (impulse == null || bound == null) return;
            // On foot the shake falls off linearly. For example, at 7 m the share is 0.5, and at
            // 14 m or more it is zero.
            var share = Driving ? 1f : Mathf.Clamp01(1f - Vector3.Distance(transform.position, bound.transform.position) / 14f);
            if (share > 0f) impulse.GenerateImpulseWithForce(force * share);
        }

        public void Enter()
        {
            // No entry while EndingState.Stage is OneGrain, or while already driving.
            if (Driving || EndingState.Stage == EndingState.OneGrain) return;
            machine = Excavator.Instance;
            if (machine == null || !machine.Present) return;

            Driving = true;
            enteredFrame = Time.frameCount;
            seatedAt = Time.time + settleSeconds;
            motor.enabled = false;
            // With the controller off, LateUpdate can set the position directly.
            GetComponent<CharacterController>().enabled = false;
            look.enabled = false;
            feel.enabled = false;
            look.SetFeel(0f, 0f, 0f);
            tool.Suspended = true;
            interaction.Suspended = true;
            if (view != null) view.Lowered = true;

            // Behind the machine and turned to its cab, the far mark straight ahead
            yaw = machine.transform.eulerAngles.y + viewTurn;
            yawVelocity = 0f;
            cursor = Quaternion.Euler(0f, -viewTurn, 0f) * Vector3.forward
                   * Mathf.Lerp(machine.Definition.reachMin, machine.Definition.reachMax, 0.55f);
            pivot = machine.CameraPivot.position;
            // A blend of 1 puts the camera in place at once, with no easing from the on-foot view.
            Place(1f);

            // The higher priority makes Cinemachine choose this camera until Exit drops it to 0.
            vehicleCamera.Priority = 30;
            machine.SetEngine(true);
            Changed?.Invoke(true);
        }

        public void Exit()
        {
            if (!Driving) return;
            Driving = false;
            // Digging and driving are stopped before the engine is switched off, so the machine is
            // not left moving.
            machine.DigHeld = false;
            machine.Drive(0f, 0f);
            machine.SetEngine(false);
            vehicleCamera.Priority = 0;

            // Out at the machine's door, turned to face the machine; where the machine is gone,
            // out where the player sits, facing ahead
            var door = machine != null ? machine.ExitPosition : transform.position;
            // The controller and motor come back first, so Teleport can move the player to the
            // door and ground them there.
            GetComponent<CharacterController>().enabled = true;
            motor.enabled = true;
            motor.Teleport(door);
            look.enabled = true;
            feel.enabled = true;
            var bearing = machine != null ? machine.transform.position - door : transform.forward;
            // Atan2 of x over z gives the yaw to the machine, with 0 along +z; the 8 is the pitch
            // passed to LookAt.
            look.LookAt(Mathf.Atan2(bearing.x, bearing.z) * Mathf.Rad2Deg, 8f);
            tool.Suspended = false;
            interaction.Suspended = false;
            if (view != null) view.Lowered = false;
            if (ring != null) ring.Alpha = 0f;
            Changed?.Invoke(false);
        }

        /// <summary>Eases the rig to where the camera is supposed to be, blending the pivot.</summary>
        private void Place(float blend)
        {
            var field = SandField.Instance;
            // A blend of 1 snaps to the pivot; smaller values ease toward it.
            pivot = Vector3.Lerp(pivot, machine.CameraPivot.position, blend);
            var orbit = Quaternion.Euler(viewPitch, yaw, 0f);
            var mark = pivot + Vector3.up * lift;
            var target = mark - orbit * Vector3.forward * distance;
            if (field != null)
            {
                var floor = field.SampleHeight(target) + clearance;
                // The rig is lifted when the sand below the target would hide the camera.
                if (target.y < floor) target.y = floor;
            }
            rig.SetPositionAndRotation(target, Quaternion.LookRotation(mark - target, Vector3.up));
        }

        private void Update()
        {
            // Machines come and go with loading; the jolts follow whichever is current
            Bind(Excavator.Instance);

            if (!Driving) return;
            // The machine is gone or absent, so the player is put back on foot.
            if (machine == null || !machine.Present) { Exit(); return; }

            // E steps out again - not on the frame it came in, nor while the machine is busy
            if (input.GameplayInteractPressed && Time.frameCount != enteredFrame
                && !machine.Busy) { Exit(); return; }

            var mouse = input.Look;
            // Pointer deltas are already per frame, so only the stick rate is multiplied by frame
            // time.
            var pace = input.LookFromPointer ? cursorSpeed
                     : stickSpeed * Time.deltaTime;
            pace *= look.SensitivityScale * SettingsStore.Data.sensitivity;
            cursor += new Vector3(mouse.x, 0f, mouse.y) * pace;

            // The cursor keeps its own distance from the cab, inside what this machine's bucket
            // can touch - mouse and stick alike slide it along that ring
            var length = cursor.magnitude;
            var machineDef = machine.Definition;
            // A cursor of almost zero length is reset to reachMin straight ahead. Otherwise it is
            // rescaled onto the ring; for example, length 12 with a reach of 3–9 is scaled by
            // 9/12.
            if (length < 0.01f) cursor = Vector3.forward * machineDef.reachMin;
            else cursor *= Mathf.Clamp(length, machineDef.reachMin, machineDef.reachMax) / length;

            // SmoothDampAngle follows the heading across the 0/360 wrap without spinning the long
            // way round.
            yaw = Mathf.SmoothDampAngle(yaw, machine.transform.eulerAngles.y + viewTurn,
                ref yawVelocity, followSeconds);

            var drive = input.Move;
            // The stick's y and x axes go to Drive in that order.
            machine.Drive(drive.y, drive.x);
            machine.DigHeld = input.AttackHeld;
        }

        private void LateUpdate()
        {
            if (!Driving || machine == null) return;
            // 1 − e^(−14·dt) gives the same easing at any frame rate; at 60 fps it is about 0.21
            // per frame.
            Place(1f - Mathf.Exp(-14f * Time.deltaTime));
            // The aim point is the cursor turned by the camera yaw and placed from the machine's
            // position.
            machine.Aim(machine.transform.position + Quaternion.Euler(0f, yaw, 0f) * cursor);
            // Keeps the player at the machine's door once settled in the seat
            if (Time.time >= seatedAt) transform.position = machine.ExitPosition;

            if (ring != null)
            {
                ring.Set(machine.AimPoint, machine.Definition.digRadius, machine.AimValid ? validColor : invalidColor);
                // The ring is hidden while settling, faint while the machine is busy, full for a
                // valid aim and 0.55 for an invalid one.
                ring.Alpha = Time.time < seatedAt ? 0f : machine.Busy ? 0.3f : machine.AimValid ? 1f : 0.55f;
            }
        }
    }
}
