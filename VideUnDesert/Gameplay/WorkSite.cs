/*
 * The crew's dig site, marked by the flag. Place plants the flag at a point and records it in
 * GameState; with workers hired and no flag yet, it is planted flagDistance from the stall, away
 * from the jar. Every hired worker then stands on a ring around the flag and digs there. The crew
 * is rebuilt whenever the flag moves or the number of workers changes; TakeLoads has each worker
 * deliver what he carries.
 */
using System.Collections.Generic;
using UnityEngine;
using VideUnDesert.Progression;

namespace VideUnDesert.Gameplay
{
    public sealed class WorkSite : MonoBehaviour
    {
        public static WorkSite Instance { get; private set; }

        /// <summary>The flag's model, moved to where it is planted.</summary>
        [SerializeField] private Transform flag;

        private readonly List<Worker> crew = new List<Worker>();
        private bool planted;

        private void Awake()
        {
            Instance = this;
        }

        private void OnDestroy()
        {
            if (Instance == this) Instance = null;
        }

        private void Update()
        {
            GameState state = Game.State;
            CrewConfig config = Game.Config.crew;
            StructureSite site = StructureSite.Instance;
            if (state.workers > 0 && !state.hasFlag && config != null && site != null)
            {
                Vector2 jar = Game.Config.sandField.jarCenter;
                Vector3 away = site.StallPoint - new Vector3(jar.x, site.StallPoint.y, jar.y);
                Place(site.StallPoint + away.normalized * config.flagDistance);
            }
            if (crew.Count != (state.flagPlanted ? state.workers : 0) || planted != state.flagPlanted) Rebuild();
        }

        public void Place(Vector3 position)
        {
            GameState state = Game.State;
            state.hasFlag = true;
            state.flagPlanted = true;
            state.flagX = position.x;
            state.flagZ = position.z;
            state.NotifyChanged();
            Rebuild();
        }

        public void TakeLoads()
        {
            foreach (Worker worker in crew) worker.Deliver();
        }

        private void Rebuild()
        {
            TakeLoads();
            foreach (Worker worker in crew) Destroy(worker.gameObject);
            crew.Clear();
            GameState state = Game.State;
            planted = state.flagPlanted;
            CrewConfig config = Game.Config.crew;
            SandField field = SandField.Instance;
            if (!planted || config == null) return;

            Vector3 center = new Vector3(state.flagX, 0f, state.flagZ);
            if (field != null) center.y = field.SampleHeight(center);
            if (flag != null) flag.position = center;
            for (int i = 0; i < state.workers; i++)
            {
                // Evenly round the flag, half the site radius out.
                float angle = i * Mathf.PI * 2f / state.workers;
                Vector3 spot = center + new Vector3(Mathf.Cos(angle), 0f, Mathf.Sin(angle)) * (config.siteRadius * 0.5f);
                if (field != null) spot.y = field.SampleHeight(spot);
                Worker worker = new GameObject($"{config.displayName} {i + 1}").AddComponent<Worker>();
                worker.transform.SetParent(transform, false);
                worker.transform.position = spot;
                crew.Add(worker);
            }
        }
    }
}
