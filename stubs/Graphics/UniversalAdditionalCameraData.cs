/*
 * Stand-in for the engine's render pipeline (URP) per-camera data: settings stored only.
 */
namespace UnityEngine.Rendering.Universal
{
    public sealed class UniversalAdditionalCameraData : MonoBehaviour
    {
        public bool renderPostProcessing { get; set; }
    }
}
