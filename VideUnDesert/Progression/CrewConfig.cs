/*
 * Tuning asset for hired diggers, created from the editor's asset menu. It caps how many can be
 * hired and prices each further hire on a compounding scale. It also holds the shovelling, walking
 * and site-spacing numbers. LitersPerSecond folds the dig, load and walking settings into one
 * steady rate for a given walking distance.
 */
using System;
using UnityEngine;

namespace VideUnDesert.Progression
{
    [CreateAssetMenu(menuName = "Vide un désert/Équipe", fileName = "CrewConfig")]
    public sealed class CrewConfig : ScriptableObject
    {
        public string id = "ouvrier";
        public string displayName = "Ouvrier";
        [TextArea] public string description;
        public int maxWorkers = 12;

        public double basePrice = 8e6;
        public double priceGrowth = 1.3;

        /// <summary>What a man's shovel lifts at once, which also fixes how
        /// long he spends bending.</summary>
        public float strokeLiters = 6f;
        /// <summary>A wheelbarrow's worth, which is what he works to fill.</summary>
        public float loadLiters = 60f;

        public float walkSpeed = 3.1f;
        public float loadedSpeed = 2.5f;

        public float digSpeed = 1.5f;

        public float tossPhase = 0.62f;

        public float strikePhase = 0.3f;

        public float digRadius = 0.5f;

        public float siteRadius = 8f;

        public float spacing = 3f;

        public float searchRadius = 22f;

        public float standBack = 0.95f;

        public float flagDistance = 17f;
        public float flagRange = 45f;

        public Sprite icon;

        public double PriceFor(int hired)
        {
            // Price grows by priceGrowth for each man already hired and is rounded to the nearest
            // hundred thousand. With the defaults, hired 1 gives 10,400,000, and hired 2 gives
            // 13,520,000, which rounds to 13,500,000.
            return Math.Round(basePrice * Math.Pow(priceGrowth, hired) / 1e5) * 1e5;
        }

        /// <summary>The sand moved by a load of the given size, given how far it has to be walked.</summary>
        public float LitersPerSecond(float walkMeters)
        {
            // This is strokes per load at three units each, sped up by digSpeed. The 0.1 floors
            // keep a zero setting from dividing by zero. With the defaults, ceil(60 / 6) = 10
            // strokes × 3 / 1.5 = 20 seconds.
            float digSeconds = Mathf.Ceil(loadLiters / Mathf.Max(0.1f, strokeLiters)) * 3f
                           / Mathf.Max(0.1f, digSpeed);
            // A trip counts the dig, the distance once at walkSpeed and once at loadedSpeed, and a
            // fixed 2.2 s. At 10 m with the defaults that is 20 + 3.23 + 4 + 2.2 ≈ 29.4 s, or
            // about 2.04 liters per second.
            float seconds = digSeconds
                + walkMeters / walkSpeed + walkMeters / loadedSpeed
                + 2.2f;
            return loadLiters / seconds;
        }
    }
}
