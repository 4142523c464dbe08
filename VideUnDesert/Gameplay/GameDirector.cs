/*
 * Runs the game's clock on the Game scene. On waking it settles which state is played: the save
 * when the menu asked to continue, else a new game when none is set up. Every frame it counts the
 * play time, runs the golden fever down, ticks the orders and the milestones, refreshes the site
 * freeze when the ending stage changes, and sets the automatic income from the crew, the pumps
 * and the industry. StartFever lights the fever for a number of seconds.
 */
using UnityEngine;
using VideUnDesert.Progression;

namespace VideUnDesert.Gameplay
{
    [DefaultExecutionOrder(-100)]
    public sealed class GameDirector : MonoBehaviour
    {
        public static GameDirector Instance { get; private set; }

        private int stage = -1;

        private void Awake()
        {
            Instance = this;
            if (SaveGame.ContinueRequested)
            {
                SaveGame.ContinueRequested = false;
                if (!SaveGame.Load()) Game.NewGame();
            }
            else if (string.IsNullOrEmpty(Game.State.toolId))
            {
                Game.NewGame();
            }
        }

        private void OnDestroy()
        {
            if (Instance == this) Instance = null;
        }

        private void Update()
        {
            float dt = Time.deltaTime;
            GameState state = Game.State;
            state.playSeconds += dt;
            if (state.feverSeconds > 0f)
            {
                state.feverSeconds = Mathf.Max(0f, state.feverSeconds - dt);
                if (state.feverSeconds <= 0f) state.NotifyChanged();
            }
            Orders.Tick(dt);
            Milestones.Tick(dt);

            if (stage != EndingState.Stage)
            {
                stage = EndingState.Stage;
                SiteFreeze.Refresh();
            }
            Economy.AutoLitersPerMinute = SiteFreeze.Frozen ? 0d : AutoLitersPerSecond() * 60d;
        }

        public void StartFever(float seconds)
        {
            GameState state = Game.State;
            state.feverSeconds = Mathf.Max(state.feverSeconds, seconds);
            state.NotifyChanged();
        }

        /// <summary>What the crew, the placed pumps and the industry machines take at their nominal rates.</summary>
        private static double AutoLitersPerSecond()
        {
            GameState state = Game.State;
            double liters = Structures.PumpLitersPerSecond();
            CrewConfig crew = Game.Config.crew;
            if (crew != null && state.workers > 0 && state.flagPlanted)
            {
                Vector3 stall = Merchant.Instance != null ? Merchant.Instance.FunnelPoint : Vector3.zero;
                float walk = Vector3.Distance(new Vector3(state.flagX, 0f, state.flagZ), new Vector3(stall.x, 0f, stall.z));
                liters += state.workers * crew.LitersPerSecond(walk) * Bonus.Get(Stat.Crew) * Bonus.Get(Stat.CrewSpeed);
            }
            StructuresConfig set = Game.Config.structures;
            if (set != null)
            {
                foreach (StructureState placed in state.structures)
                {
                    StructureDefinition definition = set.Find(placed.id);
                    if (definition != null && Structures.IsMachine(definition.kind))
                        liters += Structures.NominalLiters(definition);
                }
            }
            return liters;
        }
    }
}
