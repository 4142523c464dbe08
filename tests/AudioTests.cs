/*
 * The AudioManager the boot spawns from its Resources prefab, playing the shipped cues: one-shots
 * through its pool, voice takes, the music's crossfade, named loops and the channel volumes.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using VideUnDesert.Audio;
using VideUnDesert.Host;
using Xunit;

namespace VideUnDesert.Tests
{
    public class AudioTests
    {
        /// <summary>
        /// First throws when no source has the name, so a missing voice fails the test at the
        /// lookup.
        /// </summary>
        private static AudioSource Named(string name)
        {
            return AudioManager.Instance.GetComponentsInChildren<AudioSource>().First(a => a.name == name);
        }

        private static AudioSource Playing(string clip)
        {
            // Only playing sources match, so null means the clip has stopped.
            return AudioManager.Instance.GetComponentsInChildren<AudioSource>().FirstOrDefault(a => a.isPlaying && a.clip.name == clip);
        }

        [Fact]
        public void PrefabSpawnsAndPlaysOneShotsAndVoiceTakes()
        {
            Play.Boot();
            AudioManager manager = AudioManager.Instance;
            Assert.Equal(17, manager.GetComponentsInChildren<AudioSource>().Length);
            AudioManager.Play("vente");
            AudioManager.PlayAt("eclats", new Vector3(1f, 2f, 3f), 0.5f);
            // The unknown cue takes no voice: Voix 3, the next slot, is checked silent below.
            AudioManager.Play("inconnu");
            AudioSource vente = Named("Voix 1"), eclats = Named("Voix 2");
            // Play is flat (blend 0), while PlayAt is fully positional (blend 1) and moves its
            // source to the point.
            Assert.Equal(("vente_1", 0f, "eclats_1", 1f), (vente.clip.name, vente.spatialBlend, eclats.clip.name, eclats.spatialBlend));
            Assert.Equal(0.9f, vente.volume, 4);
            Assert.Equal(0.36f, eclats.volume, 4);
            Assert.Equal(new Vector3(1f, 2f, 3f), eclats.transform.position);
            Assert.False(Named("Voix 3").isPlaying);
            // Thirteen steps: slots 3 to 14, then the oldest slot is cut; no step repeats the one before.
            var steps = new List<string>();
            for (int i = 0; i < 13; i++)
            {
                AudioManager.Play("pas_marcel");
                // The slot is (i + 2) % 14 + 1: i = 0 gives Voix 3, i = 11 gives Voix 14, and i =
                // 12 wraps to Voix 1, the oldest, which held vente.
                AudioSource step = Named("Voix " + ((i + 2) % 14 + 1));
                steps.Add(step.clip.name);
                Assert.InRange(step.pitch, 0.94f, 1.06f);
            }
            Assert.StartsWith("pas_marcel_", Named("Voix 1").clip.name);
            // Zip pairs each step with the next, so two equal takes in a row fail.
            Assert.DoesNotContain(steps.Zip(steps.Skip(1)), pair => pair.First == pair.Second);
            float length = AudioManager.PlayVoice("reveil_bonjour");
            // PlayVoice returns the take's length, 2.2 s, and loads the first take on Parole.
            Assert.Equal((2.2f, "reveil_bonjour_1", 2.2f), (length, Named("Parole").clip.name, Named("Parole").clip.length));
            Assert.Equal(0f, AudioManager.PlayVoice("inconnu"));
            // The extra 0.1 s lets the take end before VoicePlaying is read.
            Engine.Run(length + 0.1f);
            Assert.False(AudioManager.VoicePlaying);
            // Kept across the load of the Game scene.
            Assert.True(Commands.Click("Nouvelle partie"));
            // The scene swaps on a later frame, so time runs before the instance is compared.
            Engine.Run(0.5f);
            Assert.Same(manager, AudioManager.Instance);
        }

        [Fact]
        public void MusicCrossfadesLoopsRampAndChannelVolumesApply()
        {
            Play.Boot();
            AudioManager.PlayMusic("apres");
            Engine.Run(0.1f);
            AudioManager.PlayMusic("berceuse", 2f);
            // The unknown track is ignored, and the fade to berceuse goes on.
            AudioManager.PlayMusic("inconnu", 2f);
            Engine.Run(1f);
            // Halfway through: the old track at half of 0.8 × 0.55, the new one at half of 0.9 × 0.55.
            Assert.Equal("berceuse", AudioManager.MusicId);
            Assert.Equal(0.22f, Playing("apres_1").volume, 4);
            Assert.Equal(0.2475f, Playing("berceuse_1").volume, 4);
            // At 2.1 s the two-second fade is over and the old track has stopped.
            Engine.Run(1.1f);
            Assert.Null(Playing("apres_1"));
            AudioManager.Instance.SetVolume(AudioChannel.Music, 0.2f);
            AudioManager.Instance.SetVolume(AudioChannel.Voice, 2f);
            Engine.Step();
            // With the fade done, berceuse plays at 0.9 × 0.2 = 0.18 one step later, the new music
            // level taking the place of 0.55.
            Assert.Equal(0.18f, Playing("berceuse_1").volume, 4);
            // A voice level of 2 is held to 1, and Parole follows it.
            Assert.Equal((1f, 1f), (AudioManager.Instance.GetVolume(AudioChannel.Voice), Named("Parole").volume));
            AudioManager.StopMusic(1f);
            Engine.Run(1.1f);
            // Once StopMusic's one-second fade ends, MusicId is cleared and the track is stopped.
            Assert.Null(AudioManager.MusicId);
            Assert.Null(Playing("berceuse_1"));
            // Loops ramp to volume × cue × ambience gain: 0.5 × 0.8 × 0.8 for the night.
            AudioManager.SetLoop("nuit", true, 0.5f);
            AudioManager.SetLoop("maree", false);
            Engine.Run(0.1f);
            AudioSource nuit = Named("Boucle nuit");
            Assert.Equal(0.32f, nuit.volume, 4);
            Assert.Equal((true, 24f), (nuit.isPlaying, AudioManager.LoopLength("nuit")));
            // Turning off a loop that never played builds no source for it.
            Assert.DoesNotContain(AudioManager.Instance.GetComponentsInChildren<AudioSource>(), a => a.name == "Boucle maree");
            // The ambience slider reaches the running loop: 0.5 × 0.8 × 0.4.
            AudioManager.Instance.SetVolume(AudioChannel.Ambience, 0.4f);
            Engine.Run(0.1f);
            Assert.Equal(0.16f, nuit.volume, 4);
            AudioManager.StopLoops();
            Engine.Run(0.2f);
            // StopLoops ramps the loop to zero within 0.2 s and stops it.
            Assert.Equal((0f, false), (nuit.volume, nuit.isPlaying));
            AudioManager.SetLoop("nuit", true);
            // Restarting plays the same source at once, before any frame runs.
            Assert.True(nuit.isPlaying);
        }
    }
}
