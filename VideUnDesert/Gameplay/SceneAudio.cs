/*
 * Keeps the music and the ambience loops in step with the ending's stage and the hour. Before the
 * end there is no ending music. At the stop the sea under the swept desert is heard faintly (the
 * tide loop at waitAmbience). Once the end has been seen the tide loop plays in full and the day
 * plays the after theme (EndingState.MusicId); in the night band of EndingConfig.NightMusic the
 * theme fades out and the night loop comes in. Apply sets them at once with the given music fade;
 * Update applies again whenever the stage or the night changes.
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
            EndingConfig config = EndingState.Config;
            if (config == null || (stage == EndingState.ShownStage && night == IsNight(config))) return;
            // The sweep's stop fades the music on its own time, the day and the night on theirs.
            Apply(EndingState.ShownStage == EndingState.OneGrain ? config.sweepMusicFade : config.after.musicFade);
        }

        public void Apply(float musicFade)
        {
            EndingConfig config = EndingState.Config;
            if (config == null) return;
            stage = EndingState.ShownStage;
            night = IsNight(config);

            string music = stage >= EndingState.Seen && !night ? EndingState.MusicId : null;
            if (string.IsNullOrEmpty(music)) AudioManager.StopMusic(musicFade);
            else if (AudioManager.MusicId != music) AudioManager.PlayMusic(music, musicFade);

            EndingWorldConfig world = config.world;
            if (world == null) return;
            AudioManager.SetLoop(world.nightCue, night, world.nightVolume);
            float tide = stage >= EndingState.Seen ? 1f : config.waitAmbience;
            AudioManager.SetLoop(world.tideCue, stage >= EndingState.OneGrain, world.tideVolume * tide);
        }

        private static bool IsNight(EndingConfig config)
        {
            DayCycle day = DayCycle.Instance;
            return day != null && EndingState.ShownStage >= EndingState.Seen && config.NightMusic(day.Hour);
        }
    }
}
