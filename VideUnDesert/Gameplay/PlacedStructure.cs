/*
 * One structure standing on the site, seated on the sand from its StructureState; a belt lies
 * between its two ends. While the site runs, a pump draws Structures.PumpFlow from the sand under
 * it into pumpGrains, and an industry machine inside a claim draws its nominal rate, times
 * hydraulicBoost within a hydraulic unit's hoses, from the claim's sand into industryGrains; both
 * sell what they take. A relay buys the player's load through the player's interaction.
 */
using UnityEngine;
using VideUnDesert.Progression;

namespace VideUnDesert.Gameplay
{
    public sealed class PlacedStructure : MonoBehaviour
    {
        /// <summary>Where a machine digs; it moves on across the claim when the sand there runs out.</summary>
        private Vector3 spot;

        public StructureDefinition Definition { get; private set; }
        public StructureState State { get; private set; }
        /// <summary>The piece's two ends on the ground, the same point but for a belt.</summary>
        public Vector3 From => new Vector3(State.x, 0f, State.z);
        public Vector3 To => new Vector3(State.x2, 0f, State.z2);

        public void Seat(StructureDefinition definition, StructureState state)
        {
            Definition = definition;
            State = state;
            Vector3 middle = (From + To) * 0.5f;
            SandField field = SandField.Instance;
            if (field != null) middle.y = field.SampleHeight(middle);
            Vector3 along = To - From;
            transform.SetPositionAndRotation(middle,
                Quaternion.LookRotation(along.sqrMagnitude > 0.01f ? along : Vector3.forward, Vector3.up));
            spot = middle;
        }

        private void Update()
        {
            SandField field = SandField.Instance;
            StructureSite site = StructureSite.Instance;
            if (Definition == null || SiteFreeze.Frozen || field == null || !field.Ready || site == null) return;
            Vector3 position = transform.position;
            PlacedStructure claim = null;
            double liters;
            if (Definition.kind == StructureKind.Pump)
            {
                liters = Structures.PumpFlow(Definition, field.SampleSand(position));
            }
            else if (Structures.IsMachine(Definition.kind) && (claim = site.Reaching(StructureKind.Claim, position)) != null)
            {
                liters = Structures.NominalLiters(Definition)
                       * (site.Reaching(StructureKind.Hydraulic, position) != null ? Game.Config.structures.hydraulicBoost : 1f);
            }
            else
            {
                return;
            }

            float wanted = (float)(liters * Time.deltaTime * 0.001);
            float taken = field.Remove(claim != null ? spot : position, Definition.radius, wanted);
            if (claim != null && taken < wanted * 0.5f) spot = StructureSite.SandNear(claim.transform.position, claim.Definition.reach);
            double grains = taken * Game.Config.GrainsPerCubicMeter;
            if (grains <= 0d) return;
            GameState state = Game.State;
            if (claim == null) state.pumpGrains += grains;
            else state.industryGrains += grains;
            Merchant.Sell(grains);
        }
    }
}
