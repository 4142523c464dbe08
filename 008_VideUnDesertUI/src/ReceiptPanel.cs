/*
 * Marcel's receipt at the end. Show composes its lines from EndingReceipt.From and the EndingConfig
 * receipt labels - where every grain came from, the finds, orders, scarabs and meteorites, the
 * working time, the night offered, the balance and the signature - then prints them one by one on
 * the AfterLook timings after the black and the paper's entrance. Phase names the step, Printed
 * and Lines count the lines, Complete says all are out. The layout figures come from a plain text
 * measure: a character is half the font size wide and a line 1.35 times it high.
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
        [SerializeField] private float fontSize = 26f;
        /// <summary>Height of the screen the paper is laid out for, in reference pixels.</summary>
        [SerializeField] private float screenHeight = 1080f;

        private readonly List<string> lines = new List<string>();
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
        private List<string> Current => Shown ? lines : Compose();

        private void Start()
        {
            if (paper != null) paper.SetActive(false);
        }

        public void Show()
        {
            lines.Clear();
            lines.AddRange(Compose());
            Shown = true;
            Printed = 0;
            Phase = "noir";
            timer = After.blackBefore;
            if (text != null) text.text = string.Empty;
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
            Printed++;
            bool total = lines[Printed - 1].StartsWith(EndingState.Config.receiptTotal + " :");
            AudioManager.Play(total ? after.totalCue : after.lineCue);
            if (text != null) text.text = string.Join("\n", lines.GetRange(0, Printed));
            // The head, the total and the signature each take their own time.
            timer = Printed <= 2 ? after.headSeconds
                  : total ? after.totalSeconds
                  : Printed >= lines.Count - 1 ? after.signSeconds
                  : after.lineSeconds;
            if (Complete) Phase = "fini";
        }

        private float Measure(string line)
        {
            return line.Length * fontSize * 0.5f;
        }

        private static List<string> Compose()
        {
            var composed = new List<string>();
            EndingConfig config = EndingState.Config;
            if (config == null) return composed;
            EndingReceipt receipt = EndingReceipt.From(Game.State, Game.Config);
            composed.Add(config.receiptTitle);
            composed.Add(config.receiptHouse);
            composed.Add(Row(config.receiptHand, receipt.sources[EndingReceipt.Hand]));
            composed.Add(Row(config.receiptCrew, receipt.sources[EndingReceipt.Crew]));
            composed.Add(Row(config.receiptMachine, receipt.sources[EndingReceipt.Machine]));
            composed.Add(Row(config.receiptPumps, receipt.sources[EndingReceipt.Pumps]));
            composed.Add(Row(config.receiptIndustry, receipt.sources[EndingReceipt.Industry]));
            composed.Add(Row(config.receiptBroom, receipt.sources[EndingReceipt.Broom]));
            composed.Add(Row(config.receiptOther, receipt.other));
            composed.Add(Row(config.receiptEye, receipt.eye));
            composed.Add(Row(config.receiptTotal, receipt.total));
            composed.Add($"{config.receiptFinds} : {string.Format(config.receiptFindsOf, receipt.finds, receipt.findsTotal)}");
            composed.Add($"{config.receiptOrders} : {receipt.orders}");
            composed.Add($"{config.receiptScarabs} : {receipt.scarabs}");
            composed.Add($"{config.receiptMeteors} : {receipt.meteors}");
            composed.Add($"{config.receiptTime} : {EndingConfig.Duration(receipt.seconds)}");
            composed.Add(config.receiptHours);
            composed.Add(config.receiptNap);
            composed.Add(config.receiptNight);
            composed.Add(config.receiptBalance);
            composed.Add(config.receiptSignature);
            composed.Add(config.thanks);
            return composed;
        }

        private static string Row(string label, long grains)
        {
            return $"{label} : {NumberFormat.Full(grains)}";
        }
    }
}
