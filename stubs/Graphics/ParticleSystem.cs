/*
 * Stand-in for the engine's ParticleSystem: nothing is simulated; it counts what was emitted or
 * set, and whether it plays.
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

        public int particleCount { get; private set; }
        public bool isPlaying { get; private set; }

        public void Emit(int count) => particleCount += count;
        public void Emit(EmitParams emitParams, int count) => particleCount += count;
        public void SetParticles(Particle[] particles, int size) => particleCount = size;
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }
}
