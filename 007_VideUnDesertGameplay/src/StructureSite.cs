/*
 * The building site around the stall: it checks where a structure may go, places it from the
 * stock and keeps the placed pieces in step with GameState.structures. CanPlace applies the
 * StructuresConfig distances (the stall, the jar, the spacing between pieces, wider between two
 * industrial ones), the field's edge, a claim's reach for industry, and Marcel's level, with the
 * refusal said in French. Belts are checked by length and stall and jar distances. Place takes one
 * piece from the stock and records it; RequestResolve rebuilds the pieces from the state.
 */
using System.Collections.Generic;
using UnityEngine;
using VideUnDesert.Progression;

namespace VideUnDesert.Gameplay
{
    public sealed class StructureSite : MonoBehaviour
    {
        public static StructureSite Instance { get; private set; }

        [SerializeField] private Transform stall;

        private readonly List<PlacedStructure> placed = new List<PlacedStructure>();
        private bool resolve = true;

        public Vector3 StallPoint => stall != null ? stall.position : transform.position;
        public IEnumerable<PlacedStructure> Placed => placed;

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
            if (!resolve) return;
            resolve = false;
            foreach (PlacedStructure piece in placed) Destroy(piece.gameObject);
            placed.Clear();
            StructuresConfig config = Game.Config.structures;
            if (config == null) return;
            foreach (StructureState state in Game.State.structures)
            {
                StructureDefinition definition = config.Find(state.id);
                if (definition != null) Spawn(definition, state);
            }
        }

        /// <summary>Rebuilds and re-seats every placed piece from the state on the next frame.</summary>
        public void RequestResolve()
        {
            resolve = true;
        }

        public bool CanPlace(StructureDefinition definition, Vector3 at, out string reason)
        {
            if (!Ground(definition, at, out reason)) return false;
            StructuresConfig config = Game.Config.structures;
            foreach (PlacedStructure piece in placed)
            {
                float keep = definition.industry && piece.Definition.industry ? config.industrySpacing : config.spacing;
                if (Flat(piece.transform.position, at) < keep)
                {
                    reason = $"Trop près : {keep:0} m au moins entre deux constructions.";
                    return false;
                }
            }
            if (definition.industry && definition.kind != StructureKind.Claim && !Covers(StructureKind.Claim, at))
            {
                reason = "Hors concession : à poser à portée d'un mât de concession.";
                return false;
            }
            if (Marcel.Level < definition.minLevel)
            {
                reason = $"Marcel doit être au niveau {definition.minLevel}.";
                return false;
            }
            return true;
        }

        public bool CanPlaceBelt(StructureDefinition definition, Vector3 start, Vector3 end, out string reason)
        {
            StructuresConfig config = Game.Config.structures;
            float length = Flat(start, end);
            float longest = Structures.BeltLength(definition);
            if (config != null && length < config.beltMin)
            {
                reason = $"Trop court : {config.beltMin:0} m au moins.";
                return false;
            }
            if (length > longest)
            {
                reason = $"Trop long : {longest:0} m au plus.";
                return false;
            }
            if (!Ground(definition, start, out reason) || !Ground(definition, end, out reason)) return false;
            if (Marcel.Level < definition.minLevel)
            {
                reason = $"Marcel doit être au niveau {definition.minLevel}.";
                return false;
            }
            return true;
        }

        public PlacedStructure Place(StructureDefinition definition, Vector3 at)
        {
            return Record(definition, new StructureState { id = definition.id, x = at.x, z = at.z, x2 = at.x, z2 = at.z });
        }

        public PlacedStructure Place(StructureDefinition definition, Vector3 start, Vector3 end)
        {
            return Record(definition, new StructureState { id = definition.id, x = start.x, z = start.z, x2 = end.x, z2 = end.z });
        }

        /// <summary>Takes a placed piece back into the stock.</summary>
        public void TakeBack(PlacedStructure piece)
        {
            GameState state = Game.State;
            state.structures.Remove(piece.State);
            state.stock.Add(piece.Definition.id);
            placed.Remove(piece);
            Destroy(piece.gameObject);
            state.NotifyChanged();
            Structures.NotifyChanged();
        }

        /// <summary>Whether a placed piece of this kind reaches the point.</summary>
        public bool Covers(StructureKind kind, Vector3 point)
        {
            foreach (PlacedStructure piece in placed)
            {
                if (piece.Definition.kind == kind && Flat(piece.transform.position, point) <= piece.Definition.reach) return true;
            }
            return false;
        }

        /// <summary>The checks every piece and both ends of a belt share: the stop, the field, the stall and the jar.</summary>
        private bool Ground(StructureDefinition definition, Vector3 at, out string reason)
        {
            reason = string.Empty;
            StructuresConfig config = Game.Config.structures;
            SandField field = SandField.Instance;
            if (definition == null || config == null || field == null || !field.Ready)
            {
                reason = "Indisponible ici.";
                return false;
            }
            if (EndingState.Stopped)
            {
                reason = "Le chantier est à l'arrêt.";
                return false;
            }
            if (Flat(field.ClampInside(at, definition.footprint), at) > 0.01f)
            {
                reason = "Hors du désert.";
                return false;
            }
            if (Flat(StallPoint, at) < config.keepFromStall)
            {
                reason = $"Trop près de l'étal : {config.keepFromStall:0} m au moins.";
                return false;
            }
            Vector2 jar = Game.Config.sandField.jarCenter;
            if (Flat(new Vector3(jar.x, 0f, jar.y), at) < config.keepFromJar)
            {
                reason = $"Trop près du bocal : {config.keepFromJar:0} m au moins.";
                return false;
            }
            return true;
        }

        private PlacedStructure Record(StructureDefinition definition, StructureState state)
        {
            GameState game = Game.State;
            if (!game.stock.Remove(definition.id)) return null;
            game.structures.Add(state);
            PlacedStructure piece = Spawn(definition, state);
            game.NotifyChanged();
            Structures.NotifyChanged();
            return piece;
        }

        private PlacedStructure Spawn(StructureDefinition definition, StructureState state)
        {
            GameObject body = definition.prefab != null ? Instantiate(definition.prefab, transform) : new GameObject(definition.title);
            body.transform.SetParent(transform, true);
            PlacedStructure piece = body.AddComponent<PlacedStructure>();
            piece.Seat(definition, state);
            placed.Add(piece);
            return piece;
        }

        private static float Flat(Vector3 a, Vector3 b)
        {
            return new Vector2(a.x - b.x, a.z - b.z).magnitude;
        }
    }
}
