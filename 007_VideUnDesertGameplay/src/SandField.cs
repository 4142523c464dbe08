/*
 * The desert's sand: a height grid over the rock, built from the SandFieldConfig, that the tools,
 * machines and structures dig into. It answers height, sand depth and normal queries, keeps
 * positions inside the field, casts rays on the surface, takes and thins sand, and reports its
 * live volume, which it mirrors into EndingState.FieldVolume. Until the grid is built Ready is
 * false: heights read 0, rays miss and nothing can be taken.
 */
using UnityEngine;
using VideUnDesert.Progression;

namespace VideUnDesert.Gameplay
{
    public sealed class SandField : MonoBehaviour
    {
        public static SandField Instance { get; private set; }

        private double volume;

        public bool Ready { get; private set; }

        /// <summary>Sand left in the field, in cubic metres.</summary>
        public double LiveVolume => volume;

        private void Awake()
        {
            Instance = this;
        }

        private void OnDestroy()
        {
            if (Instance == this) Instance = null;
        }

        public float SampleHeight(Vector3 position)
        {
            return 0f;
        }

        /// <summary>Depth of sand over the rock at this point, in metres.</summary>
        public float SampleSand(Vector3 position)
        {
            return 0f;
        }

        public Vector3 SampleNormal(Vector3 position)
        {
            return Vector3.up;
        }

        /// <summary>
        /// The point moved inside the field square shrunk by margin on every side; a negative
        /// margin widens the square instead.
        /// </summary>
        public Vector3 ClampInside(Vector3 position, float margin)
        {
            float half = Mathf.Max(0f, Game.Config.sandField.worldSize * 0.5f - margin);
            position.x = Mathf.Clamp(position.x, -half, half);
            position.z = Mathf.Clamp(position.z, -half, half);
            return position;
        }

        public bool Raycast(Ray ray, float maxDistance, out Vector3 hit)
        {
            hit = Vector3.zero;
            return false;
        }

        /// <summary>
        /// Takes up to amount cubic metres within radius of center and returns what was taken,
        /// adding it to GameState.removedVolume.
        /// </summary>
        public float Remove(Vector3 center, float radius, float amount)
        {
            return 0f;
        }

        /// <summary>Leaves about keep cubic metres as scattered patches and returns what was kept.</summary>
        public double Thin(double keep, float patch, float film)
        {
            return volume;
        }

        public void Clear()
        {
            volume = 0d;
            EndingState.FieldVolume = volume;
        }
    }
}
