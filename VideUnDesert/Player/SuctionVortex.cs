/*
 * Builds a suction vortex under the vacuum by hand instead of through particle modules. Each frame
 * it spawns smoke and grain motes at a rate scaled by the tool's spool and advances each mote's
 * normalized life. It places each live mote on a spiral from a smoothed ground point up to the
 * tool tip, then writes the live ones into two ParticleSystems with SetParticles. The same pass
 * publishes the suction point and an eased power as global shader values, switching to the tool's
 * position and charge while the sweep charges. Order 80 makes it read the tip after
 * ToolViewModel, at default order, has posed it this frame.
 */
using UnityEngine;
using VideUnDesert.Gameplay;
using VideUnDesert.Progression;

namespace VideUnDesert.Player
{
    [DefaultExecutionOrder(80)]
    public sealed class SuctionVortex : MonoBehaviour
    {
        [SerializeField] private PlayerTool tool;
        [SerializeField] private ToolViewModel view;
        [SerializeField] private ParticleSystem smoke;
        [SerializeField] private ParticleSystem system;
        /// <summary>
        /// Both capacities size the arrays once in Awake, so they cap how many motes can be alive
        /// at a time.
        /// </summary>
        [SerializeField] private int smokeCapacity = 280;
        [SerializeField] private int capacity = 2400;
        /// <summary>
        /// Seconds a mote lives at pace 1, since life grows by dt * pace / travel.
        /// </summary>
        [SerializeField] private float travel = 0.8f;
        /// <summary>
        /// Revolutions a smoke mote makes over its life: at t = 1 the added angle is turns * 2π.
        /// </summary>
        [SerializeField] private float turns = 0.85f;
        [SerializeField] private float smokeRate = 270f;
        [SerializeField] private float reach = 2.6f;
        [SerializeField] private float flowSpeed = 5.5f;
        [SerializeField] private float smokeAlpha = 0.42f;
        [SerializeField] private float streamTravel = 0.9f;
        [SerializeField] private float streamTurns = 0.7f;
        /// <summary>
        /// Fraction of a grain's life before it starts rising toward the nozzle mouth.
        /// </summary>
        [SerializeField] private float liftStart = 0.16f;
        [SerializeField] private float mouthRadius = 0.07f;
        [SerializeField] private Color light = Color.white;
        [SerializeField] private Color dark = Color.gray;
        [SerializeField] private Color haze = Color.white;

        private static readonly int PointId = Shader.PropertyToID("_SuctionPoint");
        private static readonly int PowerId = Shader.PropertyToID("_SuctionPower");

        /// <summary>
        /// Per-slot state; life runs 0..1 and any value of 1 or more marks the slot as free for
        /// reuse.
        /// </summary>
        private struct Mote
        {
            public float life, angle, reach, pace, size, tone, spin, offset;
        }

        private ParticleSystem.Particle[] smokeParticles;
        private ParticleSystem.Particle[] grainParticles;
        private Mote[] smokeMotes;
        private Mote[] grainMotes;
        /// <summary>
        /// owedSmoke and owedGrains carry fractional spawn counts between frames; plume counts down
        /// to the next dust puff.
        /// </summary>
        private float owedSmoke, owedGrains, plume;
        private float power;
        /// <summary>
        /// Smoothed suction point on the ground; located says whether it holds a real hit yet.
        /// </summary>
        private Vector3 ground;
        private bool located;

        private void Awake()
        {
            smokeParticles = new ParticleSystem.Particle[smokeCapacity];
            grainParticles = new ParticleSystem.Particle[capacity];
            smokeMotes = new Mote[smokeCapacity];
            grainMotes = new Mote[capacity];
            // Start every slot as free so nothing is drawn until the tool spawns motes.
            for (int i = 0; i < smokeCapacity; i++) smokeMotes[i].life = 1f;
            for (int i = 0; i < capacity; i++) grainMotes[i].life = 1f;
        }

        private void OnDisable()
        {
            // Clear the shader power so the ground stops showing suction while this component is
            // off.
            Shader.SetGlobalFloat(PowerId, 0f);
        }

        /// <summary>
        /// Smoke path: the distance eases in over the first 62% of life and shrinks to 6% of the
        /// mote's reach. For example, at t = 0.31 arrival is 0.5, pull is 0.5 and distance is reach
        /// * radius * 0.53. A sine arch lifts the mote, peaking at t = 0.4 and gone by t = 0.8.
        /// From t = 0.34 the lift weight climbs to 1, carrying it to the tip.
        /// </summary>
        private Vector3 Path(in Mote mote, float radius, Vector3 tip, SandField field, float height, out float lift)
        {
            float t = mote.life;
            float arrival = Mathf.Clamp01(t / 0.62f);
            float pull = 1f - arrival * arrival * (3f - 2f * arrival);
            float distance = mote.reach * radius * (0.06f + 0.94f * pull);
            float angle = mote.angle + turns * Mathf.PI * 2f * t * (0.4f + 0.6f * t);
            Vector3 spot = ground + new Vector3(Mathf.Cos(angle), 0f, Mathf.Sin(angle)) * distance;
            if (field != null) spot.y = field.SampleHeight(spot);
            spot.y += 0.04f + height * Mathf.Sin(Mathf.PI * Mathf.Clamp01(t * 1.25f)) * 0.5f;
            float raised = Mathf.Clamp01((t - 0.34f) / 0.66f);
            lift = raised * raised * (0.3f + 0.7f * raised);
            return Vector3.Lerp(spot, tip, lift);
        }

