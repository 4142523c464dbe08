/*
 * Keeps one debug-menu flag in a static property that every scene can read and set.
 */
using UnityEngine;

namespace VideUnDesert.Core
{
    // Cross-scene debug-menu flags.
    public static class DebugState
    {
        public static bool MenuOpen { get; set; }

        /// <summary>
        /// Runs at subsystem registration, before any scene loads, so a true left from an earlier
        /// play session is cleared.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void ResetStatics()
        {
            MenuOpen = false;
        }
    }
}
