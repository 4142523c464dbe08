/*
 * The speech bubble over whoever speaks. Show puts a line in it over a speaker for some seconds.
 * Each frame the bubble is placed above the speaker's head in viewport units, kept inside the
 * screen and clear of the ending's letterbox bands; it points at the speaker while he is in the
 * picture. Bounds is that rectangle, and the bubble's box follows it through its anchors.
 */
using TMPro;
using UnityEngine;
using VideUnDesert.Gameplay;

namespace VideUnDesert.UI
{
    public sealed class SpeechBubble : MonoBehaviour
    {
        [SerializeField] private RectTransform box;
        [SerializeField] private TextMeshProUGUI text;
        /// <summary>Height of the bubble's foot above the speaker's anchor, in metres.</summary>
        [SerializeField] private float lift = 0.6f;

        private Transform speaker;
        private float timer;

        public bool Visible => timer > 0f;
        public string Line { get; private set; } = string.Empty;
        public bool Pointing { get; private set; }
        /// <summary>The bubble's rectangle in viewport units, 0..1 from the bottom left.</summary>
        public Rect Bounds { get; private set; }

        private void Start()
        {
            if (box != null) box.gameObject.SetActive(false);
        }

        public void Show(string line, Transform speaker, float seconds)
        {
            Line = line ?? string.Empty;
            this.speaker = speaker;
            timer = seconds;
            if (text != null) text.text = Line;
            Place();
        }

        public void Hide()
        {
            timer = 0f;
            Place();
        }

        private void LateUpdate()
        {
            if (timer > 0f) timer -= Time.deltaTime;
            Place();
        }

        private void Place()
        {
            bool visible = Visible && speaker != null && Camera.main != null;
            if (box != null && box.gameObject.activeSelf != visible) box.gameObject.SetActive(visible);
            if (!visible)
            {
                Pointing = false;
                return;
            }

            Vector3 head = Camera.main.WorldToViewportPoint(speaker.position + Vector3.up * lift);
            Pointing = head.z > 0f && head.x > 0f && head.x < 1f && head.y > 0f && head.y < 1f;
            EndingDirector director = EndingDirector.Instance;
            float band = director != null ? director.Bars.Share * director.Bars.Amount : 0f;
            // A wider box for a longer line; the height holds two or three lines of text.
            float width = Mathf.Clamp(0.12f + Line.Length * 0.004f, 0.16f, 0.42f);
            float height = 0.1f;
            float x = Mathf.Clamp(head.x - width * 0.5f, 0.01f, 0.99f - width);
            float y = Mathf.Clamp(Pointing ? head.y : 0.7f, band + 0.01f, 0.99f - band - height);
            Bounds = new Rect(x, y, width, height);
            if (box != null)
            {
                box.anchorMin = new Vector2(Bounds.xMin, Bounds.yMin);
                box.anchorMax = new Vector2(Bounds.xMax, Bounds.yMax);
                box.offsetMin = Vector2.zero;
                box.offsetMax = Vector2.zero;
            }
        }
    }
}