        /// <summary>
        /// Grain path: smoothstep over the whole life pulls the grain to 3% of its reach. From
        /// liftStart it blends toward a point on a disc around the tip. That disc lies across the
        /// ground-to-tip axis, its radius mouthRadius * offset, set at the angle in spin.
        /// </summary>
        private Vector3 Stream(in Mote mote, float radius, Vector3 tip, Vector3 side, Vector3 over, SandField field, out float lift)
        {
            float t = mote.life;
            float pull = 1f - t * t * (3f - 2f * t);
            float distance = mote.reach * radius * (0.03f + 0.97f * pull);
            float angle = mote.angle + streamTurns * Mathf.PI * 2f * t * (0.35f + 0.65f * t);
            Vector3 spot = ground + new Vector3(Mathf.Cos(angle), 0f, Mathf.Sin(angle)) * distance;
            if (field != null) spot.y = field.SampleHeight(spot);
            spot.y += 0.03f;
            float raised = Mathf.Clamp01((t - liftStart) / (1f - liftStart));
            lift = raised * raised * (0.45f + 0.55f * raised);
            float across = mote.spin * Mathf.Deg2Rad;
            Vector3 mouth = tip + (side * Mathf.Cos(across) + over * Mathf.Sin(across)) * (mouthRadius * mote.offset);
            return Vector3.Lerp(spot, mouth, lift);
        }

