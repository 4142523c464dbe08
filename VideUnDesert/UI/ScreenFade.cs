/*
 * Changes scene for any caller behind a black veil: Load darkens the screen over a short fade,
 * runs the caller's atBlack after the old scene's last Update, hands the scene's name to the
 * SceneManager, then lifts the veil over the new scene. The veil is its own overlay canvas, kept
 * across the load; a load asked for during a fade is ignored.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace VideUnDesert.UI
{
    public sealed class ScreenFade : MonoBehaviour
    {
        private const float FadeSeconds = 0.25f;

        private static ScreenFade current;
        private Image veil;

        public static void Load(string scene, System.Action atBlack = null)
        {
            if (current != null) return;
            var go = new GameObject("Fondu", typeof(RectTransform));
            DontDestroyOnLoad(go);
            Canvas canvas = go.AddComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            canvas.sortingOrder = short.MaxValue;
            current = go.AddComponent<ScreenFade>();
            current.veil = go.AddComponent<Image>();
            current.veil.color = Color.clear;
            current.StartCoroutine(current.Fade(scene, atBlack));
        }

        private void OnDestroy()
        {
            if (current == this) current = null;
        }

        private IEnumerator Fade(string scene, System.Action atBlack)
        {
            // Unscaled time: the fade runs the same whatever the time scale.
            for (float t = 0f; t < FadeSeconds; t += Time.unscaledDeltaTime)
            {
                veil.color = new Color(0f, 0f, 0f, t / FadeSeconds);
                yield return null;
            }
            veil.color = Color.black;
            atBlack?.Invoke();
            SceneManager.LoadScene(scene);
            yield return null;
            for (float t = FadeSeconds; t > 0f; t -= Time.unscaledDeltaTime)
            {
                veil.color = new Color(0f, 0f, 0f, t / FadeSeconds);
                yield return null;
            }
            Destroy(gameObject);
        }
    }
}
