/*
 * Stand-in for the engine's Resources: assets are JSON files under Assets/Resources. A
 * ScriptableObject (or any data class) is read from its file; a component type gives a prefab
 * GameObject with that component filled from the file. Each path is loaded once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Resources
    {
        private static string root;
        internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        // Stand-in only: the folder holding the assets; setting it forgets what was loaded.
        public static string Root
        {
            get => root ??= FindRoot();
            set
            {
                root = value;
                cache.Clear();
            }
        }

        private static string FindRoot()
        {
            string beside = Path.Combine(AppContext.BaseDirectory, "Assets", "Resources");
            if (Directory.Exists(beside)) return beside;
            for (var dir = new DirectoryInfo(Directory.GetCurrentDirectory()); dir != null; dir = dir.Parent)
            {
                string candidate = Path.Combine(dir.FullName, "Assets", "Resources");
                if (Directory.Exists(candidate)) return candidate;
            }
            return beside;
        }

        public static T Load<T>(string path) where T : Object
        {
            if (cache.TryGetValue(path, out Object hit) && hit is T known && Object.Alive(known)) return known;
            string file = Path.Combine(Root, path + ".json");
            if (!File.Exists(file)) return null;
            string json = File.ReadAllText(file);
            string name = Path.GetFileName(path);
            Object asset;
            if (typeof(T) == typeof(GameObject))
            {
                asset = Engine.CreatePrefab(name);
            }
            else if (typeof(Component).IsAssignableFrom(typeof(T)))
            {
                Component c = Engine.CreatePrefab(name).AddComponent(typeof(T));
                JsonConvert.PopulateObject(json, c, UnityContract.Settings);
                asset = c;
            }
            else
            {
                asset = (Object)JsonConvert.DeserializeObject(json, typeof(T), UnityContract.Settings);
                if (asset is ScriptableObject)
                {
                    asset.name = name;
                }
            }
            cache[path] = asset;
            return (T)asset;
        }
    }
}
