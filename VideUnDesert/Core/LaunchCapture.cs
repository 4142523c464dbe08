/*
 * A static hook scans the command line after the first scene loads and, on a match, creates a
 * persistent object holding the folder; that object's Start coroutine then performs the timed
 * capture and quit.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace VideUnDesert.Core
{
    // Visual-check seam: a player launched with "-capture <folder>" snaps the
    // settled menu to <folder>/menu.png and quits. Inert otherwise and in the Editor.
    public sealed class LaunchCapture : MonoBehaviour
    {
        private string folder;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        private static void Install()
        {
            if (Application.isEditor)
            {
                return;
            }

            string[] args = System.Environment.GetCommandLineArgs();
            // Stopping one short of the end keeps args[i + 1] in range; only the first -capture
            // counts, and a trailing one with no folder is ignored.
            for (int i = 0; i < args.Length - 1; i++)
            {
                if (args[i] == "-capture")
                {
                    var go = new GameObject("Capture");
                    // Survives scene loads, so the boot scene switching to the menu does not
                    // destroy it mid-wait.
                    DontDestroyOnLoad(go);
                    go.AddComponent<LaunchCapture>().folder = args[i + 1];
                    return;
                }
            }
        }

        private IEnumerator Start()
        {
            Directory.CreateDirectory(folder);
            // Let the menu settle before capturing it.
            yield return new WaitForSecondsRealtime(12f);
            ScreenCapture.CaptureScreenshot(Path.Combine(folder, "menu.png"));
            // The extra wait lets the screenshot be written, since CaptureScreenshot saves at
            // frame end.
            yield return new WaitForSecondsRealtime(2f);
            Application.Quit();
        }
    }
}
