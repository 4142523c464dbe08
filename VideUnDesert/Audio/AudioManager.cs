/*
 * Plays every sound by looking cues up in the library and routing them through AudioSource
 * children created in Awake. One-shots rotate through a fixed pool, and voice lines share one
 * source, so each new line cuts the last. Music crossfades between two sources that swap roles,
 * and each named loop gets its own source ramped toward a stored target. Channel volumes are held
 * in gains, indexed by AudioChannel value, and reach either the mixer as decibels or the sources
 * as plain gain. Update drives all timed work on unscaled time: queued volume changes, music fades
 * and loop ramps.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

namespace VideUnDesert.Audio
{
    // Singleton posé en prefab dans Resources.
    // Rien de théâtral ici, c'est le script le plus générique du projet.
    public sealed class AudioManager : MonoBehaviour
    {
        [SerializeField] private AudioLibrary library;
        [SerializeField] private AudioMixer mixer;
        [SerializeField] private AudioMixerGroup musicGroup, effectsGroup, voiceGroup, ambienceGroup;
        /// <summary>
        /// The pool is allocated once in Awake, so this fixes how many one-shots can overlap. With
        /// 14 slots, a 15th overlapping sound cuts the oldest.
        /// </summary>
        [SerializeField] private int poolSize = 14;

        private AudioSource[] pool;

        // Volumes 0..1 exposés, convertis en décibels au mixeur. Hors mixeur,
        // le même volume agit en gain simple.
        private readonly float[] gains = { 0.55f, 0.9f, 1f, 0.8f };
        /// <summary>
        /// Indexed like gains and the AudioChannel values, so entry i must name the exposed mixer
        /// parameter for channel i. Gains start at 0.55 for music, 0.9 for effects, 1 for voice and
        /// 0.8 for ambience.
        /// </summary>
        private static readonly string[] Parameters = { "MusicVol", "SFXVol", "VoiceVol", "AmbienceVol" };

        // Effets aléatoires : le même clip n'est pas tiré deux fois de suite.
        private readonly Dictionary<string, int> lastClip = new Dictionary<string, int>();

        // Boucles nommées et volume visé par chacune.
        private readonly Dictionary<string, AudioSource> loops = new Dictionary<string, AudioSource>();
        /// <summary>
        /// Each target already includes the caller's volume, the cue volume and the channel gain,
        /// so Update moves source volume straight to it.
        /// </summary>
        private readonly Dictionary<string, float> loopTargets = new Dictionary<string, float>();
        /// <summary>
        /// Each loop's caller volume × cue volume, 0 once turned off, so ApplyVolumes can rebuild
        /// the targets when a channel gain changes without a mixer.
        /// </summary>
        private readonly Dictionary<string, float> loopLevels = new Dictionary<string, float>();


        public static AudioManager Instance { get; private set; }
        /// <summary>
        /// True whenever a mixer is assigned, which switches channel volume from per-source gain to
        /// mixer decibels.
        /// </summary>
        public bool UsesMixer => mixer != null;

        // Les statiques C# survivent au rechargement sans domaine : un
        // Instance encore vivant d'un playtest précédent empêcherait le
        // manager neuf de s'installer.
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void ResetStatics() { Instance = null; }

        /// <summary>
        /// Runs once the assemblies have loaded. If no instance exists, it spawns the Resources
        /// prefab named AudioManager and keeps it across scene loads. Without that prefab, nothing
        /// is spawned and every static entry point below does nothing.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterAssembliesLoaded)]
        private static void Boot()
        {
            if (Instance != null) return;   // une scène qui le pose lui-même gagne
            AudioManager prefab = Resources.Load<AudioManager>("AudioManager");
            if (prefab == null) return;
            AudioManager manager = Instantiate(prefab);
            manager.name = "AudioManager";
            DontDestroyOnLoad(manager.gameObject);
        }

        private void Awake()
        {
            // A duplicate destroys its own GameObject and returns before building sources, so only
            // one set of children exists. Every other method relies on the sources built below
            // being non-null.
            if (Instance != null && Instance != this) { Destroy(gameObject); return; }
            Instance = this;

            pool = new AudioSource[poolSize];
            for (int i = 0; i < pool.Length; i++)
                pool[i] = CreateSource($"Voix {i + 1}");

            musicSource    = CreateSource("Musique"); musicSource.loop = true;
            musicOut = CreateSource("Musique sortante"); musicOut.loop = true;
            voiceSource = CreateSource("Parole");
        }

        /// <summary>
        /// Each source gets its own child GameObject so a one-shot can be positioned independently.
        /// Linear rolloff from 2 to 40 units only matters once PlayAt sets spatialBlend to 1.
        /// </summary>
        private AudioSource CreateSource(string sourceName)
        {
            GameObject go = new GameObject(sourceName);
            go.transform.SetParent(transform, false);
            AudioSource s = go.AddComponent<AudioSource>();
            s.playOnAwake = false;
            s.dopplerLevel = 0f;                      // sources 3D utilisées à plat
            s.rolloffMode = AudioRolloffMode.Linear;
            s.minDistance = 2f;
            s.maxDistance = 40f;
            return s;
        }

        private AudioMixerGroup Group(AudioChannel channel)
        {
            switch (channel)
            {
                case AudioChannel.Music:    return musicGroup;
                case AudioChannel.Voice:    return voiceGroup;
                case AudioChannel.Ambience: return ambienceGroup;
                // Effects also serves as the fallback for any channel value outside the other
                // three.
                default:                    return effectsGroup;
            }
        }

        // Gain réellement appliqué à une source : avec mixeur, c'est le
        // mixeur qui attribue les dB (les sources restent à 1) ; sans mixeur,
        // le volume du canal sert de gain direct.
        private float Gain(AudioChannel channel) => mixer != null ? 1f : gains[(int)channel];

        // Volume d'un canal. Recalcul différé : les sliders appellent, la
        // scène applique à la frame suivante (Update), pas en pleine rafale.
        public void SetVolume(AudioChannel channel, float value)
        {
            // Clamping keeps the logarithm in ApplyVolumes non-positive. Only the flag is set
            // here, so several slider moves in one frame cost a single ApplyVolumes.
            gains[(int)channel] = Mathf.Clamp01(value);
            volumesDirty = true;
        }
        public float GetVolume(AudioChannel channel) => gains[(int)channel];

        // Appelé une fois par frame, pas à chaque appel de SetVolume.
        private void ApplyVolumes()
        {
            // Clearing the flag first means a SetVolume made later in this frame is picked up on
            // the next frame.
            volumesDirty = false;
            if (mixer != null)
            {
                // Converts linear gain to decibels as 20·log10: 1 gives 0 dB, 0.5 about −6 dB and
                // 0.1 gives −20 dB. Anything at or below 0.0001 is pinned to −80 dB, since log10
                // of 0 is negative infinity.
                for (int i = 0; i < Parameters.Length; i++)
                    mixer.SetFloat(Parameters[i], gains[i] <= 0.0001f ? -80f : Mathf.Log10(gains[i]) * 20f);
            }
            else
            {
                // Music volume is rebuilt from cue volume × fade level × channel gain, so a change
                // made mid-fade keeps the fade's current proportion.
                musicSource.volume = musicCueVolume * musicLevel * gains[(int)AudioChannel.Music];
                musicOut.volume = musicOutVolume * musicOutLevel * gains[(int)AudioChannel.Music];
                voiceSource.volume = voiceCueVolume * gains[(int)AudioChannel.Voice];
                // Running loops are retargeted to the new gain; one paused at a gain of 0 plays
                // again.
                foreach (string id in loopKeys)
                {
                    loopTargets[id] = loopLevels[id] * Gain(library.Find(id).channel);
                    if (loopTargets[id] > 0f && !loops[id].isPlaying) loops[id].Play();
                }
            }
        }

        // Tirage sans répétition immédiate.
        private AudioClip Pick(AudioCue cue)
        {
            // Returns null for a missing cue or a cue with no clips, which makes every caller
            // quietly skip playback.
            if (cue == null || cue.clips == null || cue.clips.Length == 0) return null;
            int index = Random.Range(0, cue.clips.Length);
            // Repeats are shifted to the next index rather than redrawn. With 3 clips and last =
            // 2, a draw of 2 becomes (2+1)%3 = 0.
            if (cue.clips.Length > 1 && lastClip.TryGetValue(cue.id, out int last) && last == index)
                index = (index + 1) % cue.clips.Length;
            // Memory is keyed by cue id, so two cues sharing clips don't affect each other.
            lastClip[cue.id] = index;
            return cue.clips[index];
        }

        // ----- charges, impacts, bruits -----------------------------------
        public static void Play(string id, float scale = 1f)
            { if (Instance != null) Instance.PlayOneShot(id, scale, false, Vector3.zero); }

        /// <summary>
        /// Like Play, but fully 3D at the given position, so distance attenuation applies. Play
        /// leaves the source 2D, where its position is irrelevant.
        /// </summary>
        public static void PlayAt(string id, Vector3 position, float scale = 1f)
            { if (Instance != null) Instance.PlayOneShot(id, scale, true, position); }

        /// <summary>
        /// An unknown id or an empty cue does nothing. Otherwise the next pool slot is taken in
        /// round-robin order even if it is still sounding: with 14 slots and next at 13, slot 13 is
        /// cut and reused, and next wraps to 0.
        /// </summary>
        private void PlayOneShot(string id, float scale, bool spatial, Vector3 position)
        {
            AudioCue cue = library != null ? library.Find(id) : null;
            AudioClip clip = Pick(cue);
            if (clip == null) return;

            AudioSource source = pool[next];
            next = (next + 1) % pool.Length;
            source.Stop();
            source.clip = clip;
            source.loop = false;
            source.outputAudioMixerGroup = Group(cue.channel);
            // With a pitchVariance of 0.06, each play draws a pitch between 0.94 and 1.06.
            source.pitch = 1f + Random.Range(-cue.pitchVariance, cue.pitchVariance);
            // With a mixer, Gain returns 1 and the group applies the channel level, so only cue
            // volume and scale are multiplied here.
            source.volume = cue.volume * scale * Gain(cue.channel);
            source.spatialBlend = spatial ? 1f : 0f;
            source.transform.position = position;
            source.Play();
        }

        // ----- voix : l'autorité du discours ------------------------------
        // Renvoie la durée réellement jouée (0 = rien n'a été joué).
        // Cue de voix : un clip précis, ou un tirage parmi les prises.
        public static float PlayVoice(string id, int index = -1)
        {
            if (Instance == null) return 0f;
            return Instance.PlayVoiceInternal(id, index);
        }

        /// <summary>
        /// An index inside the clip range plays that exact take and leaves the no-repeat memory
        /// untouched. An index of −1, or any out-of-range index, falls back to Pick.
        /// </summary>
        private float PlayVoiceInternal(string id, int index)
        {
            AudioCue cue = library != null ? library.Find(id) : null;
            AudioClip clip = cue != null && cue.clips != null && index >= 0 && index < cue.clips.Length
                             ? cue.clips[index] : Pick(cue);
            if (clip == null) return 0f;

            voiceSource.Stop();
            voiceSource.clip = clip;
            voiceSource.outputAudioMixerGroup = voiceGroup;
            voiceSource.spatialBlend = 0f;
            // Le volume de la cue s'applique aussi à la voix.
            voiceCueVolume = cue.volume;
            voiceSource.volume = cue.volume * Gain(AudioChannel.Voice);
            voiceSource.Play();
            // This is the clip's nominal length in seconds; the voice source's pitch is never
            // changed, so that is also its playing time.
            return clip.length;
        }

        // Une prise de voix est en cours.
        public static bool VoicePlaying => Instance != null && Instance.voiceSource.isPlaying;

        // Combien de prises porte une cue. Permet de jouer une prise au hasard
        // sans savoir laquelle.
        public static int VoiceCount(string id)
        {
            // Zero covers no manager, no library, an unknown id or a missing clip array. Indices 0
            // to count−1 are valid takes for PlayVoice.
            if (Instance == null || Instance.library == null) return 0;
            AudioCue cue = Instance.library.Find(id);
            return cue == null || cue.clips == null ? 0 : cue.clips.Length;
        }

        public static void StopVoice() { if (Instance != null) Instance.voiceSource.Stop(); }

        // ----- musique : fondus entrant et sortant ------------------------
        // Deux sources qui se croisent : sans cette seconde source, changer de
        // musique couperait net.
        private AudioSource musicSource, musicOut;
        private AudioSource voiceSource;
        /// <summary>
        /// These hold the cue volumes of the incoming and outgoing tracks; RetireMusic moves the
        /// incoming value across when it swaps sources.
        /// </summary>
        private float musicCueVolume = 1f, musicOutVolume = 1f;
        /// <summary>The cue volume of the last voice line, kept when ApplyVolumes sets the voice gain.</summary>
        private float voiceCueVolume = 1f;
        private string musicId;
        /// <summary>
        /// Fade positions from 0 to 1, multiplied by cue volume and channel gain to give each music
        /// source's volume.
        /// </summary>
        private float musicLevel = 1f, musicOutLevel;
        private float musicInSeconds, musicOutSeconds;
        /// <summary>
        /// Starts true so that the first Update pushes the initial gains to the mixer or sources.
        /// </summary>
        private bool volumesDirty = true;
        /// <summary>
        /// The next pool slot for PlayOneShot, wrapped modulo pool.Length.
        /// </summary>
        private int next;

        // Cue en cours de diffusion ; null si la musique est coupée.
        public static string MusicId => Instance != null ? Instance.musicId : null;

        public static void PlayMusic(string id) { if (Instance != null) Instance.PlayMusicInternal(id, 0f); }
        public static void PlayMusic(string id, float fadeSeconds) { if (Instance != null) Instance.PlayMusicInternal(id, fadeSeconds); }
        public static void StopMusic(float fadeSeconds) { if (Instance != null) Instance.StopMusicInternal(fadeSeconds); }

        // La musique en cours glisse vers la sortie : elle garde son volume
        // pendant toute la durée du fondu.
        private void RetireMusic(float fadeSeconds)
        {
            // When no track is audible there is nothing to fade out. The sources are then not
            // swapped and musicSource is simply reused.
            if (!musicSource.isPlaying || musicLevel <= 0f) return;
            // After the swap, the audible track sits in musicOut with its level and cue volume
            // copied, so FadeMusic fades it down from where it was. For example, a track caught at
            // level 0.4 with fadeSeconds 2 falls at 0.5 per second and goes silent in 0.8 seconds.
            AudioSource dying = musicOut; musicOut = musicSource; musicSource = dying;   // swap
            musicOutVolume = musicCueVolume;
            musicOutLevel = musicLevel;
            musicOutSeconds = fadeSeconds;
            // A zero or negative fade stops the old track at once instead of fading it.
            if (fadeSeconds <= 0f) { musicOutLevel = 0f; musicOut.Stop(); }
            // La source entrante repart toujours à zéro.
            musicSource.Stop();
        }

        // Un même appel ne relance pas le clip en cours ; une cue introuvable
        // ne coupe rien.
        private void PlayMusicInternal(string id, float fadeSeconds)
        {
            // If the same cue is already playing, only the fade-in length changes: a fade still
            // running continues at the new rate, and a finished one is untouched.
            if (musicId == id && musicSource.isPlaying) { musicInSeconds = fadeSeconds; return; }
            AudioCue cue = library != null ? library.Find(id) : null;
            AudioClip clip = Pick(cue);
            // Returning before RetireMusic leaves the current music untouched when the id is
            // unknown.
            if (clip == null) return;

            RetireMusic(fadeSeconds);

            musicId = id;
            musicCueVolume = cue.volume;
            musicInSeconds = fadeSeconds;
            // A zero fade starts at full level; otherwise the track starts silent and FadeMusic
            // raises it.
            musicLevel = fadeSeconds > 0f ? 0f : 1f;
            musicSource.clip = clip;
            // A non-looping cue stops at its end. isPlaying then turns false, so the same id can
            // be started again.
            musicSource.loop = cue.loop;
            musicSource.outputAudioMixerGroup = musicGroup;
            musicSource.volume = cue.volume * musicLevel * Gain(AudioChannel.Music);
            musicSource.Play();
        }

        private void StopMusicInternal(float fadeSeconds)
        {
            // Clearing musicId stops FadeMusic from raising musicLevel again. Setting musicLevel
            // to 0 afterwards turns a later RetireMusic into a no-op.
            musicId = null;
            RetireMusic(fadeSeconds);
            musicLevel = 0f;
        }

        private void FadeMusic(float dt)
        {
            // Levels move at 1/seconds per second. With musicInSeconds at 2 and 0.016 s frames,
            // the level climbs 0.008 per frame and reaches 1 after 2 seconds; a zero length jumps
            // straight to 1.
            if (musicId != null && musicLevel < 1f)
            {
                musicLevel = musicInSeconds > 0f ? Mathf.Min(1f, musicLevel + dt / musicInSeconds) : 1f;
                musicSource.volume = musicCueVolume * musicLevel * Gain(AudioChannel.Music);
            }
            if (musicOutLevel > 0f)
            {
                musicOutLevel = musicOutSeconds > 0f ? Mathf.Max(0f, musicOutLevel - dt / musicOutSeconds) : 0f;
                musicOut.volume = musicOutVolume * musicOutLevel * Gain(AudioChannel.Music);
                // The outgoing source is stopped once its level reaches 0, which also ends this
                // branch on later frames.
                if (musicOutLevel <= 0f) musicOut.Stop();
            }
        }

        // ----- boucles nommées --------------------------------------------
        // Restent jouées tant que le script les nomme ; le volume va vers sa
        // cible sans clic (rampe linéaire dans Update).
        public static void SetLoop(string id, bool on, float volume = 1f, float pitch = 1f)
        {
            // Null or empty ids are ignored. volume scales the cue volume, and pitch is only
            // applied when turning the loop on.
            if (Instance != null && !string.IsNullOrEmpty(id)) Instance.SetLoopInternal(id, on, volume, pitch);
        }

        // Reprend une boucle déjà active au tout début de son clip.
        public static void RewindLoop(string id)
        {
            // Only loops already created by SetLoop can be rewound; an unknown id does nothing.
            if (Instance != null && !string.IsNullOrEmpty(id) &&
                Instance.loops.TryGetValue(id, out AudioSource s)) s.time = 0f;
        }

        // Longueur (en secondes) du premier clip d'une boucle nommée. Sert à
        // caler le rythme d'une scène sur une enveloppe sonore.
        public static float LoopLength(string id)
        {
            // Reads clip 0, which may differ from the clip Pick gave the loop when the cue holds
            // several.
            if (Instance == null || Instance.library == null) return 0f;
            AudioCue cue = Instance.library.Find(id);
            return cue != null && cue.clips != null && cue.clips.Length > 0 &&
                   cue.clips[0] != null ? cue.clips[0].length : 0f;
        }

        // Éteint toutes les boucles nommées en fondu.
        public static void StopLoops()
        {
            if (Instance == null) return;
            // Only the targets change here; Update ramps each source down and then pauses it.
            foreach (string id in Instance.loopKeys) Instance.loopTargets[id] = Instance.loopLevels[id] = 0f;
        }

        /// <summary>
        /// Mirrors the keys of loops in creation order, since SetLoopInternal adds to both
        /// together. Update can therefore walk it by index without enumerating a dictionary.
        /// </summary>
        private readonly List<string> loopKeys = new List<string>();

        private void Update()
        {
            if (volumesDirty) ApplyVolumes();
            // Unscaled time keeps fades moving while Time.timeScale is 0.
            FadeMusic(Time.unscaledDeltaTime);
            // Loops move 5 volume units per second, so going from 0 to a target of 0.4 takes 0.08
            // seconds.
            float step = Time.unscaledDeltaTime * 5f;
            for (int i = 0; i < loopKeys.Count; i++)
            {
                string id = loopKeys[i];
                AudioSource s = loops[id];
                // A loop pauses only on a later frame, once its volume already sits at a target of
                // 0; a loop that is ramping is never paused.
                float target = loopTargets[id];
                // MoveTowards : l'atteinte de la cible est garantie.
                if (!Mathf.Approximately(s.volume, target)) s.volume = Mathf.MoveTowards(s.volume, target, step);
                else if (target <= 0f && s.isPlaying) s.Pause();   // éteint : plus de mix
            }
        }

        /// <summary>
        /// A loop is created only on its first call with on set to true; turning off an unknown id
        /// does nothing. New sources start at volume 0 so they ramp in, and the clip picked at
        /// creation is kept for the loop's life.
        /// </summary>
        private void SetLoopInternal(string id, bool on, float volume, float pitch)
        {
            if (!loops.TryGetValue(id, out AudioSource s))
            {
                if (!on) return;
                AudioCue cue = library != null ? library.Find(id) : null;
                AudioClip clip = Pick(cue);
                if (clip == null) return;
                s = CreateSource("Boucle " + id);
                s.clip = clip;
                s.loop = true;
                s.volume = 0f;
                s.outputAudioMixerGroup = Group(cue.channel);
                loops.Add(id, s);
                loopKeys.Add(id);
                loopTargets[id] = 0f;
            }
            AudioCue playing = library.Find(id);
            // For example, a volume of 0.5 on a cue at 0.8 gives a target of 0.4 with a mixer, or
            // 0.32 without one when ambience sits at 0.8.
            loopLevels[id] = on ? volume * playing.volume : 0f;
            loopTargets[id] = loopLevels[id] * Gain(playing.channel);
            if (on) s.pitch = pitch;
            // Re-enabling a loop that is already running only retargets its volume and never
            // restarts it.
            if (on && !s.isPlaying) s.Play();
        }
    }
}
