/*
 * Works the current tool against the sand in front of the aim transform. Each frame, Update
 * refreshes the target readout and then chooses one path: do nothing while suspended, run the
 * Grand Sweep's charge-and-strike, or spool and call Use for the other tools, recharging the
 * battery on idle frames. Use raycasts into the sand field and checks the free carrying room. It
 * takes one grain, a shovel bite or a spool-scaled vortex stream, and adds the grains to the
 * carried and hand totals. It then throws particles under per-frame caps, shakes the camera and
 * raises Collected. Failures go through Refuse. One cooldown is shared by Use, Refuse and the
 * sweep's whiff, and the Simulate methods drive the same paths.
 */
using System;
using Unity.Cinemachine;
using UnityEngine;
using VideUnDesert.Gameplay;
using VideUnDesert.Progression;

namespace VideUnDesert.Player
{
    /// <summary>Uses the current tool: takes sand from the dunes in front of the player into the
    /// hand - on demand, never by itself.</summary>
    public sealed class PlayerTool : MonoBehaviour
    {
        [SerializeField] private PlayerInputReader input;
        [SerializeField] private Transform aim;

        [SerializeField] private ParticleSystem sandBurst;
        [SerializeField] private ParticleSystem dust;
        [SerializeField] private ParticleSystem grains;
        [SerializeField] private ToolViewModel view;

        [SerializeField] private CinemachineImpulseSource impulse;

        /// <summary>
        /// Counts down by frame time in Update, and by the simulated tick in SimulateUse.
        /// Non-vortex actions wait until it reaches zero or below.
        /// </summary>
        private float cooldown;
        /// <summary>
        /// Fractional particle counts carried between frames, so rates below one per frame still
        /// emit over time.
        /// </summary>
        private float stream;
        private float puff;
        /// <summary>
        /// Together with the two counters, caps particles per rendered frame. The counters reset
        /// the first time Use runs in a new frame, so all the ticks of one SimulateUse call share
        /// one frame's caps.
        /// </summary>
        private int emitFrame = -1;
        private int puffsThisFrame;
        private int grainsThisFrame;

        public event Action Swung;
        public event Action Struck;
        public event Action<ToolDefinition, double, Vector3> Collected;
        public event Action<ToolFeedback> Refused;

        public ToolFeedback LastFeedback { get; private set; }
        public Vector3 LastHit { get; private set; }
        public bool Working { get; private set; }

        /// <summary>The Grand Sweep's back swing, 0-1. Other tools have no charge.</summary>
        public float Charge { get; private set; }
        public bool Swinging => strike >= 0;
        /// <summary>
        /// Seconds left before a wound sweep comes down; -1 when no swing is pending.
        /// </summary>
        private float strike = -1;
        public bool HasTarget { get; private set; }
        public float Spool { get; private set; }

        /// <summary>Set while the player is driving a machine: the tool does nothing.</summary>
        public bool Suspended { get; set; }

        private void Update()
        {
            var dt = Time.deltaTime;
            cooldown -= dt;
            var tool = Game.CurrentTool;
            var state = Game.State;

            Working = false;
            // What is ahead, for the readout
            var field = SandField.Instance;
            // Computed before the Suspended and sweep checks, which then overwrite it.
            HasTarget = tool != null && field != null && field.Ready
                     && field.Raycast(new Ray(aim.position, aim.forward), tool.range, out var ahead)
                     && field.SampleSand(ahead) > 0.0005f;

            if (Suspended)
            {
                HasTarget = false;
                Spool = 0f;
                Charge = 0f;
                strike = -1f;
                return;
            }

            if (tool != null && tool.kind == ToolKind.Sweep)
            {
                HasTarget = false;
                Spool = 0f;
                Sweep(dt);
                return;
            }

            Charge = 0f;
            // Any other tool clears the sweep state, so switching away drops a pending strike.
            strike = -1f;

            if (tool != null)
            {
                // The pick fires once per press; every other kind repeats while the attack is held.
                var held = tool.kind == ToolKind.Pick ? input.AttackPressed : input.AttackHeld;
                // The fan only counts as active with the battery not empty (when it uses energy)
                // and at least one free grain of room.
                var active = held && tool.kind == ToolKind.Suction
                          && (tool.energyPerSecond <= 0 || state.battery > 0f)
                          && Game.FreeGrains >= 1;

                // Spools up and down rather than switching
                Spool = Mathf.MoveTowards(Spool, active ? 1f : 0, dt
                      / Mathf.Max(0.02f, active ? tool.spoolSeconds : tool.spoolDownSeconds));

                if (held) Use(tool, state, dt);

                // Recharge happens only on frames where Use did not work, capped at a full
                // battery.
                if (!Working && tool.energyPerSecond > 0f && state.battery < 1f)
                    state.battery = Mathf.Min(1f, state.battery
                                  + Game.Config.economy.batteryIdleRechargePerSecond * dt);
            }

        }

