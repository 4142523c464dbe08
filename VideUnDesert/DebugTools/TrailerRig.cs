/*
 * Runs one hidden helper object that records numbered JPEG frames at a fixed game-time rate and
 * plays one scripted camera move at a time. The static methods create the helper on demand through
 * Get, which keeps it across scene loads. Recording and moves run independently: Fly, Orbit and
 * Pan share the move slot and each stops the previous move, while Stop cancels only the move and
 * leaves a recording running. Moves advance by Time.deltaTime, so during a recording they step in
 * exact frame increments.
 */
using System.IO;
using UnityEngine;
using VideUnDesert.Player;

namespace VideUnDesert.DebugTools
{
    /// <summary>
    /// Caméra de bande-annonce : capture d'images à cadence fixe et mouvements
    /// de caméra scriptés (vol, orbite, panoramique).
    /// </summary>
    public sealed class TrailerRig : MonoBehaviour
    {
        /// <summary>
        /// Created by Get on the first Record, Fly, Orbit or Pan call; Stop never creates it.
        /// </summary>
        private static TrailerRig instance;
        private bool recording;
        private int captured;
        private int wanted;
        /// <summary>
        /// The running Fly, Orbit or Pan coroutine, cleared when it ends or is stopped.
        /// </summary>
        private Coroutine move;

        public static bool Recording
        {
            get { return instance != null && instance.recording; }
        }

        public static string Status
        {
            // Reads as "idle" before any use, "rec 12/300" while recording, and "done 300" once
            // the last capture ends.
            get { return instance == null ? "idle" : instance.recording ? "rec " + instance.captured + "/" + instance.wanted : "done " + instance.captured; }
        }

        private static TrailerRig Get()
        {
            if (instance == null)
            {
                GameObject host = new GameObject("Bande-annonce");
                DontDestroyOnLoad(host);
                instance = host.AddComponent<TrailerRig>();
            }

            return instance;
        }

        /// <summary>Capture frames images, à fps images par seconde de jeu.</summary>
        public static string Record(string folder, int frames, int fps)
        {
            // A second call while recording is refused with "busy". Otherwise it returns at once,
            // and frames are written over the following frames.
            TrailerRig rig = Get();
            if (rig.recording) return "busy";
            rig.StartCoroutine(rig.Capture(folder, frames, fps));
            return "recording " + frames;
        }

        private System.Collections.IEnumerator Capture(string folder, int frames, int fps)
        {
            Directory.CreateDirectory(folder);
            recording = true;
            captured = 0;
            wanted = frames;

            // Time.captureFramerate fixe le pas du temps de jeu à fps images par
            // seconde, sans jamais sauter de plan.
            Time.captureFramerate = fps;
            // With frames at zero the loop never runs, and the rate lock is released straight
            // away.
            for (int i = 0; i < frames; i++)
            {
                // Waiting for the end of the frame lets rendering finish before the screen is
                // read.
                yield return new WaitForEndOfFrame();
                Texture2D shot = ScreenCapture.CaptureScreenshotAsTexture();
                // Files are numbered from zero and padded to four digits, so frame 7 becomes
                // f0007.jpg. Each texture is destroyed after it is encoded at quality 94, which
                // frees it before the next capture.
                File.WriteAllBytes(Path.Combine(folder, "f" + i.ToString("0000") + ".jpg"), shot.EncodeToJPG(94));
                Destroy(shot);
                captured = i + 1;
            }
            // Zero restores normal real-time frame steps.
            Time.captureFramerate = 0;
            recording = false;
        }

        /// <summary>
        /// Smoothstep 3t² − 2t³ on a clamped t: 0.25 maps to 0.15625 and 0.5 stays 0.5, so motion
        /// starts and ends slowly.
        /// </summary>
        private static float Smooth(float t)
        {
            t = Mathf.Clamp01(t);
            return t * t * (3f - 2f * t);
        }

        /// <summary>A move's clock one frame on; the last frame is held to seconds, so the end pose
        /// is always set.</summary>
        private static float Advance(float time, float seconds)
        {
            return time < seconds ? Mathf.Min(time + Time.deltaTime, seconds) : time + Time.deltaTime;
        }

        /// <summary>Un plan de caméra, linéaire ou lissé : caméra, cible et champ de vision arrivent ensemble.</summary>
        public static string Fly(Vector3 fromPosition, Vector3 toPosition, Vector3 fromTarget, Vector3 toTarget, float fromFov, float toFov, float seconds, bool eased)
        {
            // The starting pose goes to AerialView before the move begins, and any earlier move is
            // then stopped.
            DebugActions.AerialView(true, fromPosition, fromTarget, fromFov);
            TrailerRig rig = Get();
            if (rig.move != null) rig.StopCoroutine(rig.move);
            rig.move = rig.StartCoroutine(rig.FlyRoutine(fromPosition, toPosition, fromTarget, toTarget, fromFov, toFov, seconds, eased));
            return "fly";
        }

