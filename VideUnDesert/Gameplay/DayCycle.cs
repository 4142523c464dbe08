/*
 * The hour of the day. Until the ending has been seen the desert is stuck at its stuck hour; after
 * it - or once hours were skipped - time flows: the clock GameState.endClock runs from 13 h 41 and
 * the hour is read from it through DayCycleConfig.HourAtClock, with the ending's day length and
 * night share. The clock holds while the ending's sequence owns the sky, and runs the AfterLook's
 * fastFactor times faster while Space is held. AddHours moves the clock on to the next time that
 * hour comes, ResetToStuck stops it again. The sun's elevation comes from the config curve at the
 * hour, and the stars come out as it sinks.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using VideUnDesert.Progression;

namespace VideUnDesert.Gameplay
{
    public sealed class DayCycle : MonoBehaviour
    {
        public static DayCycle Instance { get; private set; }

        public DayCycleConfig Config => EndingState.Config != null ? EndingState.Config.dayCycle : null;

        /// <summary>After the end, or before it once hours were skipped (the clock left zero).</summary>
        public bool Flowing => EndingState.Stage >= EndingState.Seen || Game.State.endClock > 0f;

        /// <summary>True while a scene of the ending owns the sky.</summary>
        public bool Held => EndingDirector.Active;

        public float Hour
        {
            get
            {
                DayCycleConfig config = Config;
                if (config == null) return EndingState.Config != null ? EndingState.Config.stuckHour : 13.6667f;
                if (!Flowing) return config.stuckHour;
                EndingConfig ending = EndingState.Config;
                return config.HourAtClock(Game.State.endClock, ending.dayMinutes, ending.nightShare);
            }
        }

        /// <summary>Degrees above the horizon at the current hour.</summary>
        public float SunElevation => Config != null && Config.sunElevation != null ? Config.sunElevation.Evaluate(Hour) : 45f;

        /// <summary>0 in daylight, 1 once the sun is 6° under the horizon, the end of civil twilight.</summary>
        public float StarReveal => Mathf.Clamp01(-SunElevation / 6f);

        private void Awake()
        {
            Instance = this;
        }

        private void OnDestroy()
        {
            if (Instance == this) Instance = null;
        }

        private void Update()
        {
            if (!Flowing || Held) return;
            Keyboard keys = Keyboard.current;
            bool fast = keys != null && keys.spaceKey.isPressed && EndingState.Config != null;
            Game.State.endClock += Time.deltaTime * (fast ? EndingState.Config.after.fastFactor : 1f);
        }

        public void AddHours(float hours)
        {
            DayCycleConfig config = Config;
            EndingConfig ending = EndingState.Config;
            if (config == null || ending == null) return;
            GameState state = Game.State;
            state.endClock = Mathf.Max(0.01f, config.ClockAtHour(Hour + hours, state.endClock, ending.dayMinutes, ending.nightShare));
        }

        public void ResetToStuck()
        {
            Game.State.endClock = 0f;
        }
    }
}