        /// <summary>The Grand Sweep: hold the attack key to wind the back swing; once it is full the
        /// swing comes down on its own beat. A press while no sweep can start is a whiff.</summary>
        private void Sweep(float dt)
        {
            var sweep = GrandSweep.Instance;
            var ending = EndingState.Config;
            if (sweep == null || ending == null) return;

            if (strike >= 0f)
            {
                // When the countdown ends, the sweep is asked to Begin at the player. If Begin
                // declines, there is no shake and no Struck.
                strike -= dt;
                if (strike > 0f) return;           // waiting for the strike: an extra press costs nothing

                strike = -1;
                Charge = 0f;
                if (!sweep.Begin(transform.position)) return;
                if (impulse != null) impulse.GenerateImpulseWithForce(ending.sweep.impulse);
                Struck?.Invoke();
                return;
            }

            var ready = sweep.CanStart;
            if (ready && input.AttackHeld)
            {
                // The charge fills over sweepHoldSeconds, never shorter than 0.1 s. For example,
                // 1.5 s at 60 fps adds 1/90 per frame.
                Charge = Mathf.Min(1f, Charge + dt / Mathf.Max(0.1f, ending.sweepHoldSeconds));
                HasTarget = true;                  // the ahead readout, once there is sand there to push
                if (Charge < 1f) return;

                // From here the beat is fixed: the raise, then the strike
                strike = Mathf.Max(0.01f, ending.sweep.swingSeconds * ending.sweep.strikeAt);
                Swung?.Invoke();
                return;
            }

            // Letting go drains the charge at 5 per second, so a full charge is gone in 0.2 s.
            Charge = Mathf.MoveTowards(Charge, 0f, dt * 5f);
            // A whiff needs a fresh press, no sweep able to start, none running and no cooldown
            // left.
            if (ready || GrandSweep.Running || cooldown > 0f || !input.AttackPressed) return;

            // A press far from the sand: no wind-up, the whiff reads as the tool saying no
            cooldown = 0.8f;
            Swung?.Invoke();
            var facing = transform.forward;
            SandFx.Dust(transform.position + facing * 1.3f + Vector3.up * 0.1f, 0.9f, 3,
                        facing * 1.2f + Vector3.up * 0.3f, 0.8f, 0.5f);
        }

        /// <summary>Play-test: one full charge of the back swing, from ready. The strike still
        /// comes a fixed delay after <see cref="Swung"/>.</summary>
        public bool SimulateSweep()
        {
            var tool = Game.CurrentTool;
            var sweep = GrandSweep.Instance;
            var ending = EndingState.Config;
            // Refuses under the same conditions that block a real wind-up. It skips the hold, and
            // the strike is then counted down by Sweep in Update.
            if (Suspended || tool == null || tool.kind != ToolKind.Sweep || sweep == null
                || ending == null || !sweep.CanStart || strike >= 0f) return false;
            Charge = 1f;
            strike = Mathf.Max(0.01f, ending.sweep.swingSeconds * ending.sweep.strikeAt);
            Swung?.Invoke();
            return true;
        }

