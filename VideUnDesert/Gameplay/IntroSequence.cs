/*
 * The wake-up of a new game: Marcel says his MerchantScript.wake lines one after the other in his
 * speech bubble, each held for the script's bubble time, and the state then records that the
 * intro was seen, so a loaded game does not play it again. Replay says them again on demand. The
 * lines stop when the ending starts, so they never take its bubble.
 */
using System.Collections;
using UnityEngine;
using VideUnDesert.Progression;
using VideUnDesert.UI;

namespace VideUnDesert.Gameplay
{
    public sealed class IntroSequence : MonoBehaviour
    {
        [SerializeField] private SpeechBubble bubble;
        /// <summary>Where Marcel's bubble hangs.</summary>
        [SerializeField] private Transform speaker;
        [SerializeField] private float gapSeconds = 0.4f;

        private Coroutine running;

        private void Start()
        {
            if (!Game.State.introSeen) Replay();
        }

        public void Replay()
        {
            if (running != null) StopCoroutine(running);
            running = StartCoroutine(Wake());
        }

        private IEnumerator Wake()
        {
            MerchantScript script = Game.Config.merchant;
            if (script != null && script.wake != null && bubble != null)
            {
                foreach (string line in script.wake)
                {
                    if (EndingDirector.Active) break;
                    float seconds = Mathf.Max(script.bubbleSeconds, line.Length * script.bubbleSecondsPerLetter);
                    bubble.Show(line, speaker != null ? speaker : transform, seconds);
                    yield return new WaitForSeconds(seconds + gapSeconds);
                }
            }
            running = null;
            Game.State.introSeen = true;
            Game.State.NotifyChanged();
        }
    }
}
