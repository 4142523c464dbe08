/*
 * Stand-in for the ending's cinematic side of Marcel: the actor who leaves his stall, walks with
 * the player, shows the tweezers and hands over the last grain. It holds the values the ending
 * reports read, at rest - at home, not taken, not moving - with his home position from Awake, his
 * head 1.7 m above his feet and his hand point. His GameObject carries a MerchantHead and an
 * Animator child.
 */
using UnityEngine;

namespace VideUnDesert.Gameplay
{
    public sealed class MarcelActor : MonoBehaviour
    {
        public static MarcelActor Instance { get; private set; }

        [SerializeField] private Transform hand;

        public bool Taken { get; private set; }
        public bool AtHome { get; private set; } = true;
        public bool Moving { get; private set; }
        public bool TweezersShown { get; private set; }
        public Vector3 HomePosition { get; private set; }
        public Vector3 HeadPosition => transform.position + Vector3.up * 1.7f;
        public Transform HandPoint => hand;

        private void Awake()
        {
            Instance = this;
            HomePosition = transform.position;
        }

        private void OnDestroy()
        {
            if (Instance == this) Instance = null;
        }
    }
}
