/*
 * The mini-excavator, present once the player owns a machine (Game.OwnedMachine), seated on the
 * sand where GameState's pose left it. With the engine on it drives at its definition's speeds.
 * Its aim stays on the ring the bucket reaches; holding dig runs the bucket cycle (plunge, crowd,
 * lift, dump, return), the plunge striking the sand with a jolt and taking a bucket into
 * machineGrains, up to the machine's load. Within depositRange of the stall's funnel the load is
 * tipped and sold. A frozen site neither digs nor tips.
 */
using System;
using UnityEngine;
using VideUnDesert.Audio;
using VideUnDesert.Progression;

namespace VideUnDesert.Gameplay
{
    public sealed class Excavator : MonoBehaviour
    {
        public static Excavator Instance { get; private set; }

        [SerializeField] private Transform cameraPivot;
        /// <summary>The machine's model, shown only while it is owned.</summary>
        [SerializeField] private GameObject body;

        private float forward;
        private float turn;
        private float speed;
        private float yaw;
        private bool engine;
        /// <summary>Seconds into the bucket cycle, -1 when the bucket rests.</summary>
        private float cycle = -1f;
        private bool struck;
        private Vector3 target;

        public event Action<float> Jolted;

        public MachineDefinition Definition => Game.OwnedMachine;
        public bool Present => Definition != null;
        public bool Busy => cycle >= 0f;
        public bool DigHeld { get; set; }
        public Vector3 AimPoint { get; private set; }
        public bool AimValid { get; private set; }
        public Transform CameraPivot => cameraPivot != null ? cameraPivot : transform;
        /// <summary>The ground by the cab's door, on the machine's left.</summary>
        public Vector3 ExitPosition => Present ? transform.position - transform.right * Definition.keepOut : transform.position;

        private void Awake()
        {
            Instance = this;
        }

        private void OnDestroy()
        {
            if (Instance == this) Instance = null;
        }

        private void Start()
        {
            GameState state = Game.State;
            yaw = transform.eulerAngles.y;
            if (!state.hasMachinePose) return;
            yaw = state.machineYaw;
            transform.position = new Vector3(state.machineX, 0f, state.machineZ);
        }

        public void SetEngine(bool on)
        {
            engine = on;
            AudioManager.SetLoop("moteur", on);
        }

        public void Drive(float forward, float turn)
        {
            this.forward = Mathf.Clamp(forward, -1f, 1f);
            this.turn = Mathf.Clamp(turn, -1f, 1f);
        }

        /// <summary>Puts the aim at the point, slid onto the ring between reachMin and reachMax.</summary>
        public void Aim(Vector3 point)
        {
            MachineDefinition definition = Definition;
            SandField field = SandField.Instance;
            if (definition == null || field == null) return;
            Vector3 offset = point - transform.position;
            offset.y = 0f;
            float length = offset.magnitude;
            offset = length < 0.01f ? transform.forward * definition.reachMin
                   : offset * (Mathf.Clamp(length, definition.reachMin, definition.reachMax) / length);
            Vector3 aim = transform.position + offset;
            aim.y = field.SampleHeight(aim);
            AimPoint = aim;
            AimValid = field.Ready && !SiteFreeze.Frozen && field.SampleSand(aim) > 0.05f
                    && Game.State.machineGrains < LoadGrains(definition);
        }

        private void Update()
        {
            if (body != null && body.activeSelf != Present) body.SetActive(Present);
            MachineDefinition definition = Definition;
            if (definition == null) return;
            float dt = Time.deltaTime;

            // Tracks turn on the spot; the machine stands still while the bucket works.
            bool moving = engine && !Busy;
            float wanted = !moving ? 0f : forward >= 0f ? forward * definition.driveSpeed : forward * definition.reverseSpeed;
            speed = Mathf.MoveTowards(speed, wanted, definition.acceleration * dt);
            if (moving) yaw += turn * definition.turnSpeed * dt;
            Place(transform.position + Quaternion.Euler(0f, yaw, 0f) * Vector3.forward * speed * dt);

            if (SiteFreeze.Frozen) return;
            if (!Busy && DigHeld && engine && AimValid)
            {
                cycle = 0f;
                struck = false;
                target = AimPoint;
            }
            if (Busy) Cycle(definition, dt);
            Tip(definition, dt);
        }

        /// <summary>Seats the machine on the sand inside the field and keeps its pose in the state.</summary>
        private void Place(Vector3 position)
        {
            SandField field = SandField.Instance;
            if (field != null && field.Ready)
            {
                position = field.ClampInside(position, Definition.keepOut);
                position.y = field.SampleHeight(position);
            }
            transform.SetPositionAndRotation(position, Quaternion.Euler(0f, yaw, 0f));
            GameState state = Game.State;
            state.hasMachinePose = true;
            state.machineX = position.x;
            state.machineZ = position.z;
            state.machineYaw = yaw;
        }

        private void Cycle(MachineDefinition definition, float dt)
        {
            cycle += dt;
            if (!struck && cycle >= definition.plungeSeconds)
            {
                struck = true;
                Scoop(definition);
                AudioManager.PlayAt("godet", target);
                Jolted?.Invoke(0.4f);
            }
            float total = definition.plungeSeconds + definition.crowdSeconds + definition.liftSeconds
                        + definition.dumpSeconds + definition.returnSeconds;
            if (cycle >= total) cycle = -1f;
        }

        /// <summary>One bucket, no more than the load still has room for.</summary>
        private void Scoop(MachineDefinition definition)
        {
            SandField field = SandField.Instance;
            if (field == null) return;
            GameState state = Game.State;
            double perCubicMeter = Game.Config.GrainsPerCubicMeter;
            double room = LoadGrains(definition) - state.machineGrains;
            float cubic = Mathf.Min(definition.bucketLiters * Bonus.Get(Stat.Machine) * 0.001f, (float)(room / perCubicMeter));
            float taken = cubic > 0f ? field.Remove(target, definition.digRadius, cubic) : 0f;
            if (taken <= 0f) return;
            state.machineGrains += taken * perCubicMeter;
            state.NotifyChanged();
        }

        /// <summary>Within depositRange of the funnel the load pours out at tipLitersPerSecond and is sold.</summary>
        private void Tip(MachineDefinition definition, float dt)
        {
            GameState state = Game.State;
            Merchant merchant = Merchant.Instance;
            if (state.machineGrains <= 0d || merchant == null) return;
            Vector3 funnel = merchant.FunnelPoint - transform.position;
            if (new Vector2(funnel.x, funnel.z).magnitude > definition.depositRange) return;
            double grains = Math.Min(state.machineGrains, definition.tipLitersPerSecond * dt * Game.Config.GrainsPerLiter);
            state.machineGrains -= grains;
            state.machineSold += grains;
            Merchant.Sell(grains);
            state.NotifyChanged();
        }

        private static double LoadGrains(MachineDefinition definition)
        {
            return definition.capacityLiters * Bonus.Get(Stat.MachineLoad) * Game.Config.GrainsPerLiter;
        }
    }
}