        private System.Collections.IEnumerator FlyRoutine(Vector3 fromPosition, Vector3 toPosition, Vector3 fromTarget, Vector3 toTarget, float fromFov, float toFov, float seconds, bool eased)
        {
            // Starts at t = 0 and sets one pose per frame; a duration of zero or less jumps
            // straight to the end pose for a single frame. While recording at 30 fps at normal
            // time scale, deltaTime is 1/30, so a 2 second flight spans about 60 frames.
            float time = 0f;
            // Fetched once; without a main camera the loop never runs.
            Camera view = Camera.main;
            while (time <= seconds && view != null)
            {
                float t = seconds <= 0f ? 1f : time / seconds;
                if (eased) t = Smooth(t);

                Vector3 position = Vector3.Lerp(fromPosition, toPosition, t);
                Vector3 target = Vector3.Lerp(fromTarget, toTarget, t);
                view.transform.SetPositionAndRotation(position, Quaternion.LookRotation(target - position, Vector3.up));
                view.fieldOfView = Mathf.Lerp(fromFov, toFov, t);

                yield return null;
                time = Advance(time, seconds);
            }

            move = null;
        }

        /// <summary>Tourne autour d'un point en gardant la hauteur et la cible.</summary>
        public static string Orbit(Vector3 centre, float radius, float height, float fromDegrees, float toDegrees, float targetHeight, float fov, float seconds)
        {
            TrailerRig rig = Get();
            if (rig.move != null) rig.StopCoroutine(rig.move);
            rig.move = rig.StartCoroutine(rig.OrbitRoutine(centre, radius, height, fromDegrees, toDegrees, targetHeight, fov, seconds));
            return "orbit";
        }

        private System.Collections.IEnumerator OrbitRoutine(Vector3 centre, float radius, float height, float fromDegrees, float toDegrees, float targetHeight, float fov, float seconds)
        {
            float time = 0f;
            bool first = true;
            while (time <= seconds)
            {
                // Degrees are interpolated over time and then turned to radians. Sine feeds x and
                // cosine feeds z, so 0° puts the camera at radius along +z from the centre and 90°
                // puts it at radius along +x.
                float t = Mathf.Lerp(fromDegrees, toDegrees, seconds <= 0f ? 1f : time / seconds) * Mathf.Deg2Rad;
                Vector3 position = centre + new Vector3(Mathf.Sin(t) * radius, height, Mathf.Cos(t) * radius);
                Vector3 target = centre + Vector3.up * targetHeight;
                // AerialView gets only the first computed pose; later frames move the camera
                // directly with a fixed field of view.
                if (first) { DebugActions.AerialView(true, position, target, fov); first = false; }

                // Looked up every frame, and the orbit ends as soon as there is no main camera.
                Camera view = Camera.main;
                if (view == null) break;
                view.transform.SetPositionAndRotation(position, Quaternion.LookRotation(target - position, Vector3.up));
                view.fieldOfView = fov;

                yield return null;
                time = Advance(time, seconds);
            }

            move = null;
        }

        /// <summary>Panoramique en visée libre, comme si l'on suivait la mer du regard.</summary>
        public static string Pan(float fromPan, float toPan, float fromTilt, float toTilt, float seconds)
        {
            // Pan passes false to AerialView before the move, and its routine always eases with
            // Smooth.
            DebugActions.AerialView(false, Vector3.zero, Vector3.forward, 60f);
            TrailerRig rig = Get();
            if (rig.move != null) rig.StopCoroutine(rig.move);
            rig.move = rig.StartCoroutine(rig.PanRoutine(fromPan, toPan, fromTilt, toTilt, seconds));
            return "pan";
        }

        private System.Collections.IEnumerator PanRoutine(float fromPan, float toPan, float fromTilt, float toTilt, float seconds)
        {
            float time = 0f;
            // Without a PlayerLook the routine ends at once.
            PlayerLook look = FindAnyObjectByType<PlayerLook>();
            while (time <= seconds && look != null)
            {
                float t = Smooth(seconds <= 0f ? 1f : time / seconds);
                look.LookAt(Mathf.Lerp(fromPan, toPan, t), Mathf.Lerp(fromTilt, toTilt, t));
                yield return null;
                time = Advance(time, seconds);
            }

            move = null;
        }

        /// <summary>
        /// Cancels only the camera move, so a recording in progress continues. Returns "idle" when
        /// the rig was never created.
        /// </summary>
        public static string Stop()
        {
            if (instance == null) return "idle";
            if (instance.move != null) instance.StopCoroutine(instance.move);
            instance.move = null;
            return "stopped";
        }
    }
}
