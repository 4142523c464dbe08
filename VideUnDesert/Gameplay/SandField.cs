/*
 * The desert's sand: a square grid of sand depths over a rock floor, built in Awake from the
 * SandFieldConfig (dunes along the wind, a raised rim, the flat pad with its skirt, the jar's pit)
 * and scaled so the live volume starts at targetVolume. It answers height, sand depth and normal
 * queries by bilinear sampling, keeps positions inside the field, casts rays on the surface, takes
 * sand (adding it to GameState.removedVolume), thins it to patches or clears it, and mirrors its
 * live volume into EndingState.FieldVolume. It wakes before the GameDirector, so a loaded save
 * finds it built and can hand its sand depths back (SandBytes, RestoreSand).
 */
using System;
using UnityEngine;
using VideUnDesert.Progression;

namespace VideUnDesert.Gameplay
{
    [DefaultExecutionOrder(-200)]
    public sealed class SandField : MonoBehaviour
    {
        public static SandField Instance { get; private set; }

        private int size;
        private float half;
        private float step;
        private float[] rock;
        private float[] sand;
        private double volume;

        public bool Ready { get; private set; }

        /// <summary>Sand left in the field, in cubic metres.</summary>
        public double LiveVolume => volume;

        private float CellArea => step * step;

        private void Awake()
        {
            Instance = this;
            Build(Game.Config.sandField);
        }

        private void OnDestroy()
        {
            if (Instance == this) Instance = null;
        }

        private void Build(SandFieldConfig config)
        {
            size = Mathf.Max(2, config.resolution);
            half = config.worldSize * 0.5f;
            step = config.worldSize / (size - 1);
            rock = new float[size * size];
            sand = new float[size * size];
            // Each depth is fixed + scaled × k: the desert's own relief scales to reach the target
            // volume, while the pit and the pad's skirt keep the heights they blend to.
            float[] scaled = new float[size * size];
            Vector2 wind = config.windDirection.normalized;
            float seed = config.seed * 17.31f;
            for (int z = 0; z < size; z++)
            {
                for (int x = 0; x < size; x++)
                {
                    Vector2 p = new Vector2(x * step - half, z * step - half);
                    // The rim rises from rimStart to rimEnd of the way to the edge, as rock.
                    float rim = Mathf.SmoothStep(0f, 1f, Mathf.InverseLerp(config.rimStart, config.rimEnd, p.magnitude / half));
                    float crest = 0.5f + 0.5f * Mathf.Sin(Vector2.Dot(p, wind) * 2f * Mathf.PI / config.duneWavelength
                                  + Mathf.PerlinNoise(seed + p.x * 0.02f, p.y * 0.02f) * 4f);
                    float dune = config.duneHeight * crest * (0.5f + 0.5f * Mathf.PerlinNoise(p.x * 0.03f, seed + p.y * 0.03f));
                    float floor = rim * (config.baseSandDepth + config.duneHeight);
                    // The jar's pit is left flat at the base depth.
                    float pit = Mathf.InverseLerp(config.jarPadRadius, config.jarPadRadius * 0.7f, Vector2.Distance(p, config.jarCenter));
                    float fixedPart = pit * (config.baseSandDepth - floor);
                    float scaledPart = (config.baseSandDepth + dune) * (1f - rim) * (1f - pit);
                    // The pad is bare rock at PadHeight; its skirt blends the sand up to it.
                    float pad = PadDistance(config, p);
                    if (pad <= 0f)
                    {
                        floor = config.PadHeight;
                        fixedPart = 0f;
                        scaledPart = 0f;
                    }
                    else if (pad < config.padSkirt)
                    {
                        float t = Mathf.SmoothStep(0f, 1f, pad / config.padSkirt);
                        fixedPart = Mathf.Lerp(config.PadHeight - floor, fixedPart, t);
                        scaledPart *= t;
                    }
                    rock[z * size + x] = floor;
                    sand[z * size + x] = fixedPart;
                    scaled[z * size + x] = scaledPart;
                }
            }

            double fixedTotal = 0d;
            double scaledTotal = 0d;
            for (int i = 0; i < sand.Length; i++)
            {
                fixedTotal += sand[i];
                scaledTotal += scaled[i];
            }
            float k = scaledTotal > 0d ? (float)((config.targetVolume / CellArea - fixedTotal) / scaledTotal) : 0f;
            for (int i = 0; i < sand.Length; i++) sand[i] = Mathf.Max(0f, sand[i] + scaled[i] * k);
            Recount();
            Ready = true;
        }

