/*
 * Stand-in for the engine's Cinemachine package: virtual cameras with a priority, an impulse
 * source that does nothing, and a brain that puts its Camera where the live
 * virtual camera of highest priority is.
 */
using UnityEngine;

namespace Unity.Cinemachine
{
    public sealed class CinemachineCamera : MonoBehaviour
    {
        private static int enableCount;
        internal int enabledAt;

        public int Priority { get; set; }

        private void OnEnable() => enabledAt = ++enableCount;

        internal static void Reset() => enableCount = 0;
    }

    public sealed class CinemachineImpulseSource : MonoBehaviour
    {
        public void GenerateImpulseWithForce(float force)
        {
        }
    }

    [DefaultExecutionOrder(10000)]
    public sealed class CinemachineBrain : MonoBehaviour
    {
        private void LateUpdate()
        {
            Camera lens = GetComponent<Camera>();
            if (lens == null) return;
            CinemachineCamera best = null;
            foreach (CinemachineCamera candidate in FindObjectsByType<CinemachineCamera>())
            {
                if (candidate.isActiveAndEnabled && (best == null || candidate.Priority > best.Priority
                    || (candidate.Priority == best.Priority && candidate.enabledAt > best.enabledAt)))
                {
                    best = candidate;
                }
            }
            if (best != null)
            {
                lens.transform.SetPositionAndRotation(best.transform.position, best.transform.rotation);
            }
        }
    }
}
