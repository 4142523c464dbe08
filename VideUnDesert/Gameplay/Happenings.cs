/*
 * The unplanned events of EventsConfig, each on its own countdown in GameState once Marcel has
 * reached the level it names. A golden scarab comes out near the player and flees; clicked within
 * reach it is caught for a golden fever and éclats, else it burrows back after its lifetime. A
 * meteorite falls meteorWarning seconds after it is announced on deep enough sand, digs its crater
 * and leaves the meteorite find and glass shards (éclats, picked by walking up). Not after the stop.
 */
using System.Collections.Generic;
using UnityEngine;
using VideUnDesert.Player;
using VideUnDesert.Progression;

namespace VideUnDesert.Gameplay
{
    public sealed class Happenings : MonoBehaviour
    {
        public static Happenings Instance { get; private set; }

        [SerializeField] private Transform player;
        [SerializeField] private PlayerInputReader input;

        private readonly List<GameObject> glass = new List<GameObject>();
        private GameObject scarab;
        private float scarabLife;
        private float fallTimer;

        public bool MeteorFalling { get; private set; }
        public bool HasCrater { get; private set; }
        public Vector3 Crater { get; private set; }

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
            EventsConfig events = Game.Config.events;
            if (events == null) return;
            float dt = Time.deltaTime;
            GameState state = Game.State;
            if (!EndingState.Stopped)
            {
                if (Marcel.Level >= events.scarabLevel && scarab == null && (state.scarabTimer -= dt) <= 0f)
                {
                    state.scarabTimer = Random.Range(events.scarabMin, events.scarabMax) / Bonus.Get(Stat.ScarabRate);
                    SpawnScarab();
                }
                if (Marcel.Level >= events.meteorLevel && !MeteorFalling && (state.meteorTimer -= dt) <= 0f)
                {
                    state.meteorTimer = Random.Range(events.meteorMin, events.meteorMax) / Bonus.Get(Stat.MeteorRate);
                    StartMeteor();
                }
            }
            if (scarab != null) RunScarab(events, dt);
            if (MeteorFalling && (fallTimer -= dt) <= 0f) Land(events);
            if (player != null) PickGlass(events);
        }

        public bool SpawnScarab()
        {
            EventsConfig events = Game.Config.events;
            SandField field = SandField.Instance;
            if (scarab != null || events == null || player == null || field == null) return false;
            Vector3 spot = field.ClampInside(Around(player.position, events.scarabNear, events.scarabFar), 2f);
            spot.y = field.SampleHeight(spot);
            scarab = events.scarabPrefab != null ? Instantiate(events.scarabPrefab) : new GameObject("Scarabée doré");
            scarab.name = "Scarabée doré";
            scarab.transform.position = spot;
            scarabLife = events.scarabLife;
            return true;
        }

        public bool StartMeteor()
        {
            EventsConfig events = Game.Config.events;
            SandField field = SandField.Instance;
            if (MeteorFalling || events == null || player == null || field == null || !field.Ready) return false;
            // A few draws for a spot whose sand is as deep as the crater's mean depth; none is no room.
            float depth = events.craterVolume / (Mathf.PI * events.craterRadius * events.craterRadius);
            for (int i = 0; i < 12; i++)
            {
                Vector3 spot = field.ClampInside(Around(player.position, events.meteorNear, events.meteorFar), events.craterRadius);
                if (field.SampleSand(spot) < depth) continue;
                spot.y = field.SampleHeight(spot);
                Crater = spot;
                MeteorFalling = true;
                HasCrater = true;
                fallTimer = events.meteorWarning;
                return true;
            }
            return false;
        }

        private static Vector3 Around(Vector3 center, float near, float far)
        {
            float angle = Random.Range(0f, Mathf.PI * 2f);
            return center + new Vector3(Mathf.Cos(angle), 0f, Mathf.Sin(angle)) * Random.Range(near, far);
        }

        private void RunScarab(EventsConfig events, float dt)
        {
            Vector3 position = scarab.transform.position;
            Vector3 away = position - player.position;
            away.y = 0f;
            if (input != null && input.AttackPressed && away.magnitude <= events.scarabCatch)
            {
                GameState state = Game.State;
                state.scarabs++;
                state.eclats += events.scarabEclats;
                if (GameDirector.Instance != null) GameDirector.Instance.StartFever(events.feverSeconds * Bonus.Get(Stat.FeverTime));
                state.NotifyChanged();
                Destroy(scarab);
                scarab = null;
                return;
            }
            if ((scarabLife -= dt) <= 0f)
            {
                Destroy(scarab);
                scarab = null;
                return;
            }
            // It runs from a player who comes close, along the sand.
            if (away.magnitude < events.scarabNear && away.sqrMagnitude > 0.0001f)
            {
                SandField field = SandField.Instance;
                position = field.ClampInside(position + away.normalized * events.scarabSpeed * dt, 2f);
                position.y = field.SampleHeight(position);
                scarab.transform.position = position;
            }
        }

        private void Land(EventsConfig events)
        {
            MeteorFalling = false;
            SandField field = SandField.Instance;
            field.Remove(Crater, events.craterRadius, events.craterVolume);
            Vector3 floor = Crater;
            floor.y = field.SampleHeight(floor);
            Crater = floor;
            // The meteorite lies in the open at the bottom, an event find with no placement.
            FindDefinition meteorite = Game.Config.finds != null ? Game.Config.finds.Find(events.meteoriteId) : null;
            if (meteorite != null && Finds.Instance != null)
                Finds.Instance.Lay(meteorite, floor - Vector3.up * meteorite.height * 0.2f, -1);
            for (int i = 0; i < events.glassCount; i++)
            {
                Vector2 offset = Random.insideUnitCircle * events.craterRadius * 0.6f;
                Vector3 at = floor + new Vector3(offset.x, 0f, offset.y);
                at.y = field.SampleHeight(at);
                GameObject shard = events.glassPrefab != null ? Instantiate(events.glassPrefab) : new GameObject("Verre");
                shard.transform.position = at;
                glass.Add(shard);
            }
            GameState state = Game.State;
            state.meteors++;
            state.NotifyChanged();
        }

        /// <summary>The shards within the pick range of the player are picked for their éclats.</summary>
        private void PickGlass(EventsConfig events)
        {
            float reach = Game.Config.finds != null ? Game.Config.finds.pickRange : 2f;
            for (int i = glass.Count - 1; i >= 0; i--)
            {
                Vector3 away = glass[i].transform.position - player.position;
                away.y = 0f;
                if (away.magnitude > reach) continue;
                Destroy(glass[i]);
                glass.RemoveAt(i);
                Game.State.eclats += events.glassEclats;
                Game.State.NotifyChanged();
            }
        }
    }
}
