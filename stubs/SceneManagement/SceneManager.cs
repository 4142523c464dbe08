/*
 * Stand-in for the engine's SceneManager: scenes are built by code registered under a name
 * (Register, stand-in only); LoadScene swaps to one at the start of the next frame.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();

        // Stand-in only: the name of the scene loaded last, or null before any.
        public static string LoadedScene { get; internal set; }

        // Stand-in only: the code that builds a scene (its objects, components and wiring).
        public static void Register(string name, Action build) => builders[name] = build;

        public static void LoadScene(string sceneName)
        {
            if (sceneName == null || !builders.ContainsKey(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been registered.");
                return;
            }
            Engine.pendingScene = sceneName;
        }
    }
}
