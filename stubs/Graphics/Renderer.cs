/*
 * Stand-in for the engine's renderers: shadow settings, stored only.
 */
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public ShadowCastingMode shadowCastingMode { get; set; }
        public bool receiveShadows { get; set; }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off
    }
}
