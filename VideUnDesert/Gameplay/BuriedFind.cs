/*
 * One find laid in the sand: its definition, its placement index in the world, whether it has
 * been taken, and whether it lies exposed - no sand over the lower part of it. Pick puts it in the
 * player's hands through Collection.Pick and takes it out of the world.
 */
using UnityEngine;
using VideUnDesert.Progression;

namespace VideUnDesert.Gameplay
{
    public sealed class BuriedFind : MonoBehaviour
    {
        public FindDefinition Definition { get; private set; }
        public int Placement { get; private set; }
        public bool Taken { get; private set; }

        /// <summary>Exposed once the sand stands no higher than 35 % up the find.</summary>
        public bool Exposed
        {
            get
            {
                SandField sand = SandField.Instance;
                return !Taken && sand != null && sand.Ready
                    && sand.SampleHeight(transform.position) <= transform.position.y + Definition.height * 0.35f;
            }
        }

        public void Lay(FindDefinition definition, int placement)
        {
            Definition = definition;
            Placement = placement;
            if (definition.prefab != null) Instantiate(definition.prefab, transform);
        }

        public bool Pick()
        {
            if (Taken) return false;
            Taken = true;
            Collection.Pick(Definition, Placement);
            gameObject.SetActive(false);
            return true;
        }
    }
}
