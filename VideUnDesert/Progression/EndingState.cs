/*
 * Keeps the ending's progress on the shared GameState and moves it between three stages: Playing,
 * OneGrain once the broom sweep leaves one grain, and Seen after the last grain. ApplySwept and
 * ApplyLastGrain set soldGrains and the removed volume to match. PayLastGrain, RefundLastGrain and
 * UndoLastGrain handle the last grain's price, and the static paidEarly flag makes sure it is paid
 * only once, whichever path runs first. ApplySeen and Rewind jump straight to the end or back to
 * play. Every stage change goes through SetStage, which raises StageChanged.
 */
using System;
using UnityEngine;
using VideUnDesert.Core;

namespace VideUnDesert.Progression
{
    /// <summary>
    /// L'état de fin dans la partie : quel moment joue et ce que le sol est déjà.
    /// </summary>
    public static class EndingState
    {
        public const int Playing = 0; // avant l'appui
        public const int OneGrain = 1; // le grain reste à déplacer
        public const int Seen = 2; // on y revient

        /// <summary>Montrer la scène comme s'il restait un grain, même après la fin.</summary>
        public static bool OneGrainLook { get; set; }
        /// <summary>
        /// Static fields rather than GameState fields; ResetStatics clears them along with the
        /// rest.
        /// </summary>
        static string musicOverride;
        static bool paidEarly;

        /// <summary>
        /// Stays at double.MaxValue until something assigns it, so BroomUnlocked's volume test
        /// cannot pass before then.
        /// </summary>
        public static double FieldVolume { get; set; } = double.MaxValue;

        public static event Action<int> StageChanged;

        /// <summary>
        /// SubsystemRegistration runs before the first scene loads, so these statics, including
        /// StageChanged subscribers, return to their defaults each time play starts, even without a
        /// domain reload.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void ResetStatics()
        {
            FieldVolume = double.MaxValue;
            musicOverride = null;
            paidEarly = false;
            OneGrainLook = false;
            StageChanged = null;
        }

        public static EndingConfig Config =>
            Game.Config != null ? Game.Config.ending : null;

        public static int Stage => Game.State.endingStage;
        public static bool Stopped => Stage >= OneGrain;

        /// <summary>L'étape que montre la scène seule, au masque près.</summary>
        public static int ShownStage => OneGrainLook && Stage >= Seen ? OneGrain : Stage;
        public static double ShownRemaining => OneGrainLook && Stage >= Seen ? 1d : Game.RemainingGrains;

        /// <summary>Le temps de travail : figé à la fin, en direct avant.</summary>
        public static float WorkSeconds =>
            Game.State.endSeconds > 0f ? Game.State.endSeconds : Game.State.playSeconds;

        /// <summary>Le thème d'après, sauf s'il est remplacé.</summary>
        public static string MusicId
        {
            get => musicOverride ?? (Config != null ? Config.afterMusic : string.Empty);
            set => musicOverride = value;
        }

        /// <summary>Le balai apparaît à la boutique dès le seuil d'affichage ou après l'arrêt.</summary>
        public static bool BroomVisible
        {
            get
            {
                var cfg = Config;
                return cfg != null && (Stage >= OneGrain || Game.EmptiedRatio >= cfg.broomShowRatio);
            }
        }

        /// <summary>Disponible après l'arrêt, au seuil de vidage, ou quand le terrain est presque vide.</summary>
        public static bool BroomUnlocked
        {
            get
            {
                var cfg = Config;
                if (cfg == null) return false;
                if (Stage >= OneGrain || Game.EmptiedRatio >= cfg.sweepRatio) return true;
                // Third route: the field volume is at or under sweepVolumeShare of the target
                // volume, 5 percent by default.
                return FieldVolume <=
                       Game.Config.sandField.targetVolume * (double)cfg.sweepVolumeShare;
            }
        }

        /// <summary>Retire le balai et repasse sur le meilleur outil possédé.</summary>
        public static void DropBroom(GameState state)
        {
            var cfg = Config;
            if (cfg == null || cfg.broom == null) return;
            // Removing the broom also clears its announcement flag and its grain count, so the
            // receipt's broom line reads 0 afterwards.
            state.ownedTools.Remove(cfg.broom.id);
            state.broomAnnounced = false;
            state.broomGrains = 0d;
            // The tool changes only when the broom is equipped: first to the starting tool, then
            // to the last entry of Game.Config.tools that is still owned.
            if (state.toolId != cfg.broom.id) return;
            var tools = Game.Config.tools;
            state.toolId = Game.Config.economy.startingToolId;
            for (int i = tools.Length - 1; i >= 0; i--)
            {
                if (state.ownedTools.Contains(tools[i].id))
                {
                    state.toolId = tools[i].id;
                    return;
                }
            }
        }

