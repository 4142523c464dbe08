/*
 * Keeps one shared SettingsData instance, read lazily from settings.json and written back as
 * indented JSON, and notifies Changed subscribers after each save. Reading Data triggers Load on
 * first access. Load always ends with a non-null instance, falling back to field defaults when the
 * file is absent or cannot be parsed.
 */
using System;
using System.IO;
using UnityEngine;

namespace VideUnDesert.Save
{
    /// <summary>Réglages du jeu.</summary>
    [Serializable]
    public sealed class SettingsData
    {
        public int width;
        public int height;
        public float music = 0.55f;
        public float effects = 0.9f;
        public float voice = 1f;
        public float sensitivity = 1f;
        public float fieldOfView = 72f;
        public int quality = -1;
        public bool fullscreen = true;
    }

    public static class SettingsStore
    {
        public static event Action Changed;
        private static SettingsData data;
        private static string FilePath =>
            Path.Combine(Application.persistentDataPath, "settings.json");
        public static SettingsData Data
        {
            get
            {
                // Loads only while nothing is held, so later reads return the same instance, and
                // edits made through it are what Save writes.
                if (data == null) Load();
                return data;
            }
        }

        // Les domaines de rechargement Unity ne relancent plus les constructeurs statiques : sans cette remise
        // à zéro, un jeu redémarré en Play mode garde les réglages de la session précédente.
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void ResetStatics()
        {
            data = null;
            Changed = null;
        }

        public static void Load()
        {
            // Cleared first so that a parse which throws leaves null and the defaults below take
            // over; a null result from parsing is handled the same way.
            data = null;
            try
            {
                if (File.Exists(FilePath))
                    data = JsonUtility.FromJson<SettingsData>(File.ReadAllText(FilePath));
            }
            catch (Exception e)
            {
                Debug.LogWarning("Réglages illisibles, valeurs par défaut utilisées : " + e.Message);
            }
            data ??= new SettingsData();
        }

        public static void Save()
        {
            // Going through Data loads the file first if nothing is held yet, so a Save before any
            // read writes back the stored values unchanged.
            try { File.WriteAllText(FilePath, JsonUtility.ToJson(Data, true)); }
            catch (Exception e) { Debug.LogWarning("Réglages non enregistrés : " + e.Message); }
            // Raised whether or not the write succeeded, because any write exception is caught
            // just above.
            Changed?.Invoke();
        }
    }
}
