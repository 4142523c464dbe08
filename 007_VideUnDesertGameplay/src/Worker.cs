/*
 * One hired worker, digging where he stands. While the site runs he moves sand at the crew rate -
 * CrewConfig.LitersPerSecond for the walk from his spot to the stall, times the Crew bonus - from
 * the sand into crewGrains, and it is sold. His speech bubble hangs from BubbleAnchor.
 */
using UnityEngine;
using VideUnDesert.Progression;

namespace VideUnDesert.Gameplay
{
    public sealed class Worker : MonoBehaviour
    {
        private Transform anchor;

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
            Vector3 stall = Merchant.Instance != null ? Merchant.Instance.FunnelPoint : Vector3.zero;
            float liters = config.LitersPerSecond(Vector3.Distance(transform.position, stall)) * Bonus.Get(Stat.Crew);
            double grains = field.Remove(transform.position, config.digRadius, liters * Time.deltaTime * 0.001f)
                          * Game.Config.GrainsPerCubicMeter;
            if (grains <= 0d) return;
            Game.State.crewGrains += grains;
            Merchant.Sell(grains);
        }
    }
}
