/*
 * Marcel's receipt at the end. Show composes its lines from EndingReceipt.From and the EndingConfig
 * receipt labels - the head, where every grain came from down to the one in the eye, the total,
 * the finds, orders, scarabs, meteorites and working time, the notes, the signature and the thanks,
 * with rules between the parts, then the credits' title and the credits - then prints them one by
 * one after the black and the paper's entrance, each line taking its AfterLook time (head, rule,
 * line, total, note, sign, credit gap), and shows the prompt to go on once all are out. Phase names
 * the step, Printed and Lines count the lines, Complete says all are out. The layout figures come
 * from a plain text measure: a character is half the font size wide and a line 1.35 times it high.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using VideUnDesert.Audio;
using VideUnDesert.Core;
using VideUnDesert.Progression;

namespace VideUnDesert.UI
{
    public sealed class ReceiptPanel : MonoBehaviour
    {
        [SerializeField] private GameObject paper;
        [SerializeField] private TextMeshProUGUI text;
        /// <summary>The receiptPrompt button, shown on the paper once the printing is done.</summary>
        [SerializeField] private GameObject prompt;
        [SerializeField] private float fontSize = 26f;
        /// <summary>Height of the screen the paper is laid out for, in reference pixels.</summary>
        [SerializeField] private float screenHeight = 1080f;

        private readonly List<string> lines = new List<string>();
        /// <summary>The seconds each printed line holds the head before the next.</summary>
        private readonly List<float> times = new List<float>();
        private int total = -1;
        private float timer;

        public bool Shown { get; private set; }
        public string Phase { get; private set; } = string.Empty;
        public int Printed { get; private set; }
        public int Lines => Current.Count;
        public bool Complete => Shown && Printed >= lines.Count;
        public string Transcript => string.Join("\n", Current);
        public float Widest
        {
            get
            {
                float widest = 0f;
                foreach (string line in Current) widest = Mathf.Max(widest, Measure(line));
                return widest;
            }
        }
        public float Inner => After.paperWidth - 2f * After.paperMargin;
        public float PaperHeight => 2f * After.paperMargin + Lines * fontSize * 1.35f;
        public float ScreenHeight => screenHeight;

        private static AfterLook After => EndingState.Config != null ? EndingState.Config.after : new AfterLook();

        /// <summary>The lines on the paper once shown, else those the state would print now.</summary>
        private List<string> Current
        {
            get
            {
                if (Shown) return lines;
                var composed = new List<string>();
                Compose(composed, new List<float>());
                return composed;
            }
        }

        private void Start()
        {
            if (paper != null) paper.SetActive(false);
        }

        public void Show()
        {
            total = Compose(lines, times);
            Shown = true;
            Printed = 0;
            Phase = "noir";
            timer = After.blackBefore;
            if (text != null) text.text = string.Empty;
            if (prompt != null) prompt.SetActive(false);
        }

        public void Hide()
        {
            Shown = false;
            Phase = string.Empty;
            if (paper != null) paper.SetActive(false);
        }

        private void Update()
        {
            if (!Shown || Complete || (timer -= Time.deltaTime) > 0f) return;
            AfterLook after = After;
            if (Phase == "noir")
            {
                Phase = "papier";
                timer = after.paperIn;
                if (paper != null) paper.SetActive(true);
                AudioManager.Play(after.paperCue);
                return;
            }
            Phase = "impression";
            AudioManager.Play(Printed == total ? after.totalCue : after.lineCue);
            timer = times[Printed++];
            if (text != null) text.text = string.Join("\n", lines.GetRange(0, Printed));
            if (!Complete) return;
            Phase = "fini";
            AudioManager.Play(after.tearCue);
            if (prompt != null) prompt.SetActive(true);
        }

        private float Measure(string line)
        {
            return line.Length * fontSize * 0.5f;
        }

        /// <summary>Fills the lines and their print times; returns the index of the total line.</summary>
        private int Compose(List<string> texts, List<float> seconds)
        {
            texts.Clear();
            seconds.Clear();
            EndingConfig config = EndingState.Config;
            if (config == null) return -1;
            AfterLook after = config.after;
            EndingReceipt receipt = EndingReceipt.From(Game.State, Game.Config);
            string rule = new string('-', Mathf.FloorToInt(Inner / Measure("-")));
            void Add(string line, float time)
            {
                texts.Add(line);
                seconds.Add(time);
            }

            Add(config.receiptTitle, after.headSeconds);
            Add(config.receiptHouse, after.headSeconds);
            Add(rule, after.ruleSeconds);
            string[] labels =
            {
                config.receiptHand, config.receiptCrew, config.receiptMachine,
                config.receiptPumps, config.receiptIndustry, config.receiptBroom,
            };
            for (int i = 0; i < EndingReceipt.Sources; i++) Add(Row(labels[i], receipt.sources[i]), after.lineSeconds);
            Add(Row(config.receiptOther, receipt.other), after.lineSeconds);
            Add(Row(config.receiptEye, receipt.eye), after.lineSeconds);
            Add(rule, after.ruleSeconds);
            int totalAt = texts.Count;
            Add(Row(config.receiptTotal, receipt.total), after.totalSeconds);
            Add(rule, after.ruleSeconds);
            Add($"{config.receiptFinds} : {string.Format(config.receiptFindsOf, receipt.finds, receipt.findsTotal)}", after.lineSeconds);
            Add($"{config.receiptOrders} : {receipt.orders}", after.lineSeconds);
            Add($"{config.receiptScarabs} : {receipt.scarabs}", after.lineSeconds);
            Add($"{config.receiptMeteors} : {receipt.meteors}", after.lineSeconds);
            Add($"{config.receiptTime} : {EndingConfig.Duration(receipt.seconds)}", after.lineSeconds);
            Add(rule, after.ruleSeconds);
            Add(config.receiptHours, after.noteSeconds);
            Add(config.receiptNap, after.noteSeconds);
            Add(config.receiptNight, after.noteSeconds);
            Add(config.receiptBalance, after.noteSeconds);
            Add(config.receiptSignature, after.signSeconds);
            Add(config.thanks, after.signSeconds);
            Add(config.receiptCreditsTitle, after.creditGap);
            foreach (string credit in config.credits ?? new string[0]) Add(credit, after.creditGap);
            return totalAt;
        }

        private static string Row(string label, long grains)
        {
            return $"{label} : {NumberFormat.Full(grains)}";
        }
    }
}
