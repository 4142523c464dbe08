/*
 * The building site around the stall: it checks where a structure may go, places it from the
 * stock and keeps the placed pieces in step with GameState.structures. A spot must be in the
 * desert, clear of the stall and the jar, spaced from the other pieces (wider between two
 * industrial ones), inside a claim's reach for industry, and Marcel must have reached the piece's
 * level; each refusal is said in French. A belt also keeps between beltMin and its length, and an
 * end laid within beltJoin of another belt's end joins it there. RequestResolve rebuilds the pieces.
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
            if (!resolve || SandField.Instance == null || !SandField.Instance.Ready) return;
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
            return Fits(definition, at, at, out reason);
        }

        public bool CanPlaceBelt(StructureDefinition definition, Vector3 start, Vector3 end, out string reason)
        {
            StructuresConfig config = Game.Config.structures;
            float length = Flat(Join(start), Join(end));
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
            return Fits(definition, Join(start), Join(end), out reason);
        }

        public PlacedStructure Place(StructureDefinition definition, Vector3 at)
        {
            return Record(definition, at, at);
        }

        public PlacedStructure Place(StructureDefinition definition, Vector3 start, Vector3 end)
        {
            return Record(definition, Join(start), Join(end));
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

        /// <summary>The placed piece of the kind whose reach holds the point - a hydraulic unit's hoses
        /// reach hoseRange - or null.</summary>
        public PlacedStructure Reaching(StructureKind kind, Vector3 point)
        {
            foreach (PlacedStructure piece in placed)
            {
                float reach = kind == StructureKind.Hydraulic ? Game.Config.structures.hoseRange : piece.Definition.reach;
                if (piece.Definition.kind == kind && Flat(piece.transform.position, point) <= reach) return piece;
            }
            return null;
        }

        /// <summary>The sandiest of a few spots drawn within the radius of the centre.</summary>
        public static Vector3 SandNear(Vector3 center, float radius)
        {
            SandField field = SandField.Instance;
            Vector3 best = center;
            float most = -1f;
            for (int i = 0; i < 16 && field != null; i++)
            {
                Vector2 offset = Random.insideUnitCircle * radius;
                Vector3 spot = field.ClampInside(center + new Vector3(offset.x, 0f, offset.y), 1f);
                float sand = field.SampleSand(spot);
                if (sand > most)
                {
                    most = sand;
                    best = spot;
                }
            }
            return best;
        }

        /// <summary>Every rule but a belt's length, for the piece laid from a to b (a point when a is b).</summary>
        private bool Fits(StructureDefinition definition, Vector3 a, Vector3 b, out string reason)
        {
            if (!Ground(definition, a, out reason) || !Ground(definition, b, out reason)) return false;
            StructuresConfig config = Game.Config.structures;
            bool belt = definition.kind == StructureKind.Conveyor;
            foreach (PlacedStructure piece in placed)
            {
                Vector3 from = piece.From;
                Vector3 to = piece.To;
                // Belts laid end to end do not keep apart.
                if (belt && piece.Definition.kind == StructureKind.Conveyor
                    && (Flat(a, to) < 0.01f || Flat(b, from) < 0.01f || Flat(a, from) < 0.01f || Flat(b, to) < 0.01f)) continue;
                float keep = definition.industry && piece.Definition.industry ? config.industrySpacing : config.spacing;
                float gap = Mathf.Min(Mathf.Min(Gap(a, from, to), Gap(b, from, to)), Mathf.Min(Gap(from, a, b), Gap(to, a, b)));
                if (gap < keep)
                {
                    reason = $"Trop près : {piece.Definition.title} à moins de {keep:0} m.";
                    return false;
                }
            }
            if (definition.industry && definition.kind != StructureKind.Claim && Reaching(StructureKind.Claim, a) == null)
            {
                reason = "Hors concession : l'industrie se pose à portée d'un mât de concession.";
                return false;
            }
            if (Marcel.Level < definition.minLevel)
            {
                reason = $"Marcel doit être au niveau {definition.minLevel}.";
                return false;
            }
            return true;
        }

        /// <summary>The checks for one point: the stop, the field, the stall and the jar.</summary>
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

        /// <summary>A belt's end within beltJoin of another belt's end, moved onto it.</summary>
        private Vector3 Join(Vector3 end)
        {
            float join = Game.Config.structures != null ? Game.Config.structures.beltJoin : 0f;
            foreach (PlacedStructure piece in placed)
            {
                if (piece.Definition.kind != StructureKind.Conveyor) continue;
                if (Flat(piece.To, end) <= join) return piece.To;
                if (Flat(piece.From, end) <= join) return piece.From;
            }
            return end;
        }

        private PlacedStructure Record(StructureDefinition definition, Vector3 from, Vector3 to)
        {
            GameState game = Game.State;
            if (!game.stock.Remove(definition.id)) return null;
            StructureState state = new StructureState { id = definition.id, x = from.x, z = from.z, x2 = to.x, z2 = to.z };
            game.structures.Add(state);
            PlacedStructure piece = Spawn(definition, state);
            game.NotifyChanged();
            Structures.NotifyChanged();
            return piece;
        }

        private PlacedStructure Spawn(StructureDefinition definition, StructureState state)
        {
            GameObject body = definition.prefab != null ? Instantiate(definition.prefab, transform) : new GameObject(definition.title);
            body.transform.SetParent(transform, false);
            PlacedStructure piece = body.AddComponent<PlacedStructure>();
            piece.Seat(definition, state);
            placed.Add(piece);
            return piece;
        }

        /// <summary>Distance on the ground from a point to the segment a-b.</summary>
        public static float Gap(Vector3 point, Vector3 a, Vector3 b)
        {
            Vector2 p = new Vector2(point.x - a.x, point.z - a.z);
            Vector2 ab = new Vector2(b.x - a.x, b.z - a.z);
            float t = ab.sqrMagnitude > 0.0001f ? Mathf.Clamp01((p.x * ab.x + p.y * ab.y) / ab.sqrMagnitude) : 0f;
            return (p - ab * t).magnitude;
        }

        private static float Flat(Vector3 a, Vector3 b)
        {
            return new Vector2(a.x - b.x, a.z - b.z).magnitude;
        }
    }
}
