/*
 * Settings for the terrain. They cover the grid's resolution and size, the sand volume and slope
 * relaxation, dune relief, and the pad as a cylinder with two rounded boxes cut out. They also
 * place the pit and set the chunking and detail distances of the far desert. Only PadHeight is
 * computed; every other value is plain data.
 */
using UnityEngine;

namespace VideUnDesert.Progression
{
    // The stage itself: the sand field, the pad and pit on it, and the desert around it.
    [CreateAssetMenu(menuName = "Vide un désert/Champ de sable", fileName = "SandFieldConfig")]
    public sealed class SandFieldConfig : ScriptableObject
    {
        // The flat zone of the pad: base depth plus the rise between it and the neighbouring sand.
        public float PadHeight => baseSandDepth + padRise;

        /// <summary>
        /// With the defaults, 1024 samples across 160 units give a spacing of 0.15625.
        /// </summary>
        public int resolution = 1024;
        public float worldSize = 160f;
        public float targetVolume = 128000f;
        public float reposeAngle = 33f;        // fine sand's angle of repose
        /// <summary>
        /// Relaxation passes, with relaxBudget as a separate cap set beside them.
        /// </summary>
        public int relaxIterations = 6;
        public int relaxBudget = 700000;
        public int seed = 7;

        // Natural relief of the desert.
        public float baseSandDepth = 3.2f;    // uniform sand everywhere, under all layers.
        public float duneHeight = 7.5f;
        public float duneWavelength = 42f;
        /// <summary>
        /// Not unit length as given; its length is about 0.99.
        /// </summary>
        public Vector2 windDirection = new Vector2(0.86f, 0.5f);
        public float rimStart = 0.7f;        // distance (0 disk..1 rim circle) where the plateau begins
        public float rimEnd = 0.93f;         // and where it is fully up

        // The pad: one cylinder, with rounded boxes cut from it.
        public Vector2 padCenter = new Vector2(0f, 6f);
        public float padRadius = 9f;
        public Vector2 padBoxOffset = new Vector2(0.1f, -4.45f);
        public Vector2 padBoxHalf = new Vector2(2.65f, 1.62f);
        public Vector2 padBoxOffsetB = new Vector2(-0.5f, -0.75f);
        public Vector2 padBoxHalfB = new Vector2(1.75f, 0.85f);
        public float padBoxRound = 0.30f;
        // How far the pad stands above the base sand depth.
        public float padRise = 0.2f;
        public int layoutVersion = 6;

        // The band around the pad.
        public float padSkirt = 15f;
        // The pit.
        public Vector2 jarCenter = new Vector2(0f, -44f);
        public float jarPadRadius = 13.4f;

        // The distant desert, past the field.
        public float outerSize = 1800f;      // square extent, metres
        public int chunkCells = 64;          // cells per chunk edge
        public float lod1Distance = 45f;
        /// <summary>
        /// Kept above lod1Distance so the two bands stay in order.
        /// </summary>
        public float lod2Distance = 100f;
    }
}
