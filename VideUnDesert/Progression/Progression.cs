/*
 * Holds the game's tuning assets and the live progress, and turns that progress into prices,
 * capacities, deliveries and level-ups. Everything reads one GameState through the static Game
 * class, and GameConfig.Instance supplies the root asset that references the other configs.
 * Collection moves a find from a world placement into held, then into delivered, and pays sous and
 * éclats for it. Marcel checks the next level's thresholds against that same state, raises the
 * level, and draws and applies gifts. Every mutation calls Bonus.Invalidate where bonuses may
 * change and ends with NotifyChanged, because GameState never raises Changed on its own.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using VideUnDesert.Core;

namespace VideUnDesert.Progression
{
    /// <summary>
    /// Stores the ending's tuning as plain serialized values: the ember jar's glow and light, the
    /// ribbon of stars, the night sounds, the tide and water shading, the oil lamp and the footstep
    /// splashes. No field here is computed or checked, so the ranges are whatever the asset holds.
    /// </summary>
    public sealed class EndingWorldConfig : ScriptableObject
    {
        // Colere du bocal : des braises en lumiere emise (HDR), pas des sprites -
        // calibrees sous l'exposition de la nuit (0.55).
        [Header("Bocal : braises")]
        [ColorUsage(false, true)] public Color emberDeep = new Color(1f, 0.36f, 0.07f);   // charbon vif
        [ColorUsage(false, true)] public Color emberBright = new Color(1f, 0.76f, 0.36f); // braise chaude
        [ColorUsage(false, true)] public Color emberFront = new Color(1f, 0.92f, 0.68f);  // front qui tourne
        public float emberIntensity = 1.6f;
        public float emberFloor = 0.42f;            // part de braise minimale : jamais noir
        public float emberCoal = 0.9f;              // trous d'ombre permanents
        public float emberCell = 4.6f;              // echelle des particules de braise
        public float emberDrift = 0.22f;            // vitesse de derive
        public float emberVeins = 0.4f;             // lignes rougeoyantes entre elles
        public float emberGrain = 0.55f;            // variation fine par particule
        public float emberLimb = 0.5f;              // eclaircissement du pourtour
        public float frontIntensity = 5f;           // front brulant qui nettoie le sable
        public float frontWidth = 2.4f;
        public float frontWobble = 1.1f;            // relief irregulier du front
        public float breatheAmount = 0.07f;         // respiration lente (fraction d'intensite)
        public float breatheSeconds = 6.5f;
        // Bocal : lumiere
        [Header("Bocal : lumière")]
        public Color jarLightColor = new Color(1f, 0.62f, 0.3f);
        /// <summary>
        /// jarLightColor is a plain Color, not HDR, so the light's strength is set by this
        /// intensity alone.
        /// </summary>
        public float jarLightIntensity = 420f;
        public float jarLightRange = 110f;
        public float jarLightHeight = 0.5f;
        public float jarLightFlicker = 0.06f;
        public float jarGroundLift = 0.6f, jarGroundWrap = 0.35f, jarGroundBoost = 1f;
        public float glowFromElevation = 3f, glowFullElevation = -5f;
        public float igniteSeconds = 9f;            // dessin du bocal dans le ciel vide
        public float igniteAt = 0.6f;
        public float duskHour = 20.3f, nightHour = 21f;
        // Ruban d'étoiles
        [Header("Ruban d'étoiles")]
        public int ribbonGrains = 60000;            // bloc d'étoiles montant du bocal
        public int ribbonMist = 7200;               // brume d'or qui cache la source
        public int ribbonArms = 2, ribbonStrands = 3;
        public float ribbonNominalSeconds = 20f;
        public float ribbonTravelSeconds = 6.5f;
        public float ribbonStopSeconds = 12.5f;     // ralentissement joliment aléatoire
        public float ribbonSpeedSpread = 0.24f;     // amplitude de ce ralentissement
        public float ribbonStartDepth = 5f;
        public float ribbonMouthRadius = 9.5f;
        public float ribbonRopeRadius = 3.2f;
        public float ribbonTrunkHeight = 60f;
        public float ribbonSkyHeight = 300f;
        public float ribbonReach = 420f;
        public float ribbonSwirl = 2.2f;
        public float ribbonTurns = 3f;
        public float ribbonSpin = 0.5f;
        public float ribbonFanWidth = 46f;
        public float ribbonGrainSize = 0.2f;
        public float ribbonGrainGrow = 7f;
        public float ribbonMistSize = 4f;
        public float ribbonMistGrow = 5f;
        public float ribbonMinPixels = 1.6f;
        /// <summary>
        /// The ribbon colors are HDR like the embers, and grains and mist have separate intensity
        /// scalars below.
        /// </summary>
        [ColorUsage(false, true)] public Color ribbonGold = new Color(1f, 0.7f, 0.28f);
        [ColorUsage(false, true)] public Color ribbonPale = new Color(1f, 0.93f, 0.8f);
        public float ribbonIntensity = 1.55f;
        public float ribbonMistIntensity = 0.08f;
        public float ribbonCore = 1.2f;
        public float ribbonMistFade = 1.5f;
        public float ribbonFanPoint = 70f;
        public float revealFromSeconds = 2.2f;
        public float revealToSeconds = 17.5f;
        public float ribbonSeconds = 7f;
        public float ribbonCoreShare = 0.55f, ribbonCoreWidth = 0.34f;
        public float ribbonStretch = 3.4f, ribbonStretchEnd = 0.8f;
        public float ribbonSustain = 0.42f;
        [Header("Ambiances de la nuit")]
        public string nightCue = "nuit";            // criquets + grillons, en bouclage
        public float nightVolume = 1.0f;
        public string tideCue = "maree";            // la mer, seulement au bord de l'eau
        public float tideVolume = 1.0f;
        public float ambienceRate = 0.30f;
        // Marée : une bande de sable, tout du long, mouillée puis rendue à vide.
        [Header("Marée")]
        public float tideWetShare = 0.45f;          // part haute de la bande mouillée
        // Marée : monte plus loin à l'intérieur, mais au plus ~1 m à la côte.
        public float tideMaxDepth = 1.05f;
        public float tideFloodDepth = 2.4f;
        public float tideLowShare = 0.22f;          // la marée ne bat jamais à vide
        public float tideFloorCeiling = 2.2f;
        public float tideSampleStep = 1.25f;
        public float tideDryMargin = 0.06f;
        public float tideMaxRate = 0.02f;
        public float tideDrySeconds = 240f;
        public float tideRiseSeconds = 13f;
        public Color waterShallow = new Color(0.16f, 0.30f, 0.34f);
        public Color waterDeep = new Color(0.03f, 0.10f, 0.16f);
        public float waterAbsorb = 1.7f;
        public float waterEdge = 0.01f;                 // largeur du trait vert marin
        public float waterFresnelBase = 0.05f;
        public float waterFresnelPower = 4.2f;
        public float waterReflection = 1.3f;
        public float waterStars = 3.3f;
        public float waterStarRipple = 0.35f;
        public float waterStarFace = 0.40f;
        public float rippleStrength = 0.11f;
        public float rippleLarge = 9.0f;
        public float rippleSmall = 2.7f;
        public float rippleSpeed = 0.22f;
        public float rippleCalmDepth = 0.30f;
        public float foamWidth = 0.022f;
        public float foamStrength = 0.60f;
        public float foamLap = 0.012f;                  // va-et-vient de la mousse
        public float foamSurge = 3.0f;
        public float glintPower = 520f;
        public float glintStrength = 5.0f;
        public float glintSheen = 0.25f;
        public float streakStrength = 1.3f;
        public float streakSpread = 0.06f;
        public float wetDarken = 0.36f;
        public float wetBand = 0.07f;
        // Lampe à huile
        [Header("Lampe à huile")]
        public Vector3 lampOffset = new Vector3(0.6f, 0.905f, 0.04f);
        public float lampYaw = 240f;
        public float lampScale = 0.62f;
        public Vector3 lampFlame = new Vector3(0.255f, 0.16f, 0f);
        public float flameSize = 0.06f;
        [ColorUsage(false, true)] public Color flameColor = new Color(1f, 0.62f, 0.2f);
        public float flameIntensity = 7f;
        public Color lampLightColor = new Color(1f, 0.6f, 0.28f);
        public float lampLightIntensity = 2.4f;
        public float lampLightRange = 7.5f;
        public float lampFlicker = 0.16f;
        public float lampFlickerSpeed = 7f;
        public float lampPopSeconds = 0.4f;
        // Pas dans l'eau
        [Header("Pas dans l'eau")]
        public float splashDepth = 0.02f;
        public Color splashColor = new Color(0.78f, 0.87f, 1f, 0.55f);
        public float splashSize = 0.035f;
    }

    /// <summary>Les imprévus : ils arrivent seuls, et feraient passer le joueur à côté s'il les ratait.</summary>
    [CreateAssetMenu(menuName = "Vide un désert/Imprévus", fileName = "EventsConfig")]
    public sealed class EventsConfig : ScriptableObject
    {
        public GameObject scarabPrefab;         // Assets/Art/Events/scarab.glb
        public GameObject glassPrefab;          // Assets/Art/Events/meteorite.glb
        // Scarabée sacré
        public int scarabLevel = 2;
        /// <summary>
        /// Both bounds are in seconds, so the defaults space beetle visits between 80 s and 140 s,
        /// which is roughly 1.3 to 2.3 minutes.
        /// </summary>
        public float scarabMin = 80f, scarabMax = 140f;  // secondes entre deux passages, tirées au hasard
        public float scarabLife = 18f;          // s'il n'est pas attrapé, il disparaît
        public float scarabSpeed = 4.4f;
        public float scarabCatch = 1.25f;
        public float scarabNear = 9f;
        public float scarabFar = 15f;
        /// <summary>
        /// Game.SousPerGrain multiplies the base price by feverFactor while GameState.feverSeconds
        /// is above 0, so the default of 2 doubles each grain's price for the fever's duration.
        /// </summary>
        public float feverSeconds = 40f;        // pendant ce temps, le grain rapporte davantage
        public float feverFactor = 2f;
        public int scarabEclats = 2;
        // Météorite
        public int meteorLevel = 3;
        /// <summary>
        /// With the defaults, meteorite intervals run from 420 s to 660 s, which is 7 to 11
        /// minutes.
        /// </summary>
        public float meteorMin = 420f;
        public float meteorMax = 660f;
        public float meteorWarning = 5f;
        public float meteorNear = 28f;
        public float meteorFar = 55f;
        public float craterRadius = 5.5f;       // ce que ça enlève du cône
        public float craterVolume = 55f;
        public int glassCount = 8;
        public int glassEclats = 2;
        // La météorite apparaît dans la collection des trouvailles
        public string meteoriteId = "meteorite";
    }
    /// <summary>Une trouvaille possible.</summary>
    [Serializable]
    public sealed class FindDefinition
    {
        /// <summary>
        /// This is the key for every lookup. FindsConfig.Find returns the first entry whose id
        /// matches, and GameState.held and delivered store the id string, not the definition.
        /// </summary>
        public string id;
        public string title;                   // ce que le livre en dit
        [TextArea] public string note;
        /// <summary>
        /// The three values line up with the three default entries of FindsConfig.rarityNames, in
        /// order.
        /// </summary>
        public int rarity;                     // 0 commune · 1 rare · 2 légendaire
        public GameObject prefab;              // l'objet (Assets/Art/Finds/<id>.glb)
        public Sprite icon;                    // Assets/Art/UI/Finds/<id>.png
        /// <summary>
        /// TotalPlacements skips eventOnly definitions, so their count adds no objects to the
        /// world.
        /// </summary>
        public bool eventOnly;                 // n'apparaît pas comme un objet posé
        /// <summary>
        /// EclatsOf scales this value by the EclatGain bonus and keeps at least 1. The first
        /// delivery of a type pays double, so 3 éclats with a bonus of 1 pays 6 the first time and
        /// 3 after that.
        /// </summary>
        public int eclats = 3;
        /// <summary>
        /// ValueOf converts these seconds into sous at the current SousPerMinute. For example, 30 s
        /// at 600 sous/min gives 300, the minSous of 500 wins, and the result is then multiplied by
        /// the FindValue bonus.
        /// </summary>
        public float seconds = 30f;            // l'équivalent en seau
        public double minSous = 500;
        public float height = 0.4f;
        /// <summary>
        /// This count is added to TotalPlacements only when eventOnly is false.
        /// </summary>
        public int count = 3;                  // objets au total
    }

    /// <summary>
    /// Les objets que le joueur trouve en se promenant, posés dans le sable au début de la partie.
    /// </summary>
    [CreateAssetMenu(menuName = "Vide un désert/Trouvailles", fileName = "FindsConfig")]
    public sealed class FindsConfig : ScriptableObject
    {
        /// <summary>
        /// The array may be null. Both Find and TotalPlacements treat a null array as an empty
        /// list.
        /// </summary>
        public FindDefinition[] finds;
        public Color[] rarityColors;

        /// <summary>
        /// Linear search that returns the first definition whose id matches, or null when the id is
        /// absent or the array is null.
        /// </summary>
        public FindDefinition Find(string id)
        {
            if (finds == null) return null;
            for (int i = 0; i < finds.Length; i++)
                if (finds[i].id == id) return finds[i];
            return null;
        }

        // Nombre d'objets posés dans le monde (les trouvailles d'imprévu n'en ont pas)
        public int TotalPlacements
        {
            // Sums count over the definitions that are not eventOnly. For example, three finds
            // with count 3, one of them eventOnly, give 6 placements.
            get
            {
                int n = 0;
                if (finds == null) return 0;
                for (int i = 0; i < finds.Length; i++)
                    if (!finds[i].eventOnly) n += finds[i].count;
                return n;
            }
        }

        // le livre les classe dans l'ordre : commune, rare, légendaire
        public string[] rarityNames = { "Commune", "Rare", "Légendaire" };
        /// <summary>
        /// The seed is a fixed int on the asset, and nothing in this class changes it.
        /// </summary>
        public int seed = 11;                 // même monde, mêmes trouvailles

        public float keepFromStall = 14f;
        public float nearRadius = 30f;         // objets assez proches du garage pour être vus
        public int nearCount = 3;              // combien, autour du garage
        public float pickRange = 3.6f;
        public float exposedShare = 0.3f;
        public float priceBonusPerType = 0.03f; // du montant de chaque vente, par trouvaille distincte
        public float detectorRange = 34f;      // à partir de quelle distance il chante
    }
    /// <summary>La collection et la vente des trouvailles.</summary>
    public static class Collection
    {
        /// <summary>Un objet est arrivé dans la réserve de fouilleur.</summary>
        public static event Action<FindDefinition> Picked;

        /// <summary>
        /// L'objet a été rendu ; le booléen dit si c'est une première.
        /// </summary>
        public static event Action<FindDefinition, bool> Shown;

        /// <summary>
        /// Runs at SubsystemRegistration, before the first scene loads. This clears handlers left
        /// over from a previous play session when domain reload is disabled, so objects from an
        /// earlier session are not called.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void ResetStatics()
        {
            Picked = null;
            Shown = null;
        }


        // ---- Collection écrite ----

        public static int CountOf(string id)
        {
            // Counts every occurrence of the id in delivered, which holds one entry per delivered
            // object. For example, delivered [a, b, a] gives CountOf("a") = 2.
            int n = 0;
            List<string> delivered = Game.State.delivered;
            for (int i = 0; i < delivered.Count; i++)
                if (delivered[i] == id) n++;
            return n;
        }

        /// <summary>
        /// Counts the configured definitions whose id appears at least once in delivered, so copies
        /// count once. Ids in delivered with no definition are ignored, and the result is 0 when
        /// the finds config or its array is missing.
        /// </summary>
        public static int DistinctTypes()
        {
            FindsConfig f = Game.Config.finds;
            if (f == null || f.finds == null) return 0;
            int n = 0;
            for (int i = 0; i < f.finds.Length; i++)
                if (Game.State.delivered.Contains(f.finds[i].id)) n++;
            return n;
        }


        // ---- Vente ----

        public static double ValueOf(FindDefinition find)
        {
            // The price is the larger of minSous and the sous the find's seconds would earn at the
            // current rate, multiplied by the FindValue bonus and passed through Economy.Nice.
            // Because the rate is read at sale time, the same find sells for more as income grows.
            double fromTime = Economy.SousPerMinute() * find.seconds / 60.0;
            return Economy.Nice(Math.Max(find.minSous, fromTime) * Bonus.Get(Stat.FindValue));
        }

        public static int EclatsOf(FindDefinition find)
        {
            // Mathf.RoundToInt rounds halves to the even number, so eclats 3 with a bonus of 1.5
            // gives 4.5, which rounds to 4. The floor of 1 keeps a definition with 0 éclats paying
            // something.
            return Mathf.Max(1, Mathf.RoundToInt(find.eclats * Bonus.Get(Stat.EclatGain)));
        }


        // ---- Ramassage ----

        // Le joueur a ramassé un objet.
        public static void Pick(FindDefinition find, int placement)
        {
            // A negative placement marks a find that has no world object, such as an event find,
            // so only non-negative indexes go into taken. held is a list, so the same id can be
            // held several times.
            GameState s = Game.State;
            if (placement >= 0)
                s.taken.Add(placement);
            s.held.Add(find.id);
            s.NotifyChanged();
            Picked?.Invoke(find);
        }

        // Le camion rentre : les trouvailles de la réserve sont rendues et payées.
        // Rend le nombre de trouvailles.
        public static int DeliverHeld(out double sous, out int eclats)
        {
            // The out values are zeroed first, so the early return below reports 0 sous and 0
            // éclats.
            sous = 0;
            eclats = 0;
            GameState s = Game.State;
            FindsConfig c = Game.Config.finds;
            int n = s.held.Count;
            // When nothing is held or there is no finds config, the method returns 0 and leaves
            // held untouched.
            if (n == 0 || c == null) return 0;

            for (int i = 0; i < n; i++)
            {
                // Ids that no longer resolve are skipped without pay. They are still counted in n
                // and are removed by the Clear below.
                FindDefinition find = c.Find(s.held[i]);
                if (find == null) continue;
                // The discovery test runs before this item's Add. Two copies of a new type in one
                // batch therefore pay double éclats only for the first, because the second finds
                // the id already in delivered.
                bool discovery = !s.delivered.Contains(find.id);
                sous += ValueOf(find);
                // Une première rapporte le double d'éclats.
                eclats += EclatsOf(find) * (discovery ? 2 : 1);
                s.delivered.Add(find.id);
                // Bonus.Invalidate runs after each item is recorded, before ValueOf prices the
                // next item in the same batch.
                Bonus.Invalidate();
                // Shown fires inside the loop, after delivered is updated but before money and
                // éclats are added, so handlers see the collection change ahead of the payout.
                Shown?.Invoke(find, discovery);
            }
            // Money and éclats are added once for the whole batch, followed by a single
            // NotifyChanged rather than one per item.
            s.held.Clear();
            s.money += sous;
            s.eclats += eclats;
            s.NotifyChanged();
            return n;
        }
    }
    /// <summary>
    /// Static access point for the current GameState and its config, plus the quantities derived
    /// from both. Every getter recomputes its value on each call, so callers always see the current
    /// tool, container, bonuses and fever.
    /// </summary>
    public static class Game
    {
        /// <summary>
        /// GameState.Changed is an instance event, so listeners on a replaced state stop hearing
        /// changes. Replace raises this event before the new state's Changed, so subscribers can
        /// move to the new state first.
        /// </summary>
        public static event Action StateReplaced;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void ResetStatics()
        {
            // Starts from an empty GameState with no tool or container id; NewGame or Replace
            // fills it before play.
            State = new GameState();
            StateReplaced = null;
        }

        /// <summary>
        /// Reads GameConfig.Instance on every access, which loads the asset lazily on first use.
        /// </summary>
        public static GameConfig Config { get { return GameConfig.Instance; } }
        public static GameState State { get; private set; } = new GameState();

        /// <summary>
        /// The tool is looked up by id on each access and is null when the id matches neither a
        /// shop tool nor the ending broom.
        /// </summary>
        public static ToolDefinition CurrentTool { get { return Config.FindTool(State.toolId); } }
        public static ContainerDefinition CurrentContainer { get { return Config.FindContainer(State.containerId); } }

        public static float CapacityLiters
        {
            get
            {
                // A missing container or tool counts as 0 liters. For example, a 10 L container
                // plus a 2 L tool bonus with a Capacity bonus of 1.5 gives 18 L.
                float container = CurrentContainer != null ? CurrentContainer.capacityLiters : 0f;
                float toolBonus = CurrentTool != null ? CurrentTool.capacityBonusLiters : 0f;
                return (container + toolBonus) * Bonus.Get(Stat.Capacity);
            }
        }

        public static double BasePrice { get { return Config.economy.sousPerGrain * Bonus.Get(Stat.Price); } }

        public static bool Fever { get { return State.feverSeconds > 0f; } }
        public static double SousPerGrain
        {
            // When no events config exists, the fever factor stays at 1. For example, sousPerGrain
            // 0.01 with a Price bonus of 1.2 gives 0.012, and 0.024 during fever with the default
            // factor of 2.
            get { return BasePrice * (Fever && Config.events != null ? Config.events.feverFactor : 1f); }
        }

        // La machine qu'on conduit : la plus grosse possédée.
        public static MachineDefinition OwnedMachine
        {
            // Scans from the end of the array, so "largest" means "latest in the config order".
            // Owning A and B from [A, B, C] returns B.
            get
            {
                MachineDefinition[] machines = Config.machines;
                if (machines == null) return null;
                for (int i = machines.Length - 1; i >= 0; i--)
                    if (State.ownedMachines.Contains(machines[i].id)) return machines[i];
                return null;
            }
        }

        public static double CapacityGrains { get { return CapacityLiters * Config.GrainsPerLiter; } }
        /// <summary>
        /// Clamped at 0 so that carrying more than the capacity, for example after the capacity
        /// drops, never yields negative room.
        /// </summary>
        public static double FreeGrains { get { return Math.Max(0.0, CapacityGrains - State.carriedGrains); } }

        public static double RemainingGrains
        {
            get
            {
                // removedVolume is in cubic meters, and the floor drops partial grains. With
                // 1,000,000 grains over a target of 100 m³, there are 10,000 grains per m³.
                // Removing 2.5 m³ takes 25,000 grains, and with 300 single grains, 974,700 remain.
                double equipmentTaken = Math.Floor(State.removedVolume * Config.GrainsPerCubicMeter);
                double remaining = Config.economy.totalGrains - equipmentTaken - State.singleGrains;
                return remaining < 0 ? 0 : remaining;
            }
        }

        /// <summary>
        /// RemainingGrains is never negative, so the ratio never exceeds 1. With the numbers above
        /// it is 1 − 974,700 / 1,000,000 = 0.0253.
        /// </summary>
        public static double EmptiedRatio { get { return 1.0 - RemainingGrains / Config.economy.totalGrains; } }

        /// <summary>
        /// The starting tool and container are both equipped and added to the owned sets, so
        /// ownership matches what is equipped from the first frame.
        /// </summary>
        public static void NewGame()
        {
            GameState s = new GameState();
            s.toolId = Config.economy.startingToolId;
            s.containerId = Config.economy.startingContainerId;
            s.ownedTools.Add(s.toolId);
            s.ownedContainers.Add(s.containerId);
            Replace(s);
        }

        // Reprend une partie à l'état donné (chargement de sauvegarde).
        public static void Replace(GameState state)
        {
            // The new state is set before anything else, so every call below already reads it.
            // Forget and Invalidate then drop anything derived from the old state, and
            // StateReplaced fires before NotifyChanged so listeners can resubscribe first.
            State = state;
            EndingState.Forget();
            Bonus.Invalidate();
            StateReplaced?.Invoke();
            State.NotifyChanged();
        }
    }
    /// <summary>
    /// Root asset that references every other config. Game.Config reaches it through Instance, and
    /// the id lookups below resolve the strings stored in GameState.
    /// </summary>
    [CreateAssetMenu(menuName = "Vide un désert/Configuration du jeu", fileName = "GameConfig")]
    public sealed class GameConfig : ScriptableObject
    {
        public Palette palette;
        public EconomyConfig economy;
        public SandFieldConfig sandField;
        public PlayerTuning player;
        public MerchantScript merchant;
        public CrewScript crewScript;
        public ToolDefinition[] tools;
        public ContainerDefinition[] containers;
        public MachineDefinition[] machines;
        public CrewConfig crew;
        public ShopTab[] shopTabs;
        public GuideContent guide;
        public ResearchConfig research;
        public MarcelConfig marcel;
        public FindsConfig finds;
        public StructuresConfig structures;
        public EventsConfig events;
        public PatchNotesConfig notes;
        public EndingConfig ending;

        /// <summary>
        /// The loaded instance is cached in a static field. A null result is not cached, so a
        /// failed Resources.Load is retried on the next access.
        /// </summary>
        static GameConfig cached;
        public static GameConfig Instance
        {
            get
            {
                // Resources.Load finds the asset by the name GameConfig under a Resources folder
                // and returns null when none exists.
                if (cached == null) cached = Resources.Load<GameConfig>("GameConfig");
                return cached;
            }
        }

        /// <summary>
        /// Shop tools are searched first, then the ending broom. A shop tool that shares the
        /// broom's id therefore takes precedence over the broom.
        /// </summary>
        public ToolDefinition FindTool(string id)
        {
            for (int i = 0; i < tools.Length; i++)
                if (tools[i].id == id) return tools[i];
            // Le balai de fin : absent du magasin.
            if (ending != null && ending.broom != null && ending.broom.id == id)
                return ending.broom;
            return null;
        }

        /// <summary>
        /// Returns the first container with a matching id, or null when no container matches.
        /// </summary>
        public ContainerDefinition FindContainer(string id)
        {
            for (int i = 0; i < containers.Length; i++)
                if (containers[i].id == id) return containers[i];
            return null;
        }

        /// <summary>
        /// Returns null when the machine array is missing or no id matches.
        /// </summary>
        public MachineDefinition FindMachine(string id)
        {
            if (machines == null) return null;
            for (int i = 0; i < machines.Length; i++)
                if (machines[i].id == id) return machines[i];
            return null;
        }

        // Conversions
        public double GrainsPerCubicMeter { get { return economy.totalGrains / sandField.targetVolume; } }
        /// <summary>
        /// The economy's total grains spread over the field's target volume give grains per m³, and
        /// dividing by 1000 L per m³ gives grains per liter. For example, 10,000 per m³ is 10 per
        /// liter.
        /// </summary>
        public double GrainsPerLiter { get { return GrainsPerCubicMeter / 1000.0; } }
    }
    // État de la partie, sans MonoBehaviour, donc testable.
    public sealed class GameState
    {
        // Tout ce qui est montré à l'écran se raccorde à ce signal.
        public event Action Changed;

        /// <summary>
        /// Nothing raises Changed automatically. Every code path that mutates the state must call
        /// this itself, as Collection, Game and Marcel do after each change.
        /// </summary>
        public void NotifyChanged()
        {
            Changed?.Invoke();
        }
        public double money;              // en sous
        public double carriedGrains;      // dans le seau
        public double soldGrains;
        // Grains ramassés à l'unité.
        public double singleGrains;
        /// <summary>
        /// Measured in cubic meters, since Game.RemainingGrains multiplies it by
        /// GrainsPerCubicMeter.
        /// </summary>
        public double removedVolume;
        /// <summary>
        /// Resolved through GameConfig.FindTool, so this can also hold the ending broom's id.
        /// </summary>
        public string toolId;
        public string containerId;
        public bool introSeen;
        public bool bookRead;
        public float playSeconds;
        public float battery = 1f;        // charge du téléphone, 0 à 1
        /// <summary>
        /// Marcel.Level reads this field with a floor of 1, so a stored 0 behaves as level 1.
        /// </summary>
        public int marcelLevel = 1;       // 1..4
        public int workers;               // nombre d'équipiers
        // Le drapeau : possédé, planté, et sa position.
        public bool hasFlag;
        public bool flagPlanted;
        public float flagX, flagZ;

        // La grande pelle : ce qui est dans son godet.
        public double machineGrains;

        // Où la pelle a été posée, pour la retrouver à l'identique.
        public bool hasMachinePose;
        public float machineX, machineZ, machineYaw;

        // Indices déjà montrés au joueur.
        public bool crewHintSeen;
        public bool machineHintSeen;

        // Éclats (monnaie à part des sous), cachets, cadeaux, commandes.
        public double eclats;
        public int stamps;
        /// <summary>
        /// ForceLevelUp adds one gift per level gained, and TakeGift spends one.
        /// </summary>
        public int gifts;                   // cadeaux du niveau à prendre
        /// <summary>
        /// This count only increases, and it seeds the gift draw. Each taken gift therefore changes
        /// the next offer.
        /// </summary>
        public int giftsTaken;              // règle le tirage : chaque cadeau est nouveau
        public int ordersDone;
        public float orderTimer = 4f;       // s'écoule jusqu'à la première commande
        public double handGrains;
        public double crewGrains;
        public double machineSold;
        public double pumpGrains;
        public double industryGrains;
        public bool industryHintSeen;

        // Imprévus : le scarabée, la météorite
        public int scarabs;
        public int meteors;
        /// <summary>
        /// These are the countdowns for a fresh game. They differ from the random intervals in
        /// EventsConfig.
        /// </summary>
        public float scarabTimer = 45f;
        public float meteorTimer = 240f;
        /// <summary>
        /// Any value above 0 turns on fever pricing in Game.SousPerGrain.
        /// </summary>
        public float feverSeconds;
        /// <summary>
        /// The readonly collections can never be reassigned, so loading a save has to fill these
        /// instances rather than replace them.
        /// </summary>
        public readonly HashSet<string> research = new HashSet<string>();
        /// <summary>
        /// A gift taken several times appears several times in this list, and Marcel.Stacks counts
        /// the entries.
        /// </summary>
        public readonly List<string> perks = new List<string>();   // cumulables : un cadeau = une entrée
        public readonly List<OrderState> orders = new List<OrderState>();
        // Les trouvailles : les emplacements déjà pris, ce qui est dans la réserve,
        // et ce que le camion a déjà rendu.
        public readonly HashSet<int> taken = new HashSet<int>();
        public readonly List<string> held = new List<string>();
        /// <summary>
        /// One entry is stored per delivered object, so the level criterion delivered.Count counts
        /// copies, while Collection.DistinctTypes counts types.
        /// </summary>
        public readonly List<string> delivered = new List<string>();
        public bool findHintSeen;
        public bool buildHintSeen;
        public bool levelHintSeen;

        // Jalons : cochés une seule fois
        public readonly List<Milestone> milestones = new List<Milestone>();

        // Les constructions sur le site, et le stock du chantier
        public readonly List<StructureState> structures = new List<StructureState>();
        public readonly List<string> stock = new List<string>();

        // Ce que le joueur possède
        public readonly HashSet<string> ownedTools = new HashSet<string>();
        public readonly HashSet<string> ownedContainers = new HashSet<string>();
        public readonly HashSet<string> ownedMachines = new HashSet<string>();

        // La fin de partie : son étape et son horloge.
        public int endingStage;
        public float endClock;

        // --- Le final ---
        public float endSeconds;
        public bool broomAnnounced;
        public double broomGrains;
    }
    [Serializable]
    public sealed class GuidePage
    {
        public string title;
        [TextArea] public string body;
        // Un croquis
        public Sprite picture;
    }

    /// <summary>Le mode d'emploi.</summary>
    [CreateAssetMenu(menuName = "Vide un désert/Manuel", fileName = "GuideContent")]
    public sealed class GuideContent : ScriptableObject
    {
        public string title = "Manuel";
        public GuidePage[] pages;
        // Papier du livre : l'UI ne code pas de couleur, c'est la config qui la choisit
        public Color paper = Color.white;
    }

    /// <summary>Une grosse machine d'occasion, achetée au Joker 42 et garée au garage.</summary>
    [CreateAssetMenu(menuName = "Vide un désert/Machine", fileName = "Machine")]
    public sealed class MachineDefinition : ScriptableObject
    {
        /// <summary>
        /// FindMachine and Game.OwnedMachine match this id against GameState.ownedMachines.
        /// </summary>
        public string id;
        public string displayName;
        [TextArea] public string description;
        public double price;
        public Sprite icon;

        // Ce que le godet avale d'un coup, et ce que la caisse peut porter.
        public float bucketLiters = 300f;
        public float capacityLiters = 8000f;

        // Conduite
        public float driveSpeed = 4.2f;
        public float reverseSpeed = 2.6f;
        public float turnSpeed = 62f;
        public float acceleration = 5f;
        public float swingSpeed = 170f;

        // Ce que le bras sait atteindre, horizontalement.
        public float reachMin = 2.3f;
        public float reachMax = 4.7f;
        public float digRadius = 0.8f;

        // Drag, crowd, lift and swing-load as separate beats. Every second here is a second
        // of work taken away from the player, so the defaults favour speed over grace.
        public float dragLength = 1.25f;
        public float plungeSeconds = 0.42f;
        public float crowdSeconds = 0.6f;
        public float liftSeconds = 0.36f;
        public float dumpSeconds = 0.5f;
        public float returnSeconds = 0.3f;

        public float depositRange = 11f;
        public float tipLitersPerSecond = 2600f;

        // Distance gardée autour de la machine.
        public float keepOut = 2.4f;
    }

    /// <summary>Un palier de Marcel : ce qu'il faut pour l'atteindre.</summary>
    [Serializable]
    public sealed class MarcelLevel
    {
        public string title;                 // "Fouilleur", "Maître sableux", ...
        [TextArea] public string opens;      // ce qui s'ouvre
        /// <summary>
        /// Compared with Marcel.SoldLiters. Any threshold of 0 is left out of Criteria and
        /// Progress, and CanLevelUp treats it as met.
        /// </summary>
        public double liters;                // litres vendus
        public int orders;                   // commandes honorées
        /// <summary>
        /// Compared with delivered.Count, so three copies of one find count as 3.
        /// </summary>
        public int finds;                    // trouvailles rendues
        public int research;                 // inventions
        /// <summary>
        /// ForceLevelUp adds the reward of the level being reached.
        /// </summary>
        public int rewardEclats;             // éclats donnés au passage de niveau
    }

    /// <summary>Un cadeau possible : cumulables, tirés à part égale.</summary>
    [Serializable]
    public sealed class PerkDefinition
    {
        public string id;
        public string title;
        [TextArea] public string description;
        public Sprite icon;
        /// <summary>
        /// TakeGift branches on this value: Stat adds a stack, Eclats and Money pay immediately,
        /// and Worker adds crew up to the cap.
        /// </summary>
        public PerkKind kind;
        public Stat stat;                    // pour les cadeaux Stat
        /// <summary>
        /// Its meaning depends on kind. Eclats pays amount × (1 + Level), so 5 at level 2 gives 15.
        /// Money pays amount minutes of current income, and Worker adds amount rounded to whole
        /// workers.
        /// </summary>
        public float amount;                 // la part de +1 que donne le cadeau par prise (Stat)
        /// <summary>
        /// DrawGifts checks this cap only for Stat gifts, and TakeGift does not check it at all.
        /// </summary>
        public int maxStacks = 3;            // plafond de cadeaux d'un même effet
        /// <summary>
        /// DrawGifts leaves the gift out while Marcel.Level is below this value.
        /// </summary>
        public int minLevel = 1;             // n'est proposé qu'à partir de ce niveau
    }

    /// <summary>Les niveaux, les cadeaux et les commandes de Marcel.</summary>
    [CreateAssetMenu(menuName = "Vide un désert/Marcel", fileName = "MarcelConfig")]
    public sealed class MarcelConfig : ScriptableObject
    {
        /// <summary>
        /// Index 0 describes level 1. The array length is MaxLevel, and the row for the next level
        /// is levels[Level].
        /// </summary>
        public MarcelLevel[] levels;            // Fouilleur, Maître sableux, Bâtisseur, Entrepreneur
        public PerkDefinition[] perks;          // les cadeaux

        public string[] levelUp;                // phrases au passage de niveau
        /// <summary>
        /// A format string whose {0} receives the gift's name.
        /// </summary>
        public string[] gift;                   // phrases à la prise d'un cadeau, {0} = nom du cadeau

        /// <summary>
        /// Returns the first perk with a matching id, or null when the array is missing or no id
        /// matches.
        /// </summary>
        public PerkDefinition FindPerk(string id)
        {
            if (perks == null) return null;
            for (int i = 0; i < perks.Length; i++)
                if (perks[i].id == id) return perks[i];
            return null;
        }

        public int stampsPerGift = 4;        // cachets pour un cadeau au niveau
        public int maxOrders = 3;            // commandes en attente
        // Niveau à partir duquel les commandes arrivent.
        public int ordersLevel = 2;
        public float orderDelay = 7f;
        public float orderDoneSeconds = 3.2f; // combien reste à l'écran quand une vente part
        public float orderMinutes = 2.2f;
        public float orderBonus = 0.6f;
        public float tripSeconds = 18f;
        public float timedSeconds = 100f;
    }

    /// <summary>Progression : le niveau du Joker 42 monte quand tout ce qu'on lui demande est fait.</summary>
    public static class Marcel
    {
        // Le niveau du joueur (1..4)
        public static event Action<int> LeveledUp;
        public static event Action<PerkDefinition> GiftTaken;

        // Les abonnés ne survivent pas à un rechargement sans Domain Reload.
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void ResetStatics()
        {
            LeveledUp = null;
            GiftTaken = null;
        }

        /// <summary>
        /// The floor of 1 keeps Current and Next indexing from going negative when the stored level
        /// is 0.
        /// </summary>
        public static int Level { get { return Mathf.Max(1, Game.State.marcelLevel); } }

        public static int MaxLevel
        {
            get
            {
                // Falls back to 1 when levels are missing, which makes AtMax true, so nothing can
                // level up without a config.
                return Game.Config.marcel != null && Game.Config.marcel.levels != null
                    ? Game.Config.marcel.levels.Length : 1;
            }
        }

        public static bool AtMax { get { return Level >= MaxLevel; } }

        public static MarcelLevel Current
        {
            get
            {
                MarcelConfig config = Game.Config.marcel;
                if (config == null || config.levels == null || config.levels.Length == 0) return null;
                // The index is clamped to the array, so a stored level of 6 with 4 rows reads row
                // 3.
                return config.levels[Mathf.Clamp(Level - 1, 0, config.levels.Length - 1)];
            }
        }

        // Niveau suivant (null si Marcel est au maximum)
        public static MarcelLevel Next
        {
            get
            {
                MarcelConfig config = Game.Config.marcel;
                if (config == null || AtMax) return null;
                // The AtMax guard keeps Level below the array length, so this index is valid. At
                // level 2, levels[2] is the row for level 3.
                return config.levels[Level];            // Level = index du suivant
            }
        }

        // Litres vendus depuis le début
        public static double SoldLiters { get { return Game.State.soldGrains / Game.Config.GrainsPerLiter; } }


        // ---- Critères ----

        // Combien de critères le palier compte
        public static int Criteria(MarcelLevel level)
        {
            // Counts only the positive thresholds. For example, liters 500, orders 0, finds 2 and
            // research 0 give 2 criteria.
            if (level == null) return 0;
            return (level.liters > 0 ? 1 : 0) +
                   (level.orders > 0 ? 1 : 0) +
                   (level.finds > 0 ? 1 : 0) +
                   (level.research > 0 ? 1 : 0);
        }

        // Avancement du prochain palier : moyenne des critères remplis / demandés
        public static float Progress(MarcelLevel level)
        {
            // Averages the clamped ratios of the positive thresholds. Selling 250 of 500 liters
            // gives 0.5 and delivering 3 of 2 finds gives 1, so progress is 0.75. With no
            // thresholds the result is 1.
            if (level == null) return 0f;
            GameState s = Game.State;
            float sum = 0f;
            int counted = 0;
            if (level.liters > 0) { sum += Mathf.Clamp01((float)(SoldLiters / level.liters)); counted++; }
            if (level.orders > 0) { sum += Mathf.Clamp01((float)s.ordersDone / level.orders); counted++; }
            if (level.finds > 0) { sum += Mathf.Clamp01((float)s.delivered.Count / level.finds); counted++; }
            if (level.research > 0) { sum += Mathf.Clamp01((float)s.research.Count / level.research); counted++; }
            return counted > 0 ? sum / counted : 1f;
        }

        // Tous les critères du palier suivant sont remplis, et la partie n'est pas finie
        public static bool CanLevelUp
        {
            get
            {
                MarcelLevel next = Next;
                // An ending that has stopped blocks levelling. All four comparisons must pass, and
                // a threshold of 0 always passes.
                if (next == null || EndingState.Stopped) return false;
                GameState s = Game.State;
                return SoldLiters >= next.liters
                    && s.ordersDone >= next.orders
                    && s.delivered.Count >= next.finds
                    && s.research.Count >= next.research;
            }
        }

        /// <summary>
        /// The &amp;&amp; short-circuits, so ForceLevelUp runs only when the criteria are met.
        /// </summary>
        public static bool LevelUp()
        {
            return CanLevelUp && ForceLevelUp();
        }

        // Monte sans attendre les critères.
        public static bool ForceLevelUp()
        {
            // Skips the criteria and the ending check, but stops at the maximum. The new level is
            // the floored Level plus 1, and LeveledUp fires after NotifyChanged with that level.
            if (AtMax) return false;
            GameState s = Game.State;
            MarcelLevel next = Next;
            s.marcelLevel = Level + 1;
            s.eclats += next.rewardEclats;
            s.gifts++;
            s.NotifyChanged();
            LeveledUp?.Invoke(s.marcelLevel);
            return true;
        }


        // ---- Cadeaux ----

        public static int Stacks(string perkId)
        {
            // Counts the list entries equal to the id, which gives the number of times that gift
            // was taken.
            int n = 0;
            List<string> perks = Game.State.perks;
            for (int i = 0; i < perks.Count; i++)
                if (perks[i] == perkId) n++;
            return n;
        }

        /// <summary>
        /// A shared scratch list, cleared at the start of each draw. The caller's offer list holds
        /// the only result that lasts.
        /// </summary>
        static readonly List<PerkDefinition> pool = new List<PerkDefinition>();

        public static void DrawGifts(List<PerkDefinition> offer, int count)
        {
            // The offer is emptied first, so a missing config returns an empty offer rather than a
            // stale one.
            offer.Clear();
            MarcelConfig c = Game.Config.marcel;
            if (c == null || c.perks == null) return;
            GameState s = Game.State;

            pool.Clear();
            for (int i = 0; i < c.perks.Length; i++)
            {
                PerkDefinition p = c.perks[i];
                // The filters are applied in order: minimum level; Stat stack cap; Worker gifts
                // when there is no crew config or the crew is full; and Crew, Machine and Pump
                // upgrades before the player owns a crew, machine or pump.
                if (p.minLevel > Level) continue;
                if (p.kind == PerkKind.Stat && Stacks(p.id) >= p.maxStacks) continue;
                if (p.kind == PerkKind.Worker && (Game.Config.crew == null || s.workers >= Game.Config.crew.maxWorkers)) continue;
                if (p.stat == Stat.Crew && p.kind == PerkKind.Stat && s.workers == 0) continue;            // l'efficacité d'une équipe ne tombe pas avant ses premières équipes
                if (p.stat == Stat.Machine && p.kind == PerkKind.Stat && s.ownedMachines.Count == 0) continue; // pareil pour les machines
                if (p.stat == Stat.Pump && p.kind == PerkKind.Stat && Structures.Owned(StructureKind.Pump) == 0) continue;  // l'efficacité des pompes ne tombe pas avant une pompe
                pool.Add(p);
            }

            // The seed depends only on giftsTaken and marcelLevel, so reopening the offer shows
            // the same gifts until one is taken or the level changes. For example, 0 gifts taken
            // at level 2 gives 0 + 209,458 + 17 = 209,475.
            System.Random tirage = new System.Random(s.giftsTaken * 7919 + s.marcelLevel * 104729 + 17);
            // Picks without replacement, so no gift appears twice, and the offer is shorter than
            // count when the pool runs out.
            while (offer.Count < count && pool.Count > 0)
            {
                int pick = tirage.Next(pool.Count);
                offer.Add(pool[pick]);
                pool.RemoveAt(pick);
            }
        }

        // Prend un cadeau.
        public static bool TakeGift(PerkDefinition perk)
        {
            GameState s = Game.State;
            // Refuses only when the perk is null or no gift is pending. Eligibility in the pool is
            // not checked again here.
            if (perk == null || s.gifts <= 0) return false;
            s.gifts--;
            s.giftsTaken++;
            if (perk.kind == PerkKind.Stat)
            {
                s.perks.Add(perk.id);
            }
            else if (perk.kind == PerkKind.Eclats)
            {
                // Uses the same formula as GiftEffect. Math.Round rounds halves to even, so 1.5 ×
                // 3 = 4.5 gives 4.
                s.eclats += Math.Round(perk.amount * (1 + Level));
            }
            else if (perk.kind == PerkKind.Money)
            {
                // Pays amount minutes of income at the moment the gift is taken, so the same gift
                // pays more later in the game.
                s.money += Economy.SousPerMinute() * perk.amount;
            }
            else if (perk.kind == PerkKind.Worker)
            {
                // The amount is rounded to whole workers and capped, so taking the gift at the cap
                // adds nothing.
                s.workers = Mathf.Min(Game.Config.crew.maxWorkers, s.workers + Mathf.RoundToInt(perk.amount));
            }
            // Runs for every kind of gift, not only Stat, before Changed and GiftTaken fire.
            Bonus.Invalidate();
            s.NotifyChanged();
            GiftTaken?.Invoke(perk);
            return true;
        }

        // Ce que le cadeau donne, en une ligne, au niveau du moment.
        public static string GiftEffect(PerkDefinition perk)
        {
            // Mirrors TakeGift's amounts at the current level and income, so the preview matches
            // what taking the gift pays right now. Stat and Worker gifts show their description
            // instead.
            if (perk.kind == PerkKind.Eclats)
                return "+ " + Math.Round(perk.amount * (1 + Level)).ToString() + " éclats";
            if (perk.kind == PerkKind.Money)
                return "+ " + NumberFormat.Short(Economy.SousPerMinute() * perk.amount) + " sous";
            return perk.description;
        }
    }

    /// <summary>Le Joker 42 d'Extrême Bazar : ce qu'il dit, et quand.</summary>
    [CreateAssetMenu(menuName = "Vide un désert/Marchand", fileName = "MerchantScript")]
    public sealed class MerchantScript : ScriptableObject
    {
        public string merchantName = "Marcel";
        public string[] wake;
        public string[] greeting;            // en entrant dans sa Réserve
        public string[] sale;                // au passage du camion, petit lot
        public string[] bigSale;             // au passage du camion, gros lot
        public string[] purchase;            // en achetant quelque chose
        public string[] tooDear;             // quand il n'y a pas assez pour payer
        public float quietSeconds = 6f;
        public float saleChance = 0.8f;
        public float greetingChance = 0.8f;
        /// <summary>
        /// A double, to compare directly with sale amounts in sous.
        /// </summary>
        public double bigSaleFactor = 8.0;   // montant du passage au-dessus duquel il s'excite
        // Bulle : le temps de la lire.
        public float bubbleSeconds = 1.9f;   // plancher, les bulles courtes restent un battement
        /// <summary>
        /// If the time is the larger of the floor and letters × this rate, a 20-letter line (1 s)
        /// stays at 1.9 s and a 60-letter line gets 3 s.
        /// </summary>
        public float bubbleSecondsPerLetter = 0.05f;
    }
}
