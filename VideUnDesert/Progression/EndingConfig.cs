/*
 * Gathers every setting for the ending into one asset. That covers the broom's price, thresholds
 * and lines, the stop with one grain, the beat list of the closing sequence, the receipt labels,
 * and the after-ending day and greetings. It also holds the HourLook, AfterLook, NightLook,
 * ActorLook and SweepLook tuning blocks. Other code reaches it through Game.Config.ending, as
 * EndingState.Config does. Its methods are lookups and formatters: Beat and BeatIndex find a beat
 * by id, Duration and Clock turn seconds and hours into French text, and Greeting and NightMusic
 * place an hour within the AfterLook bands.
 */
using UnityEngine;
using VideUnDesert.Core;

namespace VideUnDesert.Progression
{
    /// <summary>
    /// Toute la séquence de fin : le balai, l'arrêt, le reçu et l'après.
    /// </summary>
    [CreateAssetMenu(menuName = "Vide un désert/Fin du jeu", fileName = "EndingConfig")]
    public sealed class EndingConfig : ScriptableObject
    {
        /// <summary>
        /// String keys for the sequence's moments; Beat and BeatIndex compare an id string against
        /// EndingBeatScript.id.
        /// </summary>
        public const string Compte = "compte";
        public const string MarcelWalk = "marcel";
        public const string Aveu = "aveu";
        public const string Grain = "grain";
        public const string Heure = "heure";
        public const string Tournee = "tournee";
        public const string Maree = "maree";
        public const string Nuit = "nuit";
        public const string Recu = "recu";
        public const string Reveil = "reveil";

        public ToolDefinition broom;
        [Header("Le balai")]
        public string broomId = "balai";
        public string broomTitle = "Le balai";
        public double broomPrice = 1d;
        /// <summary>
        /// EndingState.BroomVisible shows the broom once the emptied ratio reaches this value.
        /// BroomUnlocked allows the purchase at sweepRatio, or when the field volume falls to
        /// sweepVolumeShare of the target. Both tests also pass once the stop has begun.
        /// </summary>
        public float broomShowRatio = .85f;
        public float sweepRatio = .95f;
        public float sweepVolumeShare = .05f;
        public string broomLockedText = "Pour finir. Disponible à 95 %.";
        public string broomUnlockLine = "J'ai un balai.";
        public string broomUnlockToast = "Le balai est en vente chez Marcel.";
        public string broomBoughtLine = "Enfin.";
        public string broomHint = "Maintenir le clic : le grand coup de balai";
        public float sweepHoldSeconds = 1.2f;
        public string[] waitWorkerLines; // les ouvriers fléchissent, ils ne redemandent pas de grain

        public float sweepSeconds = 9f;
        public float sweepRingSeconds = 6f;
        public float sweepMusicFade = 3f;
        public string broomDetail = "Un seul coup";
        public string broomDoneDetail = "C'est balayé.";
        public SweepLook sweep = new SweepLook();

        [Header("L'arrêt")]
        public string oneGrainText = "Il reste 1 grain.";
        public string stopToast = "Le chantier est à l'arrêt.";
        public string waitObjective = "Marcel vous attend.";
        public float waitAmbience = .35f;

        [Header("La séquence")]
        public EndingBeatScript[] beats;
        public float lineGap = .2f;
        public float lineBase = 1f;
        public float linePerLetter = .05f;
        public float workerLineGap = .25f;
        public float skipHoldSeconds = 1.2f;
        public float skipHintSeconds = 2f;
        public string skipHint = "Maintenir Espace : passer";
        public string replayQuitHint = "Échap : quitter la reprise";
        public float hudFadeSeconds = .5f;
        public string totalText = "8 000 000 000 000";
        public string oneLeftText = "0 000 000 000 001";
        public string noneLeftText = "0 000 000 000 000";

        [Header("Le compte")]
        public float headTurnSeconds = 1.5f;

        [Header("Marcel quitte l'étal")]
        public float gaitFramesPerSecond = 12f;
        public float flinchOpen = .35f;
        public float cardSeconds = 5f;
        public ActorLook actor = new ActorLook();

        [Header("L'aveu")]
        public float sneezeSilence = 2.5f;
        public float basinMeters = 160f;
        public float jarMeters = 29f;

        [Header("Le dernier grain")]
        public float rideSeconds = 7f;
        /// <summary>
        /// Paid once for the final grain, either in advance by EndingState.PayLastGrain or on
        /// delivery by ApplyLastGrain. RefundLastGrain or UndoLastGrain takes it back.
        /// </summary>
        public double lastGrainSous = 1d;

        [Header("13 h 41")]
        public string hourTitle = "13 h 41";
        /// <summary>
        /// Hours as a fraction; Clock turns 13.6667 into 820 minutes, shown as 13 h 40.
        /// </summary>
        public float stuckHour = 13.6667f;
        public float sunsetSeconds = 16f;
        public HourLook hour = new HourLook();

        [Header("Une nuit offerte")]
        public string durationToken = "{durée}";
        public float lidCloseSeconds = 2.4f;
        public float lidReopenSeconds = 3.5f;
        public NightLook night = new NightLook();

