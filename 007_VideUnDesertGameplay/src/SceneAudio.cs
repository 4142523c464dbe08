/*
 * Keeps the music and the ambience loops in step with the ending's stage and the hour. Before the
 * end the ending's music is off; once it has been seen the after theme (EndingState.MusicId) plays,
 * the night loop comes in with the night hours and the tide loop while the tide is out. Apply sets
 * them at once with the given music fade; Update applies again whenever the stage or the night
 * changes.
 */
using UnityEngine;
using VideUnDesert.Audio;
using VideUnDesert.Progression;

namespace VideUnDesert.Gameplay
{
    public sealed class SceneAudio : MonoBehaviour
    {
        public static SceneAudio Instance { get; private set; }

        private int stage = -1;
        private bool night;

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
            if (stage != EndingState.ShownStage || night != IsNight())
            {
                EndingConfig config = EndingState.Config;
                Apply(config != null ? config.after.musicFade : 0f);
            }
        }

        public void Apply(float musicFade)
        {
            stage = EndingState.ShownStage;
            night = IsNight();
            EndingConfig config = EndingState.Config;
            if (config == null) return;

            string music = stage >= EndingState.Seen ? EndingState.MusicId : null;
            if (string.IsNullOrEmpty(music)) AudioManager.StopMusic(musicFade);
            else if (AudioManager.MusicId != music) AudioManager.PlayMusic(music, musicFade);

            EndingWorldConfig world = config.world;
            if (world == null) return;
            EndingWorld scene = EndingWorld.Instance;
            AudioManager.SetLoop(world.nightCue, night, world.nightVolume);
            AudioManager.SetLoop(world.tideCue, scene != null && scene.Tide.Shown, world.tideVolume);
        }

        private bool IsNight()
        {
            EndingConfig config = EndingState.Config;
            DayCycle day = DayCycle.Instance;
            return config != null && day != null && EndingState.ShownStage >= EndingState.Seen && config.NightMusic(day.Hour);
        }
    }
}
