/*
 * The clock shown on the HUD once the ending has been seen, when time flows again: the day
 * cycle's hour written with the ending's clock format.
 */
using TMPro;
using UnityEngine;
using VideUnDesert.Gameplay;
using VideUnDesert.Progression;

namespace VideUnDesert.UI
{
    public sealed class HudClock : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI label;

        public bool Visible => EndingState.ShownStage >= EndingState.Seen && DayCycle.Instance != null && EndingState.Config != null;

        public string Text => Visible ? EndingState.Config.Clock(DayCycle.Instance.Hour) : string.Empty;

        private void Update()
        {
            if (label == null) return;
            bool visible = Visible;
            if (label.enabled != visible) label.enabled = visible;
            if (visible) label.text = Text;
        }
    }
}