        [Header("Le reçu")]
        public string receiptTitle = "REÇU";
        public string receiptHouse = "Maison Marcel, marchand de sable";
        public string receiptHand = "Grains ramassés à la main";
        public string receiptCrew = "Par l'équipe";
        public string receiptMachine = "Par la minipelle";
        public string receiptPumps = "Par les pompes";
        public string receiptIndustry = "Par l'industrie";
        public string receiptBroom = "Au balai";
        public string receiptOther = "Divers (vent, météorites, erreurs de stock)";
        // Le compteur ne ment pas : le grain qu'on déplace n'est compté nulle part
        // Le grain compté au total est celui de l'œil : marquer le seul qui manque
        public string receiptEye = "Dans l'œil";
        public string receiptTotal = "Total";
        public string receiptFinds = "Trouvailles";
        public string receiptFindsOf = "{0} sur {1}";
        /// <summary>
        /// EndingReceipt uses this when it is above zero; at zero or below, the receipt counts the
        /// entries of the finds list instead.
        /// </summary>
        public int findsTotal = 13;
        public string receiptOrders = "Commandes livrées";
        public string receiptScarabs = "Scarabées dorés";
        public string receiptMeteors = "Météorites";
        public string receiptTime = "Temps de travail";
        public string receiptHours = "Heure officielle : de 13 h 40 à 13 h 41";
        public string receiptNap = "Une sieste : remboursée.";
        public string receiptNight = "Une nuit : offerte.";
        public string receiptBalance = "Solde : nous sommes quittes.";
        public string receiptSignature = "Marcel";
        public string thanks = "Merci d'avoir joué.";
        public float receiptCloseAfter = 3f;
        public string receiptPrompt = "Continuer";
        public string receiptCreditsTitle = "";
        public string receiptCheatText = "Le reçu s'imprime avec les chiffres de cette partie. Fermer ce menu (P) pour le lire.";

        public AfterLook after = new AfterLook();

        [Header("Réveil")]
        public string wakeAloneCue = "alerte";

        public string[] cardLines; // la première phrase de la série
        public string[] credits;
        public string[] afterWorkerLines;
        [Header("Après la fin")]
        public float dayMinutes = 20f;
        public float nightShare = .35f;
        public float tideMinutes = 4f;
        // Le bord : les bonjours horodatés. Le temps passe seul ; Espace le précipite aussi.
        public string[] morningLines;
        public string[] afternoonLines;
        public string[] eveningLines;
        public string[] nightLines;
        public string dayGreeting = "Bonjour !";
        public string eveningGreeting = "Bonsoir.";
        public string afterHud = "Désert vidé.";
        public string afterHudClock = "Désert vidé. Il est {heure}.";
        public string afterHudTime = "Désert vidé en {durée}.";
        public string ordersClosed = "Plus de commande : le désert est vide.";
        public string replayNote = "La fin reprend du début. Votre partie n'est pas modifiée.";
        public string afterMusic = ""; // le thème d'après : le gameplay de jour sans la BO de fin

        [Header("Le ciel")]
        public DayCycleConfig dayCycle;
        public EndingWorldConfig world;
        public string hourToken = "{heure}";
        /// <summary>
        /// Clock fills this with the hour and the minutes, padding the minutes to two digits.
        /// </summary>
        public string clockFormat = "{0} h {1:00}";
        public string replayLabel = "Revoir la fin";

        public float skipHours = 3f;
        public string skipHoursText = "Il est {heure}.";
        public string skipHoursBack = "« Revenir avant la fin » remet 13 h 40.";

        public EndingBeatScript Beat(string id)
        {
            if (beats == null) return null;
            for (int i = 0; i < beats.Length; i++) if (beats[i].id == id) return beats[i];
            return null;
        }

        public int BeatIndex(string id)
        {
            if (beats == null) return -1;
            for (int i = 0; i < beats.Length; i++) if (beats[i].id == id) return i;
            return -1;
        }

        public static string Duration(float seconds)
        {
            // Whole minutes, rounded down and never under one: 45 seconds reads as 1 minute, and
            // 3725 seconds as 62 minutes, shown as 1 h 02.
            int total = Mathf.Max(1, Mathf.FloorToInt(seconds / 60f));
            int hours = total / 60;
            // From ten hours on the minutes are dropped, so 36000 seconds reads 10 heures.
            if (hours >= 10) return hours + " heures";
            if (hours >= 1) return hours + " h " + (total % 60).ToString("00");
            if (total != 1) return total + " minutes";
            return "1 minute";
        }

        public string[] Greeting(float hour)
        {
            // Mathf.Repeat wraps any hour into 0 to 24, so -1 is read as 23 and 25 as 1.
            hour = Mathf.Repeat(hour, 24f);
            // Night must be tested first because its band crosses midnight. After that, each
            // remaining band only needs its lower bound, checked in the order evening, afternoon,
            // morning.
            if (hour >= after.nightFrom || hour < after.morningFrom) return nightLines;
            if (hour >= after.eveningFrom) return eveningLines;
            if (hour >= after.afternoonFrom) return afternoonLines;
            return morningLines;
        }

        public bool NightMusic(float hour)
        {
            hour = Mathf.Repeat(hour, 24f);
            // The test uses or rather than and because the night span wraps midnight; with the
            // defaults, 20.0 and 3.0 give true and 12.0 gives false.
            return hour >= after.musicNightFrom || hour < after.musicNightTo;
        }

        public string Clock(float hour)
        {
            // The .02 of a minute absorbs float error just below a whole minute. For example,
            // 23.9999 becomes 1440 minutes, and the % 24 turns that into 0 h 00 rather than 24 h
            // 00.
            int m = Mathf.FloorToInt(Mathf.Repeat(hour, 24f) * 60f + .02f);
            return string.Format(clockFormat, (m / 60) % 24, m % 60);
        }
    }
}
