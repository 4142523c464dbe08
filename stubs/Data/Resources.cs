/*
 * Stand-in for the engine's Resources: assets are JSON files under Assets/Resources beside the
 * program. A ScriptableObject is read from its file; a component type gives a prefab GameObject
 * with that component filled from the file. Each path is loaded once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly string Root = Path.Combine(AppContext.BaseDirectory, "Assets", "Resources");
        internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object
        {
            if (cache.TryGetValue(path, out Object hit) && hit is T known && Object.Alive(known)) return known;
            string file = Path.Combine(Root, path + ".json");
            if (!File.Exists(file)) return null;
            string json = File.ReadAllText(file);
            string name = Path.GetFileName(path);
            Object asset;
            if (typeof(Component).IsAssignableFrom(typeof(T)))
            {
                Component c = Engine.CreatePrefab(name).AddComponent(typeof(T));
                JsonConvert.PopulateObject(json, c, UnityContract.Settings);
                asset = c;
            }
            else
            {
                asset = (Object)JsonConvert.DeserializeObject(json, typeof(T), UnityContract.Settings);
                asset.name = name;
            }
            cache[path] = asset;
            return (T)asset;
        }
    }
}
