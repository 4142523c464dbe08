/*
 * The broom's single stroke. It can start once the broom is unlocked, on a ready field not yet
 * swept (the broom in hand is the tool's own check). Begin settles the loads in transit; then a
 * ring grows from the strike over sweepRingSeconds, taking the sand it passes, while the grains
 * are paid in steps of payEvery across the credit window. After sweepSeconds, or on demand,
 * Complete counts the broom's grains, clears the field, moves the ending to its one-grain stage,
 * stops the site and pays whatever of the banked grains the stroke had not paid yet.
 */
using System;
using UnityEngine;
using VideUnDesert.Audio;
using VideUnDesert.Core;
using VideUnDesert.Progression;

namespace VideUnDesert.Gameplay
{
    public sealed class GrandSweep : MonoBehaviour
    {
        public static GrandSweep Instance { get; private set; }

        private bool running;
        private float elapsed;
        private float payTimer;
        private bool cascading;
        private Vector3 origin;
        /// <summary>The sand in the field at the strike, in cubic metres.</summary>
        private double volume;
        /// <summary>Grains the stroke expects to bank, and those it has paid for so far.</summary>
        private double owed;
        private double credited;

        public static bool Running => Instance != null && Instance.running;

        public bool CanStart
        {
            get
            {
                EndingConfig config = EndingState.Config;
                SandField sand = SandField.Instance;
                return !running && config != null && config.broom != null
                    && EndingState.Stage == EndingState.Playing && EndingState.BroomUnlocked
                    && sand != null && sand.Ready;
            }
        }

        private void Awake()
        {
            Instance = this;
        }

        private void OnDestroy()
        {
            if (Instance == this) Instance = null;
        }

        public bool Begin(Vector3 position)
        {
            if (!CanStart) return false;
            SiteFreeze.TakeLoads();
            running = true;
            cascading = false;
            elapsed = 0f;
            payTimer = 0f;
            credited = 0d;
            origin = position;
            volume = SandField.Instance.LiveVolume;
            owed = Math.Max(0d, Game.Config.economy.totalGrains - 1d - Game.State.soldGrains);
            AudioManager.Play(EndingState.Config.sweep.strikeCue);
            return true;
        }

        private void Update()
        {
            if (!running) return;
            EndingConfig config = EndingState.Config;
            SweepLook look = config.sweep;
            SandField field = SandField.Instance;
            elapsed += Time.deltaTime;
            if (!cascading && elapsed >= look.cascadeFrom)
            {
                cascading = true;
                AudioManager.Play(look.cascadeCue);
            }
            // The ring reaches the field's farthest corner when its time is up.
            if (field != null && field.LiveVolume > 0d)
            {
                float reach = Vector3.Distance(origin, Vector3.zero) + Game.Config.sandField.worldSize * 0.75f;
                float radius = reach * Ease.InOutCubic(elapsed / Mathf.Max(0.01f, config.sweepRingSeconds));
                field.Remove(origin, radius, (float)field.LiveVolume);
            }
            payTimer -= Time.deltaTime;
            if (payTimer <= 0f)
            {
                payTimer = look.payEvery;
                float share = Mathf.Clamp01((elapsed - look.creditFrom) / Mathf.Max(0.01f, look.creditTo - look.creditFrom));
                Pay(owed * share - credited);
            }
            if (elapsed >= config.sweepSeconds) Complete();
        }

        /// <summary>Ends the stroke at once, with the same result as the debug sweep.</summary>
        public void Complete()
        {
            if (!running) return;
            running = false;
            SandField field = SandField.Instance;
            GameState state = Game.State;
            SiteFreeze.TakeLoads();
            if (field != null)
            {
                // At least the grains that lay in the field at the strike, never more than were
                // left unsold.
                state.broomGrains = Math.Max(state.broomGrains, Math.Min(
                    Math.Max(0d, Game.Config.economy.totalGrains - 1d - state.soldGrains),
                    volume * Game.Config.GrainsPerCubicMeter));
                field.Clear();
            }
            double banked = EndingState.ApplySwept();
            SiteFreeze.Refresh();
            AudioManager.Play(EndingState.Config.sweep.haltCue);
            Pay(banked - credited);
        }

        private void Pay(double grains)
        {
            if (grains <= 0d) return;
            credited += grains;
            Game.State.money += grains * Game.SousPerGrain;
            Game.State.NotifyChanged();
        }
    }
}
