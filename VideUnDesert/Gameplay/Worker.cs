/*
 * One hired worker, digging where he stands by the flag. While the site runs he moves sand at the
 * crew rate - CrewConfig.LitersPerSecond for the walk from the flag to the stall, times the Crew
 * and CrewSpeed bonuses - from the sand into his barrow; a full barrow (loadLiters) is delivered
 * into crewGrains and sold. When his spot runs dry he moves to sand within searchRadius of the
 * flag. His speech bubble hangs from BubbleAnchor.
 */
using UnityEngine;
using VideUnDesert.Progression;

namespace VideUnDesert.Gameplay
{
    public sealed class Worker : MonoBehaviour
    {
        private Transform anchor;
        /// <summary>Grains in his barrow, not yet delivered.</summary>
        private double load;

        public Transform BubbleAnchor => anchor;

        private void Awake()
        {
            anchor = new GameObject("Bulle").transform;
            anchor.SetParent(transform, false);
            anchor.localPosition = new Vector3(0f, 2.1f, 0f);
        }

        private void Update()
        {
            SandField field = SandField.Instance;
            CrewConfig config = Game.Config.crew;
            if (SiteFreeze.Frozen || config == null || field == null || !field.Ready) return;
            GameState state = Game.State;
            Vector3 flag = new Vector3(state.flagX, 0f, state.flagZ);
            Vector3 stall = Merchant.Instance != null ? Merchant.Instance.FunnelPoint : Vector3.zero;
            stall.y = 0f;
            float wanted = config.LitersPerSecond(Vector3.Distance(flag, stall)) * Bonus.Get(Stat.Crew) * Bonus.Get(Stat.CrewSpeed) * Time.deltaTime * 0.001f;
            float taken = field.Remove(transform.position, config.digRadius, wanted);
            if (taken < wanted * 0.5f)
            {
                Vector3 spot = StructureSite.SandNear(flag, config.searchRadius);
                spot.y = field.SampleHeight(spot);
                transform.position = spot;
            }
            load += taken * Game.Config.GrainsPerCubicMeter;
            if (load >= config.loadLiters * Game.Config.GrainsPerLiter) Deliver();
        }

        /// <summary>Sells what the barrow holds.</summary>
        public void Deliver()
        {
            if (load <= 0d) return;
            GameState state = Game.State;
            state.crewGrains += load;
            Merchant.Sell(load);
            load = 0d;
            state.NotifyChanged();
        }
    }
}
