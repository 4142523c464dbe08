/*
 * Stand-in for the ending's cinematic side of the world at night: the ember jar and its light, the
 * oil lamp, the tide, the ribbon of stars, the night and tide sounds and the darkness. It holds the
 * values the ending reports read, at rest - jar cold, lamp out, no water, no ribbon, silence.
 */
using UnityEngine;

namespace VideUnDesert.Gameplay
{
    public sealed class EndingWorld : MonoBehaviour
    {
        public static EndingWorld Instance { get; private set; }

        public EmberJar Jar { get; } = new EmberJar();
        public OilLamp Lamp { get; } = new OilLamp();
        public Tide Tide { get; } = new Tide();
        public StarRibbon Ribbon { get; } = new StarRibbon();
        public float NightSound { get; private set; }
        public float TideSound { get; private set; }
        public float Darkness { get; private set; }

        private void Awake()
        {
            Instance = this;
        }

        private void OnDestroy()
        {
            if (Instance == this) Instance = null;
        }

        /// <summary>The jar of embers: how full it glows, and how strongly.</summary>
        public sealed class EmberJar
        {
            public float Level { get; private set; }
            public float Power { get; private set; }
        }

        /// <summary>The oil lamp by the stall.</summary>
        public sealed class OilLamp
        {
            public bool Shown { get; private set; }
        }
    }
}
