/*
 * The in-game HUD's texts: the money, the container's load against its capacity, and the status
 * line. The status line counts the grains left while the desert is worked; once the site has
 * stopped on the last grain it says so and that Marcel is waiting; after the end it turns between
 * the three after-the-end lines, with the hour and the working time put in their tokens. The toast
 * line announces the broom once, when it first unlocks (Marcel says so too), and the site's stop,
 * each for a few seconds, and otherwise gives the broom's hint while it is in hand before the
 * sweep. The HUD hides while the ending fades it out.
 */
using TMPro;
using UnityEngine;
using VideUnDesert.Core;
using VideUnDesert.Gameplay;
using VideUnDesert.Progression;

namespace VideUnDesert.UI
{
    public sealed class HudController : MonoBehaviour
    {
        [SerializeField] private GameObject root;
        [SerializeField] private TextMeshProUGUI money;
        [SerializeField] private TextMeshProUGUI load;
        [SerializeField] private TextMeshProUGUI status;
        [SerializeField] private TextMeshProUGUI toast;
        /// <summary>Seconds each after-the-end line stays before the next.</summary>
        [SerializeField] private float turnSeconds = 8f;
        [SerializeField] private float toastSeconds = 5f;

        private string toastText;
        private float toastTimer;

        public string StatusLine
        {
            get
            {
                EndingConfig config = EndingState.Config;
                int stage = EndingState.ShownStage;
                if (config == null || stage == EndingState.Playing)
                    return $"{NumberFormat.Full(EndingState.ShownRemaining)} grains restants";
                if (stage == EndingState.OneGrain) return $"{config.oneGrainText} {config.waitObjective}";

                DayCycle day = DayCycle.Instance;
                string hour = config.Clock(day != null ? day.Hour : config.stuckHour);
                string worked = EndingConfig.Duration(EndingState.WorkSeconds);
                switch (Mathf.FloorToInt(Time.unscaledTime / Mathf.Max(1f, turnSeconds)) % 3)
                {
                    case 0: return config.afterHud;
                    case 1: return config.afterHudClock.Replace(config.hourToken, hour);
                    default: return config.afterHudTime.Replace(config.durationToken, worked);
                }
            }
        }

        private void Awake()
        {
            EndingState.StageChanged += Stopped;
        }

        private void OnDestroy()
        {
            EndingState.StageChanged -= Stopped;
        }

        private void Stopped(int stage)
        {
            if (stage == EndingState.OneGrain) Toast(EndingState.Config.stopToast);
        }

        private void Toast(string text)
        {
            toastText = text;
            toastTimer = toastSeconds;
        }

        private void Update()
        {
            GameState state = Game.State;
            EndingConfig config = EndingState.Config;
            toastTimer -= Time.deltaTime;
            if (config != null && !state.broomAnnounced && EndingState.Stage == EndingState.Playing && EndingState.BroomUnlocked)
            {
                state.broomAnnounced = true;
                Toast(config.broomUnlockToast);
                if (Merchant.Instance != null) Merchant.Instance.Tell(config.broomUnlockLine);
            }
            EndingDirector director = EndingDirector.Instance;
            bool shown = director == null || director.HudAlpha > 0.01f;
            if (root != null && root.activeSelf != shown) root.SetActive(shown);
            if (!shown) return;

            if (money != null) money.text = $"{NumberFormat.Short(state.money)} sous";
            if (load != null)
            {
                double liters = state.carriedGrains / Game.Config.GrainsPerLiter;
                load.text = $"{NumberFormat.Liters(liters)} / {NumberFormat.Liters(Game.CapacityLiters)}";
            }
            if (status != null) status.text = StatusLine;
            bool broom = Game.CurrentTool?.kind == ToolKind.Sweep && EndingState.Stage == EndingState.Playing && !GrandSweep.Running;
            if (toast != null) toast.text = toastTimer > 0f ? toastText : broom ? config.broomHint : string.Empty;
        }
    }
}
