/*
 * Stand-in for the ending's cinematic side of the close-up: the depth-of-field and framing weight
 * that isolates the grain and blurs the night. It holds the value the ending reports read, at
 * rest (no close-up).
 */
using UnityEngine;

namespace VideUnDesert.Gameplay
{
    public sealed class CloseUp : MonoBehaviour
    {
        public static CloseUp Instance { get; private set; }

        public float Weight { get; private set; }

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
