/*
 * Plain serializable data for each buildable installation and each placed one. StructureDefinition
 * holds the tuning for one kind and is found by its id. StructureState records a placed piece by
 * that same id and its ground position, with a second point used by belts.
 */
using System;
using UnityEngine;

namespace VideUnDesert.Progression
{
    /// <summary>
    /// One kind of installation.
    /// </summary>
    public enum StructureKind
    {
        /// <summary>
        /// Unity serializes enum fields as their integer value, so these numbers must stay fixed
        /// once assets or saves refer to them.
        /// </summary>
        Relay = 0,
        Pump = 1,
        Claim = 2,
        Conveyor = 3,
        Extractor = 4,
        Crane = 5,
        Drones = 6,
        Pivot = 7,
        Hydraulic = 8,
    }

    [Serializable]
    public sealed class StructureDefinition
    {
        public string id;
        public StructureKind kind;
        public string title;
        [TextArea] public string description;
        public Sprite icon;
        public GameObject prefab;
        public double basePrice;
        /// <summary>
        /// Each owned piece of this kind multiplies the price by this factor.
        /// </summary>
        public double priceGrowth = 2.0;
        public int baseSlots = 2;
        public float radius = 2.2f;
        public float litersPerSecond;
        public float fullDepth = 3.0f;
        public float footprint = 1.4f;
        public bool industry;
        public int minLevel = 3;
        public float reach;
        public float maxLength;
        public float cycleLiters;
        public float cycleSeconds = 6.0f;
        public int units;
        public string rate;
    }

    [Serializable]
    public sealed class StructureState
    {
        public string id;
        public float x;
        public float z;
        public float x2; // second end for a belt
        public float z2;
    }
}
