/*
 * Moves the player's CharacterController over the sand field's height surface. Each frame, Update
 * turns input into a horizontal velocity that eases toward its target, adds jump and gravity, and
 * clamps the move inside the field, raising EdgeReached whenever that clamp bites. It then refuses
 * steep climbs onto bare rock and sets the height, raising Landed when a fall meets the ground and
 * Stepped as the feet cover each half stride. Start either applies a loaded save once or snaps to
 * the ground. Teleport and Nudge let other code move the player without going through the inputs.
 */
using System;
using UnityEngine;
using VideUnDesert.Gameplay;
using VideUnDesert.Progression;
using VideUnDesert.Save;

namespace VideUnDesert.Player
{
    [RequireComponent(typeof(CharacterController))]
    public sealed class PlayerMotor : MonoBehaviour
    {
        [SerializeField] private PlayerInputReader input;

        /// <summary>
        /// Filled in Awake; Teleport and SnapToGround toggle it around direct position writes, so
        /// neither can run before Awake.
        /// </summary>
        private CharacterController controller;
        /// <summary>
        /// Horizontal velocity kept between frames, so speed changes ramp instead of jumping.
        /// </summary>
        private Vector3 planar;
        /// <summary>
        /// Vertical speed, reset to zero on every grounded frame and integrated with gravity in the
        /// air.
        /// </summary>
        private float vertical;
        /// <summary>
        /// Distance walked in stride lengths, wrapped into 0..2 so each integer crossing is one
        /// footfall.
        /// </summary>
        private float stride;

        public event Action<float> Landed;
        public event Action EdgeReached;
        public event Action Stepped;

        /// <summary>0..2 over one left stride and one right stride, for the footsteps.</summary>
        public float StrideCycle => stride;

        public bool Grounded { get; private set; }
        public Vector3 Velocity => planar + Vector3.up * vertical;
        public float PlanarSpeed => planar.magnitude;

        private void Awake()
        {
            controller = GetComponent<CharacterController>();
        }

        private void Start()
        {
            // The flag is cleared at once so the saved position and yaw are used by the first
            // motor to start, and only once.
            if (SaveGame.HasLoadedPlayer)
            {
                SaveGame.HasLoadedPlayer = false;
                Teleport(SaveGame.LoadedPosition);
                var look = GetComponent<PlayerLook>();
                if (look != null) look.LookAt(SaveGame.LoadedYaw, 0);
            }
            else
            {
                SnapToGround();
            }
        }

        public void SnapToGround()
        {
            var field = SandField.Instance;
            if (field == null) return;
            var position = transform.position;
            position.y = field.SampleHeight(position);
            // The controller is switched off while the transform is written directly, so the new
            // position is not undone by it.
            controller.enabled = false;
            transform.position = position;
            controller.enabled = true;
            vertical = 0;
            Grounded = true;
        }

        public void Teleport(Vector3 position)
        {
            controller.enabled = false;
            transform.position = position;
            controller.enabled = true;
            // Velocity is cleared so the player does not carry the old motion to the new place;
            // SnapToGround then lands them with no vertical speed.
            planar = Vector3.zero;
            SnapToGround();
        }

        /// <summary>Moves by an arbitrary horizontal offset - a settling slide - without letting
        /// the camera yaw or the horizontal inputs take part.</summary>
        public void Nudge(Vector3 offset)
        {
            var field = SandField.Instance;
            if (field == null || !field.Ready || !controller.enabled) return;
            offset.y = 0;
            var destination = transform.position + offset;
            // On the ground the offset also climbs or drops to the height at the destination; in
            // the air it stays level.
            if (Grounded) offset.y = field.SampleHeight(destination) - transform.position.y;
            controller.Move(offset);
        }

