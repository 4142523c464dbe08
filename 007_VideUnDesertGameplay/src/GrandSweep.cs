/*
 * The broom's single stroke. It can start once the broom is unlocked and in hand, on a ready field
 * not yet swept. Begin settles the loads in transit, then the stroke runs for
 * EndingConfig.sweepSeconds, paying for the grains it gathers in steps of payEvery across the
 * credit window. Complete, at the end or on demand, counts the broom's grains, clears the field,
 * moves the ending to its one-grain stage and pays whatever of that the stroke had not paid yet.
 */
using System;
using UnityEngine;
using VideUnDesert.Audio;
using VideUnDesert.Progression;

namespace VideUnDesert.Gameplay
{
    public sealed class GrandSweep : MonoBehaviour
    {
        public static GrandSweep Instance { get; private set; }

        private bool running;
        private float elapsed;
        private float payTimer;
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
                return !running && config != null && config.broom != null && Game.State.toolId == config.broom.id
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
            GameState state = Game.State;
            running = true;
            elapsed = 0f;
            payTimer = 0f;
            credited = 0d;
            owed = Math.Max(0d, Game.Config.economy.totalGrains - 1d - state.soldGrains);
            AudioManager.Play(EndingState.Config.sweep.strikeCue);
            return true;
        }

        private void Update()
        {
            if (!running) return;
            EndingConfig config = EndingState.Config;
            SweepLook look = config.sweep;
            elapsed += Time.deltaTime;
            payTimer -= Time.deltaTime;
            if (payTimer <= 0f)
            {
                payTimer = look.payEvery;
                float share = Mathf.Clamp01((elapsed - look.creditFrom) / Mathf.Max(0.01f, look.creditTo - look.creditFrom));
                Pay(owed * share - credited);
            }
            if (elapsed >= config.sweepSeconds) Complete();
        }

        public void Complete()
        {
            if (!running) return;
            running = false;
            SandField field = SandField.Instance;
            GameState state = Game.State;
            SiteFreeze.TakeLoads();
            if (field != null)
            {
                // At least the grains that still lay in the field, never more than were left unsold.
                state.broomGrains = Math.Max(state.broomGrains, Math.Min(
                    Math.Max(0d, Game.Config.economy.totalGrains - 1d - state.soldGrains),
                    field.LiveVolume * Game.Config.GrainsPerCubicMeter));
                field.Clear();
            }
            double banked = EndingState.ApplySwept();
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
