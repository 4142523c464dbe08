/*
 * Lays the finds of the FindsConfig in the sand once the field is ready, drawn from the config's
 * seed so every game has the same ones in the same places. The first nearCount placements lie
 * around the stall, between keepFromStall and nearRadius; the rest spread over the field. A share
 * lies at the surface, the others under the sand, and placements already taken are skipped. Lay
 * also takes the finds that events bring, such as the meteorite. Once owned, the detector sings
 * (the detecteur loop) while the player is within detectorRange of a find not yet taken.
 */
using System.Collections.Generic;
using UnityEngine;
using VideUnDesert.Audio;
using VideUnDesert.Progression;

namespace VideUnDesert.Gameplay
{
    public sealed class Finds : MonoBehaviour
    {
        public static Finds Instance { get; private set; }

        [SerializeField] private Transform player;

        private readonly List<BuriedFind> items = new List<BuriedFind>();
        private bool laid;

        public IEnumerable<BuriedFind> Items => items;

        private void Awake()
        {
            Instance = this;
        }

        private void OnDestroy()
        {
            if (Instance == this) Instance = null;
            AudioManager.SetLoop("detecteur", false);
        }

        private void Update()
        {
            SandField field = SandField.Instance;
            AudioManager.SetLoop("detecteur", Bonus.Count(Stat.Detector) > 0 && Near());
            if (laid || field == null || !field.Ready) return;
            laid = true;
            FindsConfig config = Game.Config.finds;
            if (config == null || config.finds == null) return;

            var random = new System.Random(config.seed);
            float half = Game.Config.sandField.worldSize * 0.5f * 0.9f;
            Vector3 stall = StructureSite.Instance != null ? StructureSite.Instance.StallPoint : Vector3.zero;
            int placement = 0;
            foreach (FindDefinition definition in config.finds)
            {
                if (definition.eventOnly) continue;
                for (int i = 0; i < definition.count; i++, placement++)
                {
                    // Every placement draws its numbers, taken or not, so the others keep their spots.
                    float angle = (float)random.NextDouble() * Mathf.PI * 2f;
                    float reach = (float)random.NextDouble();
                    Vector3 spot = placement < config.nearCount
                        ? stall + new Vector3(Mathf.Cos(angle), 0f, Mathf.Sin(angle))
                            * Mathf.Lerp(config.keepFromStall, config.nearRadius, reach)
                        : new Vector3(Mathf.Lerp(-half, half, reach), 0f,
                            Mathf.Lerp(-half, half, (float)random.NextDouble()));
                    bool exposed = random.NextDouble() < config.exposedShare;
                    float depth = Mathf.Lerp(0.3f, 1.2f, (float)random.NextDouble());
                    if (Game.State.taken.Contains(placement)) continue;

                    // Buried ones sit fully under the surface, never below the rock.
                    float ground = field.SampleHeight(spot);
                    float under = exposed ? definition.height * 0.2f : definition.height + depth;
                    spot.y = ground - Mathf.Min(under, field.SampleSand(spot));
                    Lay(definition, spot, placement);
                }
            }
        }

        /// <summary>Whether a find not yet taken lies within the detector's range of the player.</summary>
        private bool Near()
        {
            FindsConfig config = Game.Config.finds;
            if (player == null || config == null) return false;
            foreach (BuriedFind find in items)
                if (!find.Taken && Vector3.Distance(find.transform.position, player.position) <= config.detectorRange) return true;
            return false;
        }

        /// <summary>Lays one find at a spot; event finds, such as the meteorite, have placement -1.</summary>
        public BuriedFind Lay(FindDefinition definition, Vector3 spot, int placement)
        {
            var find = new GameObject(definition.title).AddComponent<BuriedFind>();
            find.transform.SetParent(transform, false);
            find.transform.position = spot;
            find.Lay(definition, placement);
            items.Add(find);
            return find;
        }
    }
}
