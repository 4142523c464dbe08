/*
 * Every second of play, checks the game state against a fixed set of achievements and records each
 * one the first time it holds, stamped with the play seconds at that moment. The achievements are
 * owned priced tools and containers, machines, workers, Marcel levels, first structures, the whole
 * research tree, shares of emptied desert and the ending stages. The state's milestone list is
 * both the record and the duplicate check, since a label already in it is never added again. Any
 * pass that adds something rewrites the whole list to a UTF-8 text file under the persistent data
 * path, and Report gives the same lines for display.
 */
using System;
using System.Text;
using UnityEngine;
using VideUnDesert.Core;

namespace VideUnDesert.Progression
{
    // A technical log of the campaign: when each step was reached, written next to the save so
    // someone can be told how long it took.
    public static class Milestones
    {
        public const string FileName = "etapes.txt";

        /// <summary>
        /// Countdown to the next check. It starts at zero, so the first Tick checks at once, and it
        /// is set back to one second after each check.
        /// </summary>
        static float timer;

        /// <summary>
        /// Statics outlive a play session in the editor when domain reload is off, so the countdown
        /// is cleared here and the first Tick of a new session checks at once.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void ResetStatics()
        {
            timer = 0f;
        }

        public static string FilePath => System.IO.Path.Combine(Application.persistentDataPath, FileName);

        public static void Tick(float dt)
        {
            // Counts down by frame time, so at 60 frames a second about sixty ticks pass between
            // checks.
            timer -= dt;
            if (timer > 0f)
                return;
            timer = 1f;

            var state = Game.State;
            var config = Game.Config;
            // The timer has already been reset, so a missing state or config is retried one second
            // later rather than every frame.
            if (state == null || config == null)
                return;

            // Only set when a Note added a new entry, so a pass that finds nothing new never
            // touches the disk.
            bool changed = false;

            // What there was to reach.
            if (config.tools != null)
                foreach (var tool in config.tools)
                    if (tool != null && tool.price > 0 && state.ownedTools.Contains(tool.id))
                        changed |= Note("Outil : " + tool.displayName);

            // As with tools, containers with a price of zero are left out, so anything owned for
            // free is never logged.
            if (config.containers != null)
                foreach (var container in config.containers)
                    if (container != null && container.price > 0 && state.ownedContainers.Contains(container.id))
                        changed |= Note("Contenant : " + container.displayName);

            // Machines have no price filter, so every owned machine counts.
            if (config.machines != null)
                foreach (var machine in config.machines)
                    if (machine != null && state.ownedMachines.Contains(machine.id))
                        changed |= Note("Machine : " + machine.displayName);

            if (state.workers >= 1)
                changed |= Note("Premier ouvrier");
            // Reaching or passing the configured maximum counts as complete.
            if (config.crew != null && state.workers >= config.crew.maxWorkers)
                changed |= Note("Équipe complète");

            // One milestone per level from 2 up, with level 1 skipped. If several levels are
            // gained between two checks, they all get the same timestamp.
            for (int level = 2; level <= state.marcelLevel; level++)
                changed |= Note("Marcel niveau " + level);

            // Owns counts a structure whether it is placed or only bought and waiting in stock.
            if (config.structures != null && config.structures.definitions != null)
                foreach (var definition in config.structures.definitions)
                    if (definition != null && Owns(state, definition.id))
                        changed |= Note("Première pose : " + definition.title);

            // Compares counts rather than ids: the milestone fires once the number of researched
            // entries reaches the number of nodes.
            if (config.research != null && config.research.nodes != null && state.research.Count >= config.research.nodes.Length)
                changed |= Note("Toute la recherche");

            // The desert, in shares.
            double share = Game.EmptiedRatio * 100.0;
            // The share runs from 0 to 100, and every threshold it meets is noted. At 30 %, for
            // example, the 1, 10 and 25 labels hold and the rest wait.
            foreach (int pct in Shares)
                if (share >= pct)
                    changed |= Note("Désert vidé à " + pct + " %");

            // The ending stages build on each other, so stage 2 notes both labels in the same pass
            // if the first was not noted yet.
            if (state.endingStage >= EndingState.OneGrain)
                changed |= Note("Désert balayé");
            if (state.endingStage >= EndingState.Seen)
                changed |= Note("Fin vue");

            if (changed)
                Write(state);
        }

        /// <summary>
        /// Placed structures are searched first, and then the stock of bought but unplaced ones.
        /// </summary>
        static bool Owns(GameState state, string id)
        {
            for (int i = 0; i < state.structures.Count; i++)
                if (state.structures[i] != null && state.structures[i].id == id)
                    return true;
            return state.stock.Contains(id);
        }

        /// <summary>
        /// The label is the milestone's identity, and the search is linear. A label built from a
        /// display name that later changes counts as a new milestone.
        /// </summary>
        static bool Note(string label)
        {
            var state = Game.State;
            for (int i = 0; i < state.milestones.Count; i++)
                if (state.milestones[i].label == label)
                    return false;

            // Stamped with the state's accumulated play seconds, not wall-clock time.
            state.milestones.Add(new Milestone { label = label, seconds = state.playSeconds });
            return true;
        }

        public static string Format(float seconds)
        {
            // Rounds to the nearest second and clamps negatives to zero. For example, 3725.4
            // becomes 3725, which is 1 h 02 min 05 s, and 125 becomes 2 min 05 s.
            int total = Mathf.Max(0, Mathf.RoundToInt(seconds));
            int h = total / 3600, m = (total / 60) % 60, s = total % 60;
            return h > 0 ? h + " h " + m.ToString("00") + " min " + s.ToString("00") + " s"
                         : m + " min " + s.ToString("00") + " s";
        }

        // The same lines the log file gets, for somewhere a reader is actually looking.
        public static string Report(int last = 0)
        {
            var all = Game.State.milestones;
            var text = new StringBuilder();
            // A positive last keeps only the newest entries: with 10 entries and last = 3, start
            // is 7. A last larger than the count clamps to 0, and zero or less means everything.
            int start = last > 0 ? Mathf.Max(0, all.Count - last) : 0;
            for (int i = start; i < all.Count; i++)
                text.Append(Format(all[i].seconds).PadLeft(16)).Append("   ").Append(all[i].label).Append('\n');
            return text.ToString();
        }

        static void Write(GameState state)
        {
            try
            {
                // The file is rebuilt from the full list every time, so it always matches the
                // state rather than growing by appends.
                var text = new StringBuilder();
                text.Append("Vide un désert : étapes de la partie (temps de jeu)\n\n");
                text.Append(Report());
                System.IO.File.WriteAllText(FilePath, text.ToString(), Encoding.UTF8);
            }
            catch (Exception exception)
            {
                // A failed write only logs a warning. The milestone stays in the state, and the
                // next new milestone rewrites the whole file, including it.
                Debug.LogWarning("Étapes : écriture impossible (" + exception.Message + ")");
            }
        }

        /// <summary>
        /// Checked in ascending order, so lower shares are always logged before higher ones.
        /// </summary>
        static readonly int[] Shares = { 1, 10, 25, 50, 75, 85, 95 };
    }

    /// <summary>
    /// Stored in the state's milestone list. seconds is play time, not wall-clock time.
    /// </summary>
    [Serializable]
    public sealed class Milestone
    {
        public string label;
        public float seconds;
    }
}