        public static void SetStage(int stage)
        {
            var state = Game.State;
            // Out-of-range stages are clamped to 0..2; setting the current stage again does
            // nothing and raises no event.
            stage = Mathf.Clamp(stage, Playing, Seen);
            if (state.endingStage == stage) return;
            state.endingStage = stage;
            // Any stage short of Seen clears the frozen end clock and time, so WorkSeconds goes
            // back to live play time.
            if (stage < Seen)
            {
                state.endClock = 0f;
                state.endSeconds = 0f;
            }
            state.NotifyChanged();
            StageChanged?.Invoke(stage);
        }

        /// <summary>Le volume enlevé pour qu'il ne reste que <paramref name="left"/> grains au sol.</summary>
        static double RemovedFor(GameState state, double left)
        {
            // Grains still on the ground are total minus single grains minus left. Half a grain is
            // added before dividing by GrainsPerCubicMeter to turn that count into a volume.
            return (Game.Config.economy.totalGrains - state.singleGrains - left + .5)
                   / Game.Config.GrainsPerCubicMeter;
        }

        public static double ApplySwept()
        {
            var state = Game.State;
            double total = Game.Config.economy.totalGrains;
            // Returns what the sweep banks: every unsold grain except the last. With a total of
            // 8e12 and 7.9e12 sold, that is 1e11 - 1.
            double banked = Math.Max(0d, total - 1d - state.soldGrains);
            state.carriedGrains = 0d;
            state.machineGrains = 0d;
            var cfg = Config;
            if (cfg != null && cfg.broom != null) state.ownedTools.Add(cfg.broom.id);
            state.removedVolume = RemovedFor(state, 1d);
            state.soldGrains = total - 1d;
            SetStage(OneGrain);
            // SetStage returns early without notifying when the stage is already OneGrain, so this
            // call makes sure listeners still see the new counts.
            state.NotifyChanged();
            return banked;
        }

        public static bool ApplyLastGrain()
        {
            var state = Game.State;
            double total = Game.Config.economy.totalGrains;
            // False when the last grain was already sold, in which case nothing is paid. True pays
            // lastGrainSous, unless PayLastGrain already did.
            bool delivered = state.soldGrains < total;
            state.removedVolume = RemovedFor(state, 0d);
            state.soldGrains = total;
            if (delivered && !paidEarly && Config != null) state.money += Config.lastGrainSous;
            paidEarly = false;
            state.NotifyChanged();
            return delivered;
        }

        /// <summary>Paie le dernier grain d'avance, une seule fois.</summary>
        public static bool PayLastGrain()
        {
            var state = Game.State;
            // Refuses when the price was already paid, when there is no config, or when every
            // grain is already sold.
            if (paidEarly || Config == null || state.soldGrains >= Game.Config.economy.totalGrains) return false;
            paidEarly = true;
            state.money += Config.lastGrainSous;
            state.NotifyChanged();
            return true;
        }

        /// <summary>Annulé avant le grain : la facture ne s'est pas mordue.</summary>
        public static void RefundLastGrain()
        {
            // Takes back only an advance that was actually paid; money never goes below zero.
            if (!paidEarly) return;
            paidEarly = false;
            var state = Game.State;
            state.money = Math.Max(0d, state.money - Config.lastGrainSous);
            state.NotifyChanged();
        }

        /// <summary>Remet le dernier grain au sol et reprend son prix.</summary>
        public static bool UndoLastGrain()
        {
            var state = Game.State;
            double total = Game.Config.economy.totalGrains;
            // Works only at stage OneGrain with every grain sold. The stage stays OneGrain, and
            // the price is taken back whether it was paid in advance or on delivery.
            if (Stage != OneGrain || state.soldGrains < total) return false;
            state.soldGrains = total - 1d;
            state.removedVolume = RemovedFor(state, 1d);
            if (Config != null) state.money = Math.Max(0d, state.money - Config.lastGrainSous);
            paidEarly = false;
            state.NotifyChanged();
            return true;
        }

        /// <summary>Vente en suspens : remise comme si elle n'avait jamais commencé.</summary>
        public static void Forget()
        {
            // Clears the flag and the one-grain mask but leaves money as it is, so an advance
            // already paid stays paid unless RefundLastGrain runs first.
            paidEarly = false;
            OneGrainLook = false;
        }

        /// <summary>Passe directement à la fin vue.</summary>
        public static void ApplySeen()
        {
            // From Playing it sweeps first, so the last grain always follows a one-grain state.
            // endSeconds is frozen to play time, at least one second, only when it is not already
            // set.
            if (Stage < OneGrain) ApplySwept();
            ApplyLastGrain();
            var state = Game.State;
            if (state.endSeconds <= 0f) state.endSeconds = Mathf.Max(1f, state.playSeconds);
            SetStage(Seen);
        }

        /// <summary>Revient à la partie d'avant l'arrêt.</summary>
        public static void Rewind()
        {
            // Going through SetStage also clears endClock and endSeconds; sold grains, removed
            // volume and money stay as they are.
            SetStage(Playing);
        }
    }
}