        /// <summary>Uses the tool as if held for <paramref name="seconds"/> - the play-test lever.</summary>
        public void SimulateUse(float seconds)
        {
            var tool = Game.CurrentTool;
            if (tool == null || tool.kind == ToolKind.Sweep) return;
            // The duration is cut into 60 Hz ticks, at least one. For example, 0.5 s gives 30
            // ticks. Each tick also runs down the cooldown, so shovel actions land at their real
            // rate.
            var steps = Mathf.Max(1, Mathf.RoundToInt(seconds / (1f / 60f)));
            for (var i = 0; i < steps; i++)
            {
                cooldown -= 1f / 60f;
                Use(tool, Game.State, 1f / 60f);
            }
        }

        private void Use(ToolDefinition tool, GameState state, float dt)
        {
            // The vortex ignores the cooldown and works every call it is held.
            if (tool.kind != ToolKind.Suction && cooldown > 0f) return;

            var field = SandField.Instance;
            if (field == null) return;
            var ray = new Ray(aim.position, aim.forward);
            // A miss is either no hit within range or a point with practically no sand.
            if (!field.Raycast(ray, tool.range, out var hit) || field.SampleSand(hit) <= 0.0005f)
                { Refuse(ToolFeedback.Missed, tool); return; }

            var free = Game.FreeGrains;
            // With less than one grain of room left, nothing is taken.
            if (free < 1) { Refuse(ToolFeedback.Full, tool); return; }

            var perCubicMeter = Game.Config.GrainsPerCubicMeter;
            double grains;

            if (tool.kind == ToolKind.Pick)
            {
                // The pick always yields exactly one grain, with 0.08 s between grains.
                state.singleGrains += 1;
                grains = 1;
                cooldown = 0.08f;
            }
            else
            {
                float liters;
                if (tool.kind == ToolKind.Scoop)
                {
                    liters = tool.litersPerAction * Bonus.Get(Stat.Hand);
                    // For example, 2 actions per second gives a 0.5 s cooldown; the 0.1 floor caps
                    // the wait at 10 s.
                    cooldown = 1f / Mathf.Max(0.1f, tool.actionsPerSecond);
                }
                else
                {
                    if (tool.energyPerSecond > 0)
                    {
                        if (state.battery <= 0f) { Refuse(ToolFeedback.NoBattery, tool); return; }
                        // Drain is scaled so a full battery lasts batterySeconds × Battery bonus ÷
                        // energyPerSecond. For example, with 60, 1 and 1 it lasts 60 s.
                        state.battery = Mathf.Max(0f, state.battery - tool.energyPerSecond * dt
                            / (Game.Config.economy.batterySeconds * Bonus.Get(Stat.Battery)));
                    }
                    // A whirl that has not built up yet takes little
                    liters = tool.litersPerSecond * Bonus.Get(Stat.Hand) * dt
                           * Mathf.Clamp01(Spool * Spool + 0.05f);
                }

                // Litres become cubic metres (×0.001) and are capped at the free room converted to
                // volume, so no more is asked for than fits. What Remove returns is converted back
                // to grains.
                var taken = field.Remove(hit, tool.radius * Bonus.Get(Stat.Reach),
                    Mathf.Min(liters * 0.001f, (float)(free / perCubicMeter)));
                if (taken <= 0f) { Refuse(ToolFeedback.Missed, tool); return; }
                grains = taken * perCubicMeter;
            }

            // Carried grains are clamped to capacity; the hand total grows unclamped.
            state.carriedGrains = Math.Min(Game.CapacityGrains, state.carriedGrains + grains);
            state.handGrains += grains;
            state.NotifyChanged();
            Working = true;
            LastHit = hit;
            LastFeedback = ToolFeedback.Worked;

            // Without a view model, grains fly to a point 0.5 m along the aim.
            var tip = view != null ? view.TipPosition : aim.position + aim.forward * 0.5f;

            if (Time.frameCount != emitFrame)
            {
                emitFrame = Time.frameCount;
                puffsThisFrame = 0;
                grainsThisFrame = 0;
            }

            if (tool.kind == ToolKind.Suction)
            {
                // The fan streams grains from around the hit to the hand, unless it whirls its own
                var gathering = tool.vortexGrains > 0f;
                // Flying grains build only when the tool has no vortexGrains. The loop always
                // drains the whole backlog, but only the first 10 per frame are emitted and the
                // rest are dropped.
                stream += tool.flyingGrains * dt * (gathering ? 0f : 1f);
                while (stream >= 1f)
                {
                    stream -= 1f;
                    if (grainsThisFrame++ >= 10) continue;
                    var offset = UnityEngine.Random.insideUnitCircle * (tool.radius * 0.85f);
                    Fly(hit + new Vector3(offset.x, 0.03f, offset.y), tip,
                        UnityEngine.Random.Range(0.2f, 0.34f), UnityEngine.Random.Range(0.02f, 0.042f));
                }

                puff += tool.dustCount * dt;
                // At most one dust puff per frame from the fan; any surplus is discarded.
                while (puff >= 1f) { puff -= 1f; if (puffsThisFrame++ < 1) Puff(hit, tool.radius, 1); }
            }
            else
            {
                EmitAt(sandBurst, hit + Vector3.up * 0.02f, tool.burstCount);
                // Keeps the frame's puffs at 9 or fewer. A negative remainder makes Puff's loop do
                // nothing.
                var puffs = Mathf.Min(Mathf.RoundToInt(tool.dustCount), 9 - puffsThisFrame);
                puffsThisFrame += Mathf.Max(0, puffs);
                Puff(hit, tool.radius, puffs);

                // Once more than 12 grains have flown this frame, further actions add none.
                var flyers = grainsThisFrame > 12 ? 0 : Mathf.RoundToInt(tool.flyingGrains);
                grainsThisFrame += flyers;
                var spread = Mathf.Max(0.02f, tool.radius * 0.6f);
                for (var i = 0; i < flyers; i++)
                {
                    var offset = UnityEngine.Random.insideUnitCircle * spread;
                    Fly(hit + new Vector3(offset.x, 0.03f, offset.y), tip,
                        UnityEngine.Random.Range(0.2f, 0.28f), tool.kind == ToolKind.Pick
                            ? 0.065f : UnityEngine.Random.Range(0.03f, 0.042f));
                }
            }

            // Only discrete actions shake the camera; the fan's stream does not.
            if (impulse != null && tool.kind != ToolKind.Suction) impulse.GenerateImpulseWithForce(tool.impulse);

            Collected?.Invoke(tool, grains, hit);
        }

