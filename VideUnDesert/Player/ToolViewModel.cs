/*
 * Instantiates the current tool's view model under this transform and poses it every LateUpdate.
 * The pose starts from the definition's view pose and adds a use kick and vacuum shake. The
 * sweep adds a swing, a charge wind-up and a rest blend. Walking bob and a shared drop for swaps
 * and lowering come last. State lives in 0..1 values eased each frame, and Place blends the
 * instance toward the result. TipPosition falls back to half a unit ahead of this transform when
 * there is no model.
 */
using UnityEngine;
using UnityEngine.Rendering;
using VideUnDesert.Gameplay;
using VideUnDesert.Progression;

namespace VideUnDesert.Player
{
    public enum InteractionFocus { None, Merchant, Book, Machine, Find, Relay }

    public sealed class ToolViewModel : MonoBehaviour
    {
        [SerializeField] private PlayerTool tool;
        [SerializeField] private PlayerMotor motor;
        private ToolDefinition current;
        private Transform instance;
        /// <summary>
        /// Counts from 1 down to 0 over the tool's useDuration after a pulse.
        /// </summary>
        private float useTimer;
        public bool Lowered { get; set; }
        /// <summary>
        /// Eased copy of Lowered that drives the drop and hiding.
        /// </summary>
        private float lowered;
        private float work;
        private float swap;
        private float bobTime;
        private float wind;
        private float rest;
        private float swayTime;
        /// <summary>
        /// 1 means no swing is playing; OnSwung restarts it from 0.
        /// </summary>
        private float swing = 1f;

        public Transform Instance => instance;
        public Vector3 TipPosition => instance != null && current != null
            ? instance.position + instance.forward * current.tipOffset
            : transform.position + transform.forward * 0.5f;

        private void OnEnable()
        {
            if (tool != null)
            {
                tool.Collected += OnCollected;
                tool.Swung += OnSwung;
            }
        }

        private void OnDisable()
        {
            if (tool != null)
            {
                tool.Collected -= OnCollected;
                tool.Swung -= OnSwung;
            }
        }

        public void Pulse() => useTimer = 1f;
        private void OnSwung() => swing = 0f;

        private void OnCollected(ToolDefinition definition, double grains, Vector3 point)
        {
            // Vacuum collections give no kick, since the vacuum's motion comes from work.
            if (definition.kind != ToolKind.Suction) useTimer = 1f;
        }

        private void Swap(ToolDefinition definition)
        {
            current = definition;
            if (instance != null) Destroy(instance.gameObject);
            instance = null;
            if (definition == null || definition.viewModel == null) return;
            instance = Instantiate(definition.viewModel, transform).transform;
            instance.gameObject.name = definition.displayName;
            foreach (Renderer entry in instance.GetComponentsInChildren<Renderer>())
            {
                entry.shadowCastingMode = ShadowCastingMode.Off;
                entry.receiveShadows = false;
            }
            // swap = 1 starts the new model dropped down, and Place(1f) snaps it to that pose at
            // once.
            swap = 1f;
            useTimer = 0f;
            swing = 1f;
            wind = 0f;
            rest = 0f;
            Place(1f);
        }

        private void LateUpdate()
        {
            ToolDefinition definition = Game.CurrentTool;
            if (definition != current) Swap(definition);
            if (instance == null) return;
            float dt = Time.deltaTime;
            // The floor of 0.05 s guards against a zero duration.
            if (useTimer > 0f) useTimer = Mathf.Max(0f, useTimer - dt / Mathf.Max(0.05f, current.useDuration));
            bool sucking = tool != null && current.kind == ToolKind.Suction && (tool.Working || tool.Spool > 0.02f);
            // While working, work aims at no less than 0.35, so the vacuum moves even at low
            // spool.
            work = Mathf.MoveTowards(work, sucking ? Mathf.Max(tool.Spool, tool.Working ? 0.35f : 0f) : 0f, dt * 7f);
            swap = Mathf.MoveTowards(swap, 0f, dt * 3.5f);
            // Lowering takes about 0.13 s and raising about 0.42 s.
            lowered = Mathf.MoveTowards(lowered, Lowered ? 1f : 0f, dt * (Lowered ? 8f : 2.4f));
            bool stowed = lowered >= 1f;
            // Hide the model only when fully lowered, and toggle only when the state differs.
            if (instance.gameObject.activeSelf == stowed) instance.gameObject.SetActive(!stowed);
            float speed = motor != null ? motor.PlanarSpeed : 0f;
            bobTime += dt * (2f + speed * 1.4f);
            swayTime += dt;
            bool charging = current.kind == ToolKind.Sweep;
            if (charging)
            {
                EndingConfig conf = EndingState.Config;
                float swingSeconds = conf != null ? Mathf.Max(0.05f, conf.sweep.swingSeconds) : 0.4f;
                if (swing < 1f) swing = Mathf.Min(1f, swing + dt / swingSeconds);
                // Wind follows the charge only after the swing ends; during a swing it resets to
                // 0.
                wind = tool != null && swing >= 1f ? Mathf.MoveTowards(wind, tool.Charge, dt * 9f) : 0f;
                rest = Mathf.MoveTowards(rest, GrandSweep.Running && swing >= 1f ? 1f : 0f, dt * 1.4f);
            }
            // Faster blending during a swing; otherwise, at 60 fps the 26 rate moves about 35% of
            // the way per frame.
            Place(1f - Mathf.Exp(-(charging && swing < 1f ? 60f : 26f) * dt));
        }

