/*
 * Stand-in for the ending's cinematic side of the last grain's effects: the beacon over the funnel
 * and the ring wave when the grain goes in. It holds the values the ending reports read, at rest.
 */
using UnityEngine;

namespace VideUnDesert.Gameplay
{
    public sealed class LastGrainFx : MonoBehaviour
    {
        public static LastGrainFx Instance { get; private set; }

        public float BeaconShown { get; private set; }
        public bool RingPlaying { get; private set; }

        private void Awake()
        {
            Instance = this;
        }

        private void OnDestroy()
        {
            if (Instance == this) Instance = null;
        }
    }
}