        /// <summary>Distance outside the pad: the disc without its two rounded boxes, negative inside.</summary>
        private static float PadDistance(SandFieldConfig config, Vector2 p)
        {
            Vector2 local = p - config.padCenter;
            float disc = local.magnitude - config.padRadius;
            bool cut = Box(local - config.padBoxOffset, config.padBoxHalf, config.padBoxRound) <= 0f
                    || Box(local - config.padBoxOffsetB, config.padBoxHalfB, config.padBoxRound) <= 0f;
            return cut ? Mathf.Max(disc, 0.01f) : disc;
        }

        private static float Box(Vector2 p, Vector2 halfSize, float round)
        {
            Vector2 q = new Vector2(Mathf.Abs(p.x) - halfSize.x + round, Mathf.Abs(p.y) - halfSize.y + round);
            return new Vector2(Mathf.Max(q.x, 0f), Mathf.Max(q.y, 0f)).magnitude + Mathf.Min(Mathf.Max(q.x, q.y), 0f) - round;
        }

        private void Recount()
        {
            double total = 0d;
            for (int i = 0; i < sand.Length; i++) total += sand[i];
            volume = total * CellArea;
            EndingState.FieldVolume = volume;
        }

        /// <summary>Bilinear sample of one grid at a world position, clamped to the field.</summary>
        private float Sample(float[] grid, Vector3 position)
        {
            if (!Ready) return 0f;
            float gx = Mathf.Clamp((position.x + half) / step, 0f, size - 1.001f);
            float gz = Mathf.Clamp((position.z + half) / step, 0f, size - 1.001f);
            int x = (int)gx;
            int z = (int)gz;
            float fx = gx - x;
            float fz = gz - z;
            int i = z * size + x;
            float near = Mathf.Lerp(grid[i], grid[i + 1], fx);
            float far = Mathf.Lerp(grid[i + size], grid[i + size + 1], fx);
            return Mathf.Lerp(near, far, fz);
        }

        public float SampleHeight(Vector3 position)
        {
            return Sample(rock, position) + Sample(sand, position);
        }

        /// <summary>Depth of sand over the rock at this point, in metres.</summary>
        public float SampleSand(Vector3 position)
        {
            return Sample(sand, position);
        }

        public Vector3 SampleNormal(Vector3 position)
        {
            float left = SampleHeight(position - Vector3.right * step);
            float right = SampleHeight(position + Vector3.right * step);
            float back = SampleHeight(position - Vector3.forward * step);
            float front = SampleHeight(position + Vector3.forward * step);
            return new Vector3(left - right, 2f * step, back - front).normalized;
        }

        /// <summary>
        /// The point moved inside the field square shrunk by margin on every side; a negative
        /// margin widens the square instead.
        /// </summary>
        public Vector3 ClampInside(Vector3 position, float margin)
        {
            float inside = Mathf.Max(0f, Game.Config.sandField.worldSize * 0.5f - margin);
            position.x = Mathf.Clamp(position.x, -inside, inside);
            position.z = Mathf.Clamp(position.z, -inside, inside);
            return position;
        }

        /// <summary>Marches the ray over the surface and refines the first crossing.</summary>
        public bool Raycast(Ray ray, float maxDistance, out Vector3 hit)
        {
            hit = Vector3.zero;
            if (!Ready) return false;
            float stride = Mathf.Min(0.25f, step * 0.5f);
            float before = 0f;
            for (float t = 0f; t <= maxDistance + stride; t += stride)
            {
                float along = Mathf.Min(t, maxDistance);
                Vector3 point = ray.GetPoint(along);
                if (point.y <= SampleHeight(point))
                {
                    float low = before;
                    float high = along;
                    for (int i = 0; i < 10; i++)
                    {
                        float mid = (low + high) * 0.5f;
                        Vector3 probe = ray.GetPoint(mid);
                        if (probe.y <= SampleHeight(probe)) high = mid;
                        else low = mid;
                    }
                    hit = ray.GetPoint(high);
                    return true;
                }
                before = along;
                if (along >= maxDistance) break;
            }
            return false;
        }

