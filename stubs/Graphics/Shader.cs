/*
 * Stand-in for the engine's Shader globals: names map to stable ids, and global values are kept
 * in a table that can be read back.
 */
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        internal static readonly Dictionary<int, object> globals = new Dictionary<int, object>();

        private Shader()
        {
        }

        public static int PropertyToID(string name)
        {
            if (!ids.TryGetValue(name, out int id))
            {
                id = ids.Count + 1;
                ids[name] = id;
            }
            return id;
        }

        public static void SetGlobalFloat(int nameID, float value) => globals[nameID] = value;
        public static void SetGlobalVector(int nameID, Vector4 value) => globals[nameID] = value;
        public static float GetGlobalFloat(int nameID) => globals.TryGetValue(nameID, out object v) && v is float f ? f : 0f;
        public static Vector4 GetGlobalVector(int nameID) => globals.TryGetValue(nameID, out object v) && v is Vector4 f ? f : Vector4.zero;
    }
}
