/*
 * Stand-in for the ending's cinematic side of the last grain: the single grain shown in close-up,
 * held in Marcel's hand and ridden up the funnel. It holds the values the ending reports read, at
 * rest - hidden, held by nothing - and its position is its transform's.
 */
using UnityEngine;

namespace VideUnDesert.Gameplay
{
    public sealed class HeroGrain : MonoBehaviour
    {
        public static HeroGrain Instance { get; private set; }

        public bool Shown { get; private set; }
        public Transform Holder { get; private set; }
        public float Visible { get; private set; }
        public Vector3 Position => transform.position;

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
