/*
 * Stand-in for the engine's Application: a player build (not the editor) whose data folder is
 * VIDEUNDESERT_DATA or the user's local application data; Quit asks the engine loop to stop.
 */
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static bool isEditor => false;

        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("VIDEUNDESERT_DATA");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "VideUnDesert");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static void Quit() => Engine.QuitRequested = true;
    }
}
