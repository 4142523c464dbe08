/*
 * Stand-in for the engine's ParticleSystem: nothing is simulated or kept.
 */
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        public struct EmitParams
        {
            public Vector3 position;
            public Vector3 velocity;
            public float startLifetime;
            public float startSize;
            public Color32 startColor;
        }

        public struct Particle
        {
            public Vector3 position;
            public Color32 startColor;
            public float startSize;
            public float remainingLifetime;
            public float startLifetime;
            public float rotation;
        }

        /// <summary>
        /// Emit adds no particles in this stub, whereas Unity's Emit spawns count particles.
        /// </summary>
        public void Emit(int count)
        {
        }

        public void Emit(EmitParams emitParams, int count)
        {
        }

        public void SetParticles(Particle[] particles, int size)
        {
        }
    }
}
