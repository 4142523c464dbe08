/*
 * Defines the library that maps string cue ids to one or more clips, each with a channel, volume,
 * loop flag and pitch variance. The audio manager searches it by id whenever something plays, so a
 * cue's id is the only key callers need.
 */
using System;
using UnityEngine;

namespace VideUnDesert.Audio
{
    // Quatre canaux indépendants : chacun a son volume et son mixer group.
    public enum AudioChannel { Music = 0, Effects = 1, Voice = 2, Ambience = 3 }

    // Une cue : un ou plusieurs clips. `id` est ce que le scénario appelle.
    [Serializable]
    public sealed class AudioCue
    {
        public string id;
        public AudioChannel channel;

        // Fichiers de la cue : un seul joué, ou plusieurs tirés au hasard.
        public AudioClip[] clips;

        public bool loop;

        public float volume = 1f;

        // Variation aléatoire de ton à chaque lecture.
        public float pitchVariance = 0.06f;
    }

    // Banque des sons d'un projet : une ScriptableObject au lieu de clips
    // câblés un par un. Le scénario ne parle que par `AudioCue.id`.
    [CreateAssetMenu(menuName = "Vide un désert/Bibliothèque audio",
                     fileName = "AudioLibrary")]
    public sealed class AudioLibrary : ScriptableObject
    {
        public AudioCue[] cues;

        /// <summary>
        /// Searches linearly with ordinal, case-sensitive string equality. If two cues share an id,
        /// the first one in the array wins. Returns null when the id is absent or no array is set.
        /// </summary>
        public AudioCue Find(string id)
        {
            if (cues == null) return null;
            for (int i = 0; i < cues.Length; i++) if (cues[i].id == id) return cues[i];
            return null;
        }
    }
}
