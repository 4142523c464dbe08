/*
 * Shared sand effects. Dust emits a puff of dust motes through one particle system, created on
 * first use and again after a scene change has destroyed it.
 */
using UnityEngine;

namespace VideUnDesert.Gameplay
{
    public static class SandFx
    {
        private static ParticleSystem dust;

        /// <summary>
        /// Emits count motes spread over radius around position, drifting at velocity, each living
        /// lifetime seconds at the given opacity.
        /// </summary>
        public static void Dust(Vector3 position, float radius, int count, Vector3 velocity, float lifetime, float alpha)
        {
            if (count <= 0) return;
            if (dust == null) dust = new GameObject("Poussière").AddComponent<ParticleSystem>();
            for (int i = 0; i < count; i++)
            {
                Vector2 offset = Random.insideUnitCircle * radius;
                var emit = new ParticleSystem.EmitParams
                {
                    position = position + new Vector3(offset.x, 0f, offset.y),
                    velocity = velocity,
                    startLifetime = lifetime,
                    startSize = Mathf.Max(0.1f, radius),
                    startColor = new Color(1f, 1f, 1f, Mathf.Clamp01(alpha))
                };
                dust.Emit(emit, 1);
            }
        }
    }
}
