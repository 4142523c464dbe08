/*
 * A designer-made asset holding the distance rules for placing, moving and linking installations,
 * plus the list of definitions. Both Find methods scan that list in order and return the first
 * definition matching an id or a kind. They return null when nothing matches or when the list is
 * unassigned.
 */
using UnityEngine;

namespace VideUnDesert.Progression
{
    [CreateAssetMenu(menuName = "Vide un désert/Constructions", fileName = "StructuresConfig")]
    public sealed class StructuresConfig : ScriptableObject
    {
        public float keepFromStall = 7.0f;
        public float keepFromJar = 16.0f;
        public float spacing = 3.0f; // between two placements
        public float placeRange = 14.0f;
        public float moveRange = 4.2f;
        public float depositRange = 2.6f;
        public float hoseRange = 16.0f;
        public float beltJoin = 5.0f;
        public float beltReach = 14.0f;
        public float beltMin = 4.0f;
        public StructureDefinition[] definitions;

        public float hydraulicBoost = 2.0f;

        public float industrySpacing = 5.0f;

        public StructureDefinition Find(string id)
        {
            if (definitions == null) return null;
            for (var i = 0; i < definitions.Length; i++)
                if (definitions[i].id == id) return definitions[i];
            return null;
        }

        /// <summary>
        /// If two definitions share a kind, only the first one in the array is ever returned.
        /// </summary>
        public StructureDefinition Find(StructureKind kind)
        {
            if (definitions == null) return null;
            for (var i = 0; i < definitions.Length; i++)
                if (definitions[i].kind == kind) return definitions[i];
            return null;
        }
    }
}