        private void LateUpdate()
        {
            ToolDefinition definition = Game.CurrentTool;
            float dt = Time.deltaTime;
            // sucking needs a vacuum with grains configured; active also needs the tool working
            // and not suspended.
            bool sucking = definition != null && definition.kind == ToolKind.Suction && definition.vortexGrains > 0f;
            bool active = sucking && tool.Working && !tool.Suspended;
            Vector3 tip = view != null ? view.TipPosition : transform.position;
            SandField field = SandField.Instance;
            // Fallback radius and height keep fading motes and the shader values defined after
            // switching away from the vacuum.
            float radius = sucking ? definition.radius : 1f;
            float height = sucking ? definition.vortexHeight : 0.4f;

            // Power rises at 5 per second toward the spool and falls at 2.2 per second, so from 1
            // it fades out in about 0.45 s.
            power = Mathf.MoveTowards(power, active ? tool.Spool : 0f, dt * (active ? 5f : 2.2f));
            if (active)
            {
                // The first active frame snaps to the hit, then a frame-rate-independent follow
                // takes over: at 60 fps it moves about 23% of the way each frame.
                ground = located ? Vector3.Lerp(ground, tool.LastHit, 1f - Mathf.Exp(-16f * dt)) : tool.LastHit;
                located = true;
                // At full spool and 60 fps this owes 4.5 smoke motes per frame; whole units spawn
                // below and the remainder carries over.
                owedSmoke += smokeRate * tool.Spool * dt;
                owedGrains += definition.vortexGrains * tool.Spool * dt;
                plume -= dt;
                // A dust puff every 0.11 seconds while active.
                if (plume <= 0f)
                {
                    plume = 0.11f;
                    Vector2 jitter = Random.insideUnitCircle * (radius * 0.5f);
                    SandFx.Dust(ground + new Vector3(jitter.x, 0.35f, jitter.y), radius * 1.15f, 1,
                        Vector3.up * 0.9f + (tip - ground).normalized * 0.8f, 1.5f, 0.42f * tool.Spool);
                }
            }
            else
            {
                // Drop unspawned debt so restarting doesn't release a burst. Keep located until
                // power reaches zero so the shader point stays put while fading.
                owedSmoke = 0f;
                owedGrains = 0f;
                if (power <= 0f) located = false;
            }

            EndingConfig endConfig = EndingState.Config;
            // While the sweep holds charge, the shader point follows the tool itself, with
            // the gather radius from the ending config and a faster flow.
            if (definition != null && definition.kind == ToolKind.Sweep && endConfig != null && tool.Charge > 0f)
            {
                Vector3 p = tool.transform.position;
                Shader.SetGlobalVector(PointId, new Vector4(p.x, p.z, endConfig.sweep.chargeGather, flowSpeed * 1.6f));
                Shader.SetGlobalFloat(PowerId, tool.Charge);
            }
            else
            {
                // Packs ground x and z, effect radius and flow speed into one vector.
                Shader.SetGlobalVector(PointId, new Vector4(ground.x, ground.z, radius * reach, flowSpeed));
                Shader.SetGlobalFloat(PowerId, located ? power : 0f);
            }

            int count = 0;
            for (int i = 0; i < smokeCapacity; i++)
            {
                ref Mote motes = ref smokeMotes[i];
                // A free slot is refilled only when a whole mote is owed and the tool is active;
                // otherwise it stays empty.
                if (motes.life >= 1f)
                {
                    if (owedSmoke < 1f || !active) continue;
                    owedSmoke -= 1f;
                    motes.life = 0f;
                    motes.angle = Random.value * Mathf.PI * 2f;
                    // The square root pulls reach toward the outer edge, spanning about 0.45 to
                    // 1.26 of the radius.
                    motes.reach = Mathf.Sqrt(Random.Range(0.2f, 1.6f));
                    motes.pace = Random.Range(0.85f, 1.25f);
                    motes.size = Random.Range(0.75f, 1.3f);
                    motes.tone = Random.value;
                    motes.spin = Random.Range(0f, 360f);
                }
                // With pace 1.25 and travel 0.8 a mote lives 0.64 s.
                motes.life += dt * motes.pace / travel;
                // A mote that finishes this frame is skipped and its slot becomes free.
                if (motes.life >= 1f) continue;
                Vector3 where = Path(in motes, radius, tip, field, height, out float lift);
                float t = motes.life;
                Color tint = Color.Lerp(haze, light, motes.tone * 0.5f);
                // Alpha fades in over the first seventh of life and out over the last 14%.
                tint.a = smokeAlpha * Mathf.Clamp01(t * 7f) * (1f - Mathf.Clamp01((t - 0.86f) / 0.14f));
                smokeParticles[count].position = where;
                smokeParticles[count].startColor = tint;
                // Size shrinks from 0.55 of the radius to 0.1 as the mote lifts, and grows in over
                // the first 20% of life.
                smokeParticles[count].startSize = motes.size * Mathf.Lerp(radius * 0.55f, 0.1f, lift) * (0.45f + 0.55f * Mathf.Clamp01(t * 5f));
                // Lifetime 1 keeps the system from expiring particles, since their positions are
                // rewritten every frame.
                smokeParticles[count].remainingLifetime = 1f;
                smokeParticles[count].startLifetime = 1f;
                smokeParticles[count].rotation = motes.spin + t * 140f;
                count++;
            }
            // Only the first count entries, the live motes packed in order, reach the system.
            smoke.SetParticles(smokeParticles, count);

            // Frame around the ground-to-tip axis for the mouth disc, with fallbacks when the axis
            // is zero or vertical.
            Vector3 axis = tip - ground;
            axis = axis.sqrMagnitude > 0.0001f ? axis.normalized : Vector3.up;
            Vector3 side = Vector3.Cross(axis, Vector3.up);
            side = side.sqrMagnitude > 0.0001f ? side.normalized : Vector3.right;
            Vector3 over = Vector3.Cross(side, axis);

            count = 0;
            for (int i = 0; i < capacity; i++)
            {
                ref Mote motes = ref grainMotes[i];
                if (motes.life >= 1f)
                {
                    if (owedGrains < 1f || !active) continue;
                    owedGrains -= 1f;
                    motes.life = 0f;
                    motes.angle = Random.value * Mathf.PI * 2f;
                    motes.reach = Mathf.Sqrt(Random.Range(0.1f, 1.3f));
                    motes.pace = Random.Range(0.95f, 1.5f);
                    // One grain in five is drawn larger.
                    motes.size = Random.value < 0.2f ? Random.Range(0.04f, 0.07f) : Random.Range(0.02f, 0.04f);
                    motes.tone = Random.value;
                    motes.spin = Random.Range(0f, 360f);
                    // The square root spreads grains evenly over the mouth disc's area instead of
                    // bunching at its center.
                    motes.offset = Mathf.Sqrt(Random.value);
                }
                motes.life += dt * motes.pace / streamTravel;
                if (motes.life >= 1f) continue;
                Vector3 where = Stream(in motes, radius, tip, side, over, field, out float lift);
                Color tint = Color.Lerp(dark, light, motes.tone);
                // Grains fade in over the first 10% of life and then stay opaque, shrinking into
                // the mouth instead.
                tint.a = Mathf.Clamp01(motes.life * 10f);
                grainParticles[count].position = where;
                grainParticles[count].startColor = tint;
                grainParticles[count].startSize = motes.size * Mathf.Lerp(1f, 0.45f, lift);
                grainParticles[count].remainingLifetime = 1f;
                grainParticles[count].startLifetime = 1f;
                grainParticles[count].rotation = motes.spin;
                count++;
            }
            system.SetParticles(grainParticles, count);
        }
    }
}
