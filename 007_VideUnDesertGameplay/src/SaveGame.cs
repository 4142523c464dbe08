/*
 * The saved game: the GameState with the player's position and yaw as text, and the sand heights
 * compressed beside it, both through SaveStorage. The menu's Continue sets ContinueRequested and
 * the Game scene then loads the save, handing the player's pose over through HasLoadedPlayer,
 * LoadedPosition and LoadedYaw. Suppressed blocks every write while a level is being replaced.
 * Writing and reading the files are not in place yet: Save and Load refuse, and Exists only finds
 * a save left by an earlier build.
 */
using UnityEngine;
using VideUnDesert.Save;

namespace VideUnDesert.Gameplay
{
    public static class SaveGame
    {
        private const string StateFile = "partie.txt";
        private const string FieldFile = "sable.bin";

        public static bool HasLoadedPlayer { get; set; }
        public static Vector3 LoadedPosition { get; private set; }
        public static float LoadedYaw { get; private set; }
        public static bool ContinueRequested { get; set; }
        public static bool Suppressed { get; set; }

        public static bool Exists => SaveStorage.Exists(StateFile);

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void ResetStatics()
        {
            HasLoadedPlayer = false;
            LoadedPosition = Vector3.zero;
            LoadedYaw = 0f;
            ContinueRequested = false;
            Suppressed = false;
        }

        /// <summary>Writes the game with the player at this pose; false when nothing was written.</summary>
        public static bool Save(Vector3 position, float yaw)
        {
            return false;
        }

        /// <summary>Reads the save into the live state; false when there is nothing to load.</summary>
        public static bool Load()
        {
            return false;
        }

        public static void Delete()
        {
            SaveStorage.Delete(StateFile);
            SaveStorage.Delete(FieldFile);
        }
    }
}
