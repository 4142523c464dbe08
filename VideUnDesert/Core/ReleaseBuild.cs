/*
 * Decides on every read whether release rules apply, combining the Simulate switch with Unity's
 * debug-build flag.
 */
using UnityEngine;

namespace VideUnDesert.Core
{
    // Release behaviour applies outside editor and development builds, or when
    // Simulate forces it for checks. Cheats stay off.
    public static class ReleaseBuild
    {
        public static bool Simulate;
        public const bool Cheats = false;
        public static bool Active { get { return Simulate || !Debug.isDebugBuild; } }
    }
}
