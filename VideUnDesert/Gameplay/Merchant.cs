/*
 * Marcel's stall on the pad. SellAll buys the player's load at the going price per grain and
 * takes the finds in hand, returning the sous paid, and Marcel says a word when a sale pays. Sell
 * and SellLoad are the same till for the crew, the machine, the structures and the relays. The
 * jar beside the stall fills with the share of the desert already emptied: it eases toward it
 * every frame, and RefreshJar can snap it there. TalkPoint is where a customer stands; the funnel
 * is where the last grain goes in. Say puts one of his lines in his bubble, Tell a given one: his
 * word on each purchase (his own for the broom), whoever buys, and after the end Greet's greeting
 * for the hour.
 */
using UnityEngine;
using VideUnDesert.Progression;
using VideUnDesert.UI;

namespace VideUnDesert.Gameplay
{
    public sealed class Merchant : MonoBehaviour
    {
        public static Merchant Instance { get; private set; }

        [SerializeField] private Transform talkPoint;
        [SerializeField] private Transform funnel;
        /// <summary>The sand inside the jar, scaled upward with the emptied share.</summary>
        [SerializeField] private Transform jarSand;
        [SerializeField] private Transform head;
        [SerializeField] private SpeechBubble bubble;

        private float jarFill;

        public Transform TalkPoint => talkPoint;
        public bool Speaking => bubble != null && bubble.Visible;
        public Vector3 FunnelPoint => funnel != null ? funnel.position : transform.position;

        private void Awake()
        {
            Instance = this;
            Shop.Bought += Bought;
        }

        private void OnDestroy()
        {
            if (Instance == this) Instance = null;
            Shop.Bought -= Bought;
        }

        private void Start()
        {
            RefreshJar(true);
        }

        private void Update()
        {
            RefreshJar(false);
        }

        /// <summary>Sells grains at the current price per grain and returns the sous paid.</summary>
        public static double Sell(double grains)
        {
            if (grains <= 0d) return 0d;
            GameState state = Game.State;
            double sous = grains * Game.SousPerGrain;
            state.money += sous;
            state.soldGrains += grains;
            return sous;
        }

        /// <summary>Sells the player's load, counting it toward the full-load orders.</summary>
        public static double SellLoad()
        {
            GameState state = Game.State;
            double grains = state.carriedGrains;
            if (grains <= 0d) return 0d;
            state.carriedGrains = 0d;
            double sous = Sell(grains);
            Orders.NoteSale(grains / Game.Config.GrainsPerLiter);
            state.NotifyChanged();
            return sous;
        }

        public double SellAll()
        {
            double sous = SellLoad();
            Collection.DeliverHeld(out double findSous, out _);
            sous += findSous;
            if (sous > 0d) Say(sous);
            return sous;
        }

        /// <summary>Sets the jar toward the emptied share, at once when instant.</summary>
        public void RefreshJar(bool instant)
        {
            float target = (float)Game.EmptiedRatio;
            jarFill = instant ? target : Mathf.MoveTowards(jarFill, target, Time.deltaTime * 0.25f);
            if (jarSand != null) jarSand.localScale = new Vector3(1f, Mathf.Max(0.001f, jarFill), 1f);
        }

        private void Say(double sous)
        {
            MerchantScript script = Game.Config.merchant;
            if (script == null || Random.value > script.saleChance) return;
            // A sale worth more than bigSaleFactor times a minute of income gets the excited lines.
            bool big = sous > Economy.SousPerMinute() * script.bigSaleFactor;
            Say(big ? script.bigSale : script.sale);
        }

        /// <summary>Marcel says one of the lines, at random; a name goes into its {0}.</summary>
        public void Say(string[] lines, string name = null)
        {
            if (lines == null || lines.Length == 0) return;
            string line = lines[Random.Range(0, lines.Length)];
            Tell(name != null ? string.Format(line, name) : line);
        }

        /// <summary>A line of Marcel's in his bubble, held the time to read it.</summary>
        public void Tell(string line)
        {
            MerchantScript script = Game.Config.merchant;
            if (bubble == null || script == null || string.IsNullOrEmpty(line)) return;
            bubble.Show(line, head != null ? head : transform,
                Mathf.Max(script.bubbleSeconds, line.Length * script.bubbleSecondsPerLetter));
        }

        /// <summary>After the end: good day or good evening as the hour goes, and a line of its band.</summary>
        public void Greet()
        {
            EndingConfig config = EndingState.Config;
            if (config == null) return;
            string[] lines = config.Greeting(DayCycle.Instance != null ? DayCycle.Instance.Hour : config.stuckHour);
            string line = lines == config.morningLines || lines == config.afternoonLines ? config.dayGreeting : config.eveningGreeting;
            if (lines != null && lines.Length > 0) line += " " + lines[Random.Range(0, lines.Length)];
            Tell(line);
        }

        private void Bought(ShopOffer offer)
        {
            EndingConfig config = EndingState.Config;
            if (config != null && config.broom != null && offer.id == config.broom.id) Tell(config.broomBoughtLine);
            else Say(Game.Config.merchant.purchase);
        }
    }
}