        /// <summary>
        /// Takes up to amount cubic metres within radius of center, deepest at the middle, and
        /// returns what was taken, adding it to GameState.removedVolume.
        /// </summary>
        public float Remove(Vector3 center, float radius, float amount)
        {
            if (!Ready || amount <= 0f) return 0f;
            // Wider than a cell's diagonal, so every cell a sample reads around center is reached.
            radius = Mathf.Max(radius, step * 1.5f);
            int x0 = Mathf.Max(0, Mathf.FloorToInt((center.x - radius + half) / step));
            int x1 = Mathf.Min(size - 1, Mathf.CeilToInt((center.x + radius + half) / step));
            int z0 = Mathf.Max(0, Mathf.FloorToInt((center.z - radius + half) / step));
            int z1 = Mathf.Min(size - 1, Mathf.CeilToInt((center.z + radius + half) / step));
            double taken = 0d;
            // A second pass spreads what the emptied cells could not give over the others.
            for (int pass = 0; pass < 2 && taken < amount; pass++)
            {
                double weights = 0d;
                for (int z = z0; z <= z1; z++)
                    for (int x = x0; x <= x1; x++)
                        weights += Weight(x, z, center, radius);
                if (weights <= 0d) break;
                double depth = (amount - taken) / (weights * CellArea);
                for (int z = z0; z <= z1; z++)
                {
                    for (int x = x0; x <= x1; x++)
                    {
                        float w = Weight(x, z, center, radius);
                        if (w <= 0f) continue;
                        int i = z * size + x;
                        float cut = (float)Math.Min(sand[i], depth * w);
                        sand[i] -= cut;
                        taken += cut * CellArea;
                    }
                }
            }
            volume -= taken;
            EndingState.FieldVolume = volume;
            Game.State.removedVolume += taken;
            return (float)taken;
        }

        /// <summary>Falloff of a dig at one cell: 1 at the centre, 0 at the radius, 0 without sand.</summary>
        private float Weight(int x, int z, Vector3 center, float radius)
        {
            if (sand[z * size + x] <= 0f) return 0f;
            float dx = x * step - half - center.x;
            float dz = z * step - half - center.z;
            return Mathf.Max(0f, 1f - (dx * dx + dz * dz) / (radius * radius));
        }

        /// <summary>
        /// Clears the field but for scattered patches of the given radius, each a film of sand no
        /// deeper than it was, laid until about keep cubic metres are left; returns what was kept.
        /// </summary>
        public double Thin(double keep, float patch, float film)
        {
            if (!Ready) return 0d;
            float[] before = (float[])sand.Clone();
            Array.Clear(sand, 0, sand.Length);
            var random = new System.Random(Game.Config.sandField.seed);
            double kept = 0d;
            int reach = Mathf.CeilToInt(patch / step);
            for (int tries = 0; tries < 10000 && kept < keep; tries++)
            {
                int cx = random.Next(size);
                int cz = random.Next(size);
                for (int z = Mathf.Max(0, cz - reach); z <= Mathf.Min(size - 1, cz + reach) && kept < keep; z++)
                {
                    for (int x = Mathf.Max(0, cx - reach); x <= Mathf.Min(size - 1, cx + reach); x++)
                    {
                        int i = z * size + x;
                        float dx = (x - cx) * step;
                        float dz = (z - cz) * step;
                        if (dx * dx + dz * dz > patch * patch || sand[i] > 0f) continue;
                        sand[i] = Mathf.Min(before[i], film);
                        kept += sand[i] * CellArea;
                    }
                }
            }
            Recount();
            return volume;
        }

        /// <summary>The sand depths as bytes, for the save.</summary>
        public byte[] SandBytes()
        {
            var bytes = new byte[sand.Length * sizeof(float)];
            Buffer.BlockCopy(sand, 0, bytes, 0, bytes.Length);
            return bytes;
        }

        /// <summary>Takes back the depths SandBytes gave and recounts the volume.</summary>
        public void RestoreSand(byte[] bytes)
        {
            Buffer.BlockCopy(bytes, 0, sand, 0, bytes.Length);
            Recount();
        }

        public void Clear()
        {
            if (sand != null) Array.Clear(sand, 0, sand.Length);
            volume = 0d;
            EndingState.FieldVolume = volume;
        }
    }
}
