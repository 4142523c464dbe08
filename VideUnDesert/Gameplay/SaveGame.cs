/*
 * The saved game: the GameState with the player's position and yaw as text, and the sand depths
 * compressed beside it, both through SaveStorage. The menu's Continue sets ContinueRequested and
 * the Game scene then loads the save, handing the player's pose over through HasLoadedPlayer,
 * LoadedPosition and LoadedYaw. Suppressed blocks every write while a level is being replaced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using VideUnDesert.Progression;
using VideUnDesert.Save;

namespace VideUnDesert.Gameplay
{
    public static class SaveGame
    {
        private const string StateFile = "partie.txt";
        private const string FieldFile = "sable.bin";

        /// <summary>What the serializer leaves out of GameState (its readonly collections), and the pose.</summary>
        [Serializable]
        private sealed class Extras
        {
            public Vector3 position;
            public float yaw;
            public string[] research, perks, held, delivered, stock, ownedTools, ownedContainers, ownedMachines;
            public int[] taken;
            public OrderState[] orders;
            public Milestone[] milestones;
            public StructureState[] structures;
        }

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
            if (Suppressed) return false;
            GameState state = Game.State;
            var extras = new Extras
            {
                position = position,
                yaw = yaw,
                research = state.research.ToArray(),
                perks = state.perks.ToArray(),
                held = state.held.ToArray(),
                delivered = state.delivered.ToArray(),
                stock = state.stock.ToArray(),
                ownedTools = state.ownedTools.ToArray(),
                ownedContainers = state.ownedContainers.ToArray(),
                ownedMachines = state.ownedMachines.ToArray(),
                taken = state.taken.ToArray(),
                orders = state.orders.ToArray(),
                milestones = state.milestones.ToArray(),
                structures = state.structures.ToArray(),
            };
            // One line of the state's own fields, one line of the rest.
            SaveStorage.WriteText(StateFile, JsonUtility.ToJson(state) + "\n" + JsonUtility.ToJson(extras));
            SandField field = SandField.Instance;
            if (field != null && field.Ready) SaveStorage.WriteCompressed(FieldFile, field.SandBytes());
            return true;
        }

        /// <summary>Reads the save into the live state; false when there is nothing to load.</summary>
        public static bool Load()
        {
            if (!Exists) return false;
            string[] lines = SaveStorage.ReadText(StateFile).Split('\n');
            var state = new GameState();
            JsonUtility.FromJsonOverwrite(lines[0], state);
            Extras extras = JsonUtility.FromJson<Extras>(lines[1]);
            // The collections are readonly: they are filled, not replaced.
            Fill(state.research, extras.research);
            Fill(state.perks, extras.perks);
            Fill(state.held, extras.held);
            Fill(state.delivered, extras.delivered);
            Fill(state.stock, extras.stock);
            Fill(state.ownedTools, extras.ownedTools);
            Fill(state.ownedContainers, extras.ownedContainers);
            Fill(state.ownedMachines, extras.ownedMachines);
            Fill(state.taken, extras.taken);
            Fill(state.orders, extras.orders);
            Fill(state.milestones, extras.milestones);
            Fill(state.structures, extras.structures);
            Game.Replace(state);

            SandField field = SandField.Instance;
            if (field != null && field.Ready && SaveStorage.Exists(FieldFile))
            {
                field.RestoreSand(SaveStorage.ReadCompressed(FieldFile));
            }
            LoadedPosition = extras.position;
            LoadedYaw = extras.yaw;
            HasLoadedPlayer = true;
            return true;
        }

        private static void Fill<T>(ICollection<T> into, T[] items)
        {
            if (items == null) return;
            foreach (T item in items) into.Add(item);
        }

        public static void Delete()
        {
            SaveStorage.Delete(StateFile);
            SaveStorage.Delete(FieldFile);
        }
    }
}