        private void Place(float blend)
        {
            float speed = motor != null ? motor.PlanarSpeed : 0f;
            // The sine rises and falls as useTimer goes from 1 to 0, peaking at 1 when useTimer is
            // 0.5.
            float kick = Mathf.Sin((1f - useTimer) * Mathf.PI) * (useTimer > 0f ? 1f : 0f) + work;
            Vector3 at = current.viewPosition + current.usePosition * kick;
            Quaternion turn = Quaternion.Euler(current.viewEuler) * Quaternion.Euler(current.useEuler * kick);
            if (current.kind == ToolKind.Sweep)
            {
                // A full charge (wind 1) gives blowback -1, the full charge pose.
                float blowback = -Mathf.Sin(wind * Mathf.PI * 0.5f);
                Vector3 recoilPos;
                Vector3 recoilEuler;
                if (swing < 1f)
                {
                    // The swing sweeps blowback from -1 to 1 in its first 42%, then eases back to
                    // 0.
                    float up = Mathf.Clamp01(swing / 0.42f);
                    float down = Mathf.Clamp01((swing - 0.42f) / 0.58f);
                    blowback = swing < 0.42f
                        ? Mathf.Lerp(-1f, 1f, up * up * (3f - 2f * up))
                        : Mathf.Lerp(1f, 0f, down * down * (3f - 2f * down));
                }
                // Negative blowback scales the charge pose and positive scales the use pose.
                recoilPos = blowback < 0f ? current.chargePosition * -blowback : current.usePosition * blowback;
                recoilEuler = blowback < 0f ? current.chargeEuler * -blowback : current.useEuler * blowback;
                float restBlend = rest * rest * (3f - 2f * rest);
                at = current.viewPosition + Vector3.Lerp(recoilPos, current.restPosition, restBlend);
                turn = Quaternion.Euler(current.viewEuler) * Quaternion.Euler(Vector3.Lerp(recoilEuler, current.restEuler, restBlend));
                // Idle sway fades as blowback moves away from zero.
                float weight = 1f - Mathf.Abs(blowback);
                turn *= Quaternion.Euler(
                    Mathf.Sin(swayTime * 1.1f) * current.sway * weight,
                    Mathf.Sin(swayTime * 0.73f + 1.3f) * current.sway * 0.6f * weight,
                    Mathf.Sin(swayTime * 0.57f + 0.4f) * current.sway * 0.8f * weight);
                at += new Vector3(0f, Mathf.Sin(swayTime * 1.1f + 0.8f) * 0.004f * weight, 0f);
                if (wind > 0f && swing >= 1f)
                {
                    // Shake grows with the square of wind.
                    at += new Vector3(Mathf.Sin(Time.time * 47f), Mathf.Cos(Time.time * 39f), 0f) * (current.shake * wind * wind);
                    turn *= Quaternion.Euler(Mathf.Sin(Time.time * 31f) * current.shake * 150f * wind * wind, 0f, Mathf.Cos(Time.time * 27f) * current.shake * 120f * wind * wind);
                }
            }
            float sway = 1f + speed * 0.35f;
            at += new Vector3(Mathf.Cos(bobTime * 0.5f) * 0.004f * sway, Mathf.Sin(bobTime) * 0.006f * sway, 0f);
            if (work > 0f)
            {
                at += new Vector3(Mathf.Sin(Time.time * 61f), Mathf.Cos(Time.time * 53f), 0f) * (current.shake * work);
                at += new Vector3(Mathf.Sin(Time.time * 7.3f), Mathf.Cos(Time.time * 5.1f), 0f) * (current.shake * 1.6f * work);
                turn *= Quaternion.Euler(Mathf.Sin(Time.time * 9.1f) * current.shake * 260f * work, Mathf.Cos(Time.time * 6.7f) * current.shake * 200f * work, 0f);
            }
            // Lowering is weighted 1.5, so a full lower drops 0.525 units against 0.35 for a fresh
            // swap.
            float drop = Mathf.Max(swap * swap, lowered * lowered * 1.5f);
            at += new Vector3(0f, -0.35f * drop, -0.1f * drop);
            turn *= Quaternion.Euler(-40f * drop, 0f, 0f);
            instance.localPosition = Vector3.Lerp(instance.localPosition, at, blend);
            instance.localRotation = Quaternion.Slerp(instance.localRotation, turn, blend);
        }
    }
}
