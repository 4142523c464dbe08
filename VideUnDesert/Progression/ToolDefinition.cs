/*
 * Tuning asset for one tool. It sets how much sand the tool moves per action or per second, its
 * price and energy draw, and how its held model is posed, animated and heard at rest, in use and
 * while charging. It holds data only and runs no logic.
 */
using UnityEngine;

namespace VideUnDesert.Progression
{
    /// <summary>
    /// One kind of tool. Shared, parameterised behaviours; each instance is an asset
    /// so the inspector can tune it without a recompile.
    /// </summary>
    public enum ToolKind
    {
        Pick,
        Scoop,
        Suction,
        Sweep,
    }

    /// <summary>
    /// The attribute adds an entry to Unity's Create menu, so each tool is its own asset that can
    /// be edited in the inspector.
    /// </summary>
    [CreateAssetMenu(menuName = "Vide un désert/Outil", fileName = "Tool")]
    public sealed class ToolDefinition : ScriptableObject
    {
        public string id;
        public string displayName;
        [TextArea] public string description;
        /// <summary>
        /// Tier is a plain integer; nothing here enforces an order or a range.
        /// </summary>
        public int tier;
        public ToolKind kind;
        public float litersPerAction; // pick and scoop
        public float litersPerSecond; // suction and sweep
        public float energyPerSecond; // suction drain
        /// <summary>
        /// Stored as a double, like structure base prices, so it can be compared directly with
        /// money.
        /// </summary>
        public double price;
        public GameObject viewModel;
        public Sprite icon;
        // Where the model rests while worn.
        public Vector3 viewPosition = new Vector3(0.22f, -0.20f, 0.50f);
        public Vector3 viewEuler;
        public float actionsPerSecond = 2.0f;
        public float dustCount = 0f;
        public float flyingGrains = 0f;
        public float capacityBonusLiters = 0f;
        public float radius = 0.2f;
        public float range = 2.6f;
        public float impulse = 0.05f;
        // The use pose: a glance down at the bed and back.
        public Vector3 usePosition = new Vector3(0f, -0.04f, 0.08f);
        public Vector3 useEuler = new Vector3(18f, 0f, 0f);
        public float useDuration = 0.25f;
        public float tipOffset = 0.10f;
        public int burstCount = 12;
        // Sweep / suction sensations.
        public string loopCue = "aspirateur";
        public float spoolSeconds = 0.12f;
        public float spoolDownSeconds = 0.25f;
        public float vortexGrains;
        public float vortexHeight = 0.5f;
        public float fieldOfViewKick;
        public float shake = 0.0022f;
        public float sway;
        public float rumble;
        public Vector3 chargePosition;
        public Vector3 chargeEuler;
        public Vector3 restPosition;
        public Vector3 restEuler;
        public string chargeCue;
        public string startCue;
        public string stopCue;
        public string strikeCue;
    }
}