        private static void EmitAt(ParticleSystem system, Vector3 position, int count)
        {
            if (system == null || count <= 0) return;
            // The shared system is moved to each burst before emitting.
            system.transform.position = position;
            system.Emit(count);
        }

        private void Puff(Vector3 hit, float radius, int count)
        {
            if (dust == null) return;
            dust.transform.position = hit + Vector3.up * 0.05f;
            for (var i = 0; i < count; i++)
            {
                var emit = new ParticleSystem.EmitParams
                {
                    startSize = Mathf.Clamp(radius * UnityEngine.Random.Range(1.6f, 3.2f), 0.12f, 0.78f)
                };
                dust.Emit(emit, 1);
            }
        }

        private void Fly(Vector3 from, Vector3 to, float time, float size)
        {
            if (grains == null) return;
            var emit = new ParticleSystem.EmitParams
            {
                position = from,
                velocity = (to - from) / time,
                startLifetime = time,
                startSize = size
            };
            grains.Emit(emit, 1);
        }

        private void Refuse(ToolFeedback feedback, ToolDefinition tool)
        {
            // Non-vortex tools wait 0.25 s before retrying. The fan reports a repeated refusal
            // only once, until a success resets LastFeedback to Worked.
            if (tool.kind != ToolKind.Suction) cooldown = 0.25f;
            if (LastFeedback == feedback && tool.kind == ToolKind.Suction) return;
            LastFeedback = feedback;
            Refused?.Invoke(feedback);
        }
    }
}
