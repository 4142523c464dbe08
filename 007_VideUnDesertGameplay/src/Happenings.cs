/*
 * The unplanned events of EventsConfig, each on its own countdown in GameState once Marcel has
 * reached the level it names. A golden scarab comes out near the player and flees; clicked within
 * reach it is caught, counted, and pays a golden fever and éclats, otherwise it burrows back after
 * its lifetime. A meteorite is announced, falls after meteorWarning and digs a crater in the sand.
 * Nothing new happens once the ending has stopped the site.
 */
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
                    state.scarabTimer = Random.Range(events.scarabMin, events.scarabMax);
                    SpawnScarab();
                }
                if (Marcel.Level >= events.meteorLevel && !MeteorFalling && (state.meteorTimer -= dt) <= 0f)
                {
                    state.meteorTimer = Random.Range(events.meteorMin, events.meteorMax);
                    StartMeteor();
                }
            }
            if (scarab != null) RunScarab(events, dt);
            if (MeteorFalling && (fallTimer -= dt) <= 0f) Land(events);
        }

        public bool SpawnScarab()
        {
            EventsConfig events = Game.Config.events;
            SandField field = SandField.Instance;
            if (scarab != null || events == null || player == null || field == null) return false;
            Vector3 spot = field.ClampInside(Around(player.position, events.scarabNear, events.scarabFar), 2f);
            spot.y = field.SampleHeight(spot);
            scarab = events.scarabPrefab != null ? Instantiate(events.scarabPrefab) : new GameObject("Scarabée doré");
            scarab.transform.position = spot;
            scarabLife = events.scarabLife;
            return true;
        }

        public bool StartMeteor()
        {
            EventsConfig events = Game.Config.events;
            SandField field = SandField.Instance;
            if (MeteorFalling || events == null || player == null || field == null || !field.Ready) return false;
            Vector3 spot = field.ClampInside(Around(player.position, events.meteorNear, events.meteorFar), events.craterRadius);
            spot.y = field.SampleHeight(spot);
            Crater = spot;
            MeteorFalling = true;
            fallTimer = events.meteorWarning;
            return true;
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
            HasCrater = true;
            SandField field = SandField.Instance;
            if (field != null) field.Remove(Crater, events.craterRadius, events.craterVolume);
            GameState state = Game.State;
            state.meteors++;
            state.NotifyChanged();
        }
    }
}
