/*
 * Stand-in for the engine's Shader globals: names map to stable ids; values are taken, not kept.
 */
namespace UnityEngine
{
    public sealed class Shader : Object
    {
        public static int PropertyToID(string name) => name.GetHashCode();

        public static void SetGlobalFloat(int nameID, float value)
        {
        }

        public static void SetGlobalVector(int nameID, Vector4 value)
        {
        }
    }
}
