/*
 * One structure standing on the site, seated on the sand from its StructureState; a belt lies
 * between its two ends. While the site runs, a pump draws Structures.PumpFlow from the sand under
 * it into pumpGrains, and an industry machine inside a claim draws its nominal rate, times
 * hydraulicBoost beside a hydraulic unit, into industryGrains; both sell what they take. A relay
 * buys the player's load on the spot through the player's interaction.
 */
using UnityEngine;
using VideUnDesert.Progression;

namespace VideUnDesert.Gameplay
{
    public sealed class PlacedStructure : MonoBehaviour
    {
        public StructureDefinition Definition { get; private set; }
        public StructureState State { get; private set; }

        public void Seat(StructureDefinition definition, StructureState state)
        {
            Definition = definition;
            State = state;
            Vector3 start = new Vector3(state.x, 0f, state.z);
            Vector3 end = new Vector3(state.x2, 0f, state.z2);
            Vector3 middle = (start + end) * 0.5f;
            SandField field = SandField.Instance;
            if (field != null) middle.y = field.SampleHeight(middle);
            Vector3 along = end - start;
            transform.SetPositionAndRotation(middle,
                Quaternion.LookRotation(along.sqrMagnitude > 0.01f ? along : Vector3.forward, Vector3.up));
        }

        private void Update()
        {
            SandField field = SandField.Instance;
            StructureSite site = StructureSite.Instance;
            if (Definition == null || SiteFreeze.Frozen || field == null || !field.Ready || site == null) return;
            Vector3 position = transform.position;
            double liters;
            if (Definition.kind == StructureKind.Pump)
            {
                liters = Structures.PumpFlow(Definition, field.SampleSand(position));
            }
            else if (Structures.IsMachine(Definition.kind) && site.Covers(StructureKind.Claim, position))
            {
                liters = Structures.NominalLiters(Definition)
                       * (site.Covers(StructureKind.Hydraulic, position) ? Game.Config.structures.hydraulicBoost : 1f);
            }
            else
            {
                return;
            }

            double perCubicMeter = Game.Config.GrainsPerCubicMeter;
            double grains = field.Remove(position, Definition.radius, (float)(liters * Time.deltaTime * 0.001)) * perCubicMeter;
            if (grains <= 0d) return;
            GameState state = Game.State;
            if (Definition.kind == StructureKind.Pump) state.pumpGrains += grains;
            else state.industryGrains += grains;
            Merchant.Sell(grains);
        }
    }
}
