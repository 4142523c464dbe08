/*
 * Plays the ending, a sequence over EndingConfig.beats. Each beat speaks its lines in turn - the
 * voice cue and the speech bubble, spaced by the line timings - sets its beat object's Phase to
 * the line's cue, and ends after its seconds, or on E once the prompt of an interactive beat is
 * shown; the receipt beat also waits for the receipt to finish printing. Input is held except in
 * interactive beats, the HUD fades out, and holding Space skipHoldSeconds passes a beat. The hint
 * line outside the HUD shows the waiting prompt and its objective, the skip hint as a beat begins
 * and, in a replay, the way out. Once the grain beat is behind, the last grain is delivered; the
 * end applies the ending as seen. A replay runs the same show and leaves the state as it was,
 * looking as if one grain were left until the grain beat is behind; Escape leaves it. Stage, Bars,
 * Shot, Card and Lids are stand-ins for the cinematic side, holding the values the ending reports
 * read.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using VideUnDesert.Audio;
using VideUnDesert.Core;
using VideUnDesert.Player;
using VideUnDesert.Progression;
using VideUnDesert.UI;

namespace VideUnDesert.Gameplay
{
    public sealed class EndingDirector : MonoBehaviour
    {
        public static EndingDirector Instance { get; private set; }

        [SerializeField] private PlayerMotor motor;
        [SerializeField] private PlayerLook look;
        [SerializeField] private PlayerInputReader input;
        [SerializeField] private CameraFeel feel;
        [SerializeField] private SpeechBubble bubble;
        [SerializeField] private ReceiptPanel receipt;
        [SerializeField] private TextMeshProUGUI hint;

        private readonly Dictionary<string, EndingBeat> scenes = new Dictionary<string, EndingBeat>
        {
            { EndingConfig.Grain, new BeatGrain() },
            { EndingConfig.Heure, new BeatHeure() },
            { EndingConfig.Tournee, new BeatTournee() },
            { EndingConfig.Maree, new BeatMaree() },
            { EndingConfig.Nuit, new BeatNuit() },
            { EndingConfig.Recu, new BeatRecu() },
            { EndingConfig.Reveil, new BeatReveil() },
        };

        private bool running;
        private bool replaying;
        private int index = -1;
        private float clock;
        /// <summary>The next line of the beat to speak, and the beat clock at which it comes.</summary>
        private int line;
        private float nextLine;
        private float hudAlpha = 1f;
        private float skipHeld;
        private bool delivered;

        /// <summary>The ending's sequence is on screen.</summary>
        public static bool Active => Instance != null && Instance.running;
        /// <summary>The ending owns the state: its sequence or the broom's stroke is running.</summary>
        public static bool Busy => Active || GrandSweep.Running;

        public bool Running => running;
        public string Beat => Script != null ? Script.id : string.Empty;
        public int BeatIndex => running ? index : -1;
        public int BeatCount => Beats != null ? Beats.Length : 0;
        public float BeatClock => clock;
        public bool Replaying => replaying;
        public bool FreeWalk => !running || (Script != null && Script.interactive);
        public bool FreeLook => FreeWalk;
        public float HudAlpha => hudAlpha;
        public bool PromptShown => Script != null && Script.interactive && line >= LineCount && !string.IsNullOrEmpty(Script.prompt);
        public string PromptText => PromptShown ? Script.prompt : string.Empty;

        public PlayerMotor Motor => motor;
        public PlayerLook Look => look;
        public PlayerInputReader Input => input;
        public CameraFeel Feel => feel;
        public Staging Stage { get; } = new Staging();
        public Letterbox Bars { get; } = new Letterbox();
        public EndShot Shot { get; } = new EndShot();
        public TitleCard Card { get; } = new TitleCard();
        public Eyelids Lids { get; } = new Eyelids();
        public EndingCounter Counter { get; } = new EndingCounter();
        public EndingTitle Title { get; } = new EndingTitle();
        public SleepVeil Veil { get; } = new SleepVeil();
        public ReceiptPanel Receipt => receipt;

        private static EndingBeatScript[] Beats => EndingState.Config != null ? EndingState.Config.beats : null;
        private EndingBeatScript Script => running && Beats != null && index >= 0 && index < Beats.Length ? Beats[index] : null;
        private int LineCount => Script != null && Script.lines != null ? Script.lines.Length : 0;

        private void Awake()
        {
            Instance = this;
            // A debug menu left open by a level reload died with the old scene; this one starts shut.
            DebugState.MenuOpen = false;
        }

        private void OnDestroy()
        {
            if (Instance == this) Instance = null;
        }

        /// <summary>The beat object of the given type; every beat of the ending has one.</summary>
        public T Scene<T>() where T : EndingBeat
        {
            foreach (EndingBeat scene in scenes.Values)
            {
                if (scene is T found) return found;
            }
            return null;
        }

        public bool Play()
        {
            if (running || BeatCount == 0 || PanelOpen()) return false;
            replaying = false;
            Begin(0);
            return true;
        }

        /// <summary>The show again once the ending was seen; nothing in the state changes.</summary>
        public bool Replay()
        {
            if (running || BeatCount == 0 || EndingState.Stage != EndingState.Seen || PanelOpen()) return false;
            replaying = true;
            Begin(0);
            return true;
        }

        public bool JumpTo(string beat)
        {
            int target = EndingState.Config != null ? EndingState.Config.BeatIndex(beat) : -1;
            if (target < 0 || PanelOpen()) return false;
            if (running)
            {
                Enter(target);
            }
            else
            {
                replaying = false;
                Begin(target);
            }
            return true;
        }

        public void Skip()
        {
            if (running) Enter(index + 1);
        }

        /// <summary>Runs through what is left of the show at once, ending where it would.</summary>
        public void FinishAll()
        {
            if (running) Enter(BeatCount);
        }

        /// <summary>Stops the show where it is; a last grain paid ahead is refunded.</summary>
        public void Cancel()
        {
            if (!running) return;
            LeaveBeat();
            if (!replaying && !delivered) EndingState.RefundLastGrain();
            Stop();
        }

        private void Begin(int start)
        {
            running = true;
            delivered = false;
            index = -1;
            Enter(start);
        }

        private void Enter(int next)
        {
            LeaveBeat();
            // The last grain goes into the funnel once the grain beat is behind.
            int grain = EndingState.Config.BeatIndex(EndingConfig.Grain);
            if (replaying) EndingState.OneGrainLook = next <= grain;
            if (!replaying && !delivered && grain >= 0 && next > grain)
            {
                EndingState.ApplyLastGrain();
                delivered = true;
            }
            if (next >= BeatCount)
            {
                bool seen = !replaying;
                Stop();
                if (seen) EndingState.ApplySeen();
                return;
            }
            index = next;
            clock = 0f;
            line = 0;
            nextLine = 0f;
            skipHeld = 0f;
            if (Script.id == EndingConfig.Recu && receipt != null) receipt.Show();
        }

        private void LeaveBeat()
        {
            EndingBeatScript script = Script;
            if (script == null) return;
            if (scenes.TryGetValue(script.id, out EndingBeat scene)) scene.Phase = string.Empty;
            if (script.id == EndingConfig.Recu && receipt != null) receipt.Hide();
        }

        private void Stop()
        {
            running = false;
            replaying = false;
            EndingState.OneGrainLook = false;
            index = -1;
            skipHeld = 0f;
            if (bubble != null) bubble.Hide();
            if (input != null) input.GameplayEnabled = !DebugState.MenuOpen;
        }

        private void Update()
        {
            EndingConfig config = EndingState.Config;
            float dt = Time.deltaTime;
            hudAlpha = Mathf.MoveTowards(hudAlpha, running ? 0f : 1f,
                dt / Mathf.Max(0.01f, config != null ? config.hudFadeSeconds : 0.5f));
            if (!running || config == null) return;
            if (input != null) input.GameplayEnabled = FreeWalk && !DebugState.MenuOpen;

            Keyboard keys = Keyboard.current;
            if (replaying && keys != null && keys.escapeKey.wasPressedThisFrame)
            {
                Cancel();
                return;
            }
            skipHeld = keys != null && keys.spaceKey.isPressed ? skipHeld + dt : 0f;
            if (skipHeld >= config.skipHoldSeconds)
            {
                Skip();
                return;
            }

            clock += dt;
            EndingBeatScript script = Script;
            while (line < LineCount && clock >= nextLine) Speak(config, script, script.lines[line++]);
            if (line < LineCount) return;
            if (script.id == EndingConfig.Recu && receipt != null && !receipt.Complete) return;
            bool done = script.interactive
                ? input != null && input.GameplayInteractPressed
                : clock >= Mathf.Max(script.seconds, nextLine);
            if (done) Skip();
        }

        private void LateUpdate()
        {
            if (hint != null) hint.text = Hint(EndingState.Config);
        }

        private void Speak(EndingConfig config, EndingBeatScript script, EndingLine spoken)
        {
            if (scenes.TryGetValue(script.id, out EndingBeat scene)) scene.Phase = spoken.cue ?? string.Empty;
            float seconds = 0f;
            if (!string.IsNullOrEmpty(spoken.text))
            {
                seconds = Mathf.Max(AudioManager.PlayVoice(spoken.cue), config.lineBase + spoken.text.Length * config.linePerLetter);
                if (bubble != null) bubble.Show(spoken.text, Speaker(spoken.worker), seconds);
            }
            nextLine = clock + seconds + spoken.wait + (spoken.worker ? config.workerLineGap : config.lineGap);
        }

        /// <summary>The waiting prompt with its objective, the skip hint as a beat begins, the way out of a replay.</summary>
        private string Hint(EndingConfig config)
        {
            if (Script == null || config == null) return string.Empty;
            var parts = new List<string>();
            if (PromptShown) parts.Add($"{Script.objective}\nE : {PromptText}");
            if (clock < config.skipHintSeconds) parts.Add(config.skipHint);
            if (replaying) parts.Add(config.replayQuitHint);
            return string.Join("\n", parts);
        }

        /// <summary>A worker of the crew for a worker's line, Marcel otherwise.</summary>
        private Transform Speaker(bool worker)
        {
            Worker crew = worker ? FindAnyObjectByType<Worker>() : null;
            if (crew != null) return crew.BubbleAnchor;
            if (MarcelActor.Instance != null) return MarcelActor.Instance.transform;
            return Merchant.Instance != null ? Merchant.Instance.transform : transform;
        }

        private static bool PanelOpen()
        {
            PatchNotesPanel notes = FindAnyObjectByType<PatchNotesPanel>();
            return notes != null && notes.IsOpen;
        }

        /// <summary>Stand-in for the staging: the player's mark, the gaze's error and the watchers, at rest.</summary>
        public sealed class Staging
        {
            public float MarkDistance { get; private set; }
            public float LookError { get; private set; }
            public int WatcherCount { get; private set; }

            public Worker WatcherAt(int seat)
            {
                return null;
            }
        }

        /// <summary>Stand-in for the letterbox bands: Share of the screen height at full Amount.</summary>
        public sealed class Letterbox
        {
            public float Amount { get; private set; }
            public float Share { get; private set; } = 0.12f;
        }

        /// <summary>Stand-in for the ending's own camera, at rest (not live, not blending).</summary>
        public sealed class EndShot
        {
            public bool Live { get; private set; }
            public bool Blending { get; private set; }
        }

        /// <summary>Stand-in for the title card, at rest (hidden).</summary>
        public sealed class TitleCard
        {
            public bool Shown { get; private set; }
        }

        /// <summary>Stand-in for the eyelids, at rest (wide open).</summary>
        public sealed class Eyelids
        {
            public float Open { get; private set; } = 1f;
        }
    }
}