        private void Update()
        {
            var field = SandField.Instance;
            if (field == null || !field.Ready) return;
            var tuning = Game.Config.player;
            var dt = Time.deltaTime;

            var position = transform.position;
            var groundHeight = field.SampleHeight(position);

            var wish = transform.right * input.Move.x + transform.forward * input.Move.y;
            // Clamping keeps a diagonal input from moving faster than a straight one.
            wish = Vector3.ClampMagnitude(wish, 1f);
            var speed = (input.SprintHeld ? tuning.sprintSpeed : tuning.walkSpeed)
                      * Bonus.Get(Stat.Speed);
            if (Grounded && wish.sqrMagnitude > 0.001f)
            {
                var normal = field.SampleNormal(position);
                // The horizontal part of the surface normal points downhill, so its dot with the
                // wish direction is negative when going uphill. For example, a 0.5 component
                // straight against the wish gives 0.5 × 1.6 = 0.8, and speed drops by 0.8 ×
                // uphillPenalty. Downhill values clamp to 0, so slopes never speed the player up.
                var uphill = Mathf.Clamp01(-Vector3.Dot(new Vector3(normal.x, 0, normal.z), wish) * 1.6f);
                speed *= 1f - uphill * tuning.uphillPenalty;
            }

            // In the air, airControl scales the same acceleration, so steering is weaker but not
            // gone.
            var response = tuning.acceleration * (Grounded ? 1f : tuning.airControl);
            planar = Vector3.MoveTowards(planar, wish * speed, response * dt);

            if (Grounded)
            {
                vertical = 0;
                if (input.JumpPressed)
                {
                    vertical = tuning.jumpSpeed;
                    // Grounded is only cleared here. Walking off a drop keeps the player glued to
                    // the surface below instead of falling.
                    Grounded = false;
                }
            }
            else
            {
                vertical += tuning.gravity * dt;
            }

            var step = planar * dt;
            var target = position + step;
            var clamped = field.ClampInside(target, -tuning.outsideMargin);
            // If the clamp moved the target at all, the edge was reached. The event fires on every
            // frame the player keeps pushing against it.
            if (Mathf.Abs(clamped.x - target.x) + Mathf.Abs(clamped.z - target.z) > 1e-4f)
                EdgeReached?.Invoke();
            step = clamped - position;
            step.y = 0;

            var ground = field.SampleHeight(clamped);
            var distance = step.magnitude;
            // A grounded step onto almost no sand is cancelled when it rises faster than
            // maxRockSlope per metre. For example, 0.5 m up over 0.25 m gives 2.0, which stops the
            // step and clears velocity so the player does not keep pressing into the rock.
            if (Grounded && distance > 1e-4f && field.SampleSand(clamped) < 0.03f
                         && (ground - groundHeight) / distance > tuning.maxRockSlope)
            {
                step = Vector3.zero;
                planar = Vector3.zero;
                ground = groundHeight;
            }

            var height = position.y;
            if (Grounded)
            {
                height = ground;
            }
            else
            {
                height += vertical * dt;
                if (height <= ground)
                {
                    height = ground;
                    Grounded = true;
                    // Vertical speed is negative when falling, so Landed receives the impact speed
                    // as a positive number.
                    Landed?.Invoke(-vertical);
                    vertical = 0;
                }
            }

            step.y = height - position.y;
            controller.Move(step);

            if (!Grounded) return;

            // Two steps a stride - or a skate: the sounds track how fast the feet really moved.
            var length = Mathf.Max(0.2f, tuning.strideLength);
            var before = stride;
            // Only horizontal movement counts. With a stride length of 0.8, a stride of 0.9 plus a
            // 0.16 m move becomes 1.1; the floor changes from 0 to 1 and one Stepped fires. Even a
            // move long enough to cross two integers fires only once.
            stride = Mathf.Repeat(stride + new Vector2(step.x, step.z).magnitude / length, 2f);
            if (Mathf.FloorToInt(before) != Mathf.FloorToInt(stride)) Stepped?.Invoke();
        }
    }
}
