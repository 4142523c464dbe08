/*
 * Serializable settings bundle for a character's walking, looking, hand poses and camera work in
 * scripted scenes, holding values only. It names two animator states, with clip and walk speeds,
 * steering, turning, corner and fade values and a step cue. Fixed positions follow: a player mark,
 * a blocked box, an exit path, watch and spare spots. Head, hand and tweezers values come next,
 * then hand poses, fields of view, the grain's glow look, card prompt and letterbox timing. Last
 * come several camera shots, each an offset, an aim point and a field of view.
 */
using System;
using UnityEngine;

namespace VideUnDesert.Progression
{
    [Serializable]
    public sealed class ActorLook
    {
        /// <summary>
        /// Animator state names are matched as strings, so they must equal the names in the
        /// controller.
        /// </summary>
        public string walkState = "Walk";
        public string idleState = "Idle";
        public float clipSpeed = 0.517f;
        public float walkSpeed = 1.75f;
        public float swayLimit = 0.25f;
        public float steerDegrees = 45f;
        public float steerLimit = 5f;
        public Vector3 turnAround = new Vector3(0.45f, 0.1f, 0.7f);
        public float walkAccel = 1.5f;
        public float turnSpeed = 170f;
        public float turnStart = 18f;
        public float cornerRadius = 0.42f;
        public float walkFade = 0.2f;
        public float idleFade = 0.3f;
        public float stepVolume = 1f;
        public string stepCue = "pas_marcel";
        /// <summary>
        /// markTolerance is the allowed distance around playerMark, 0.25 by default.
        /// </summary>
        public Vector3 playerMark = new Vector3(-1.55f, 0f, 3.9f);
        public float markTolerance = 0.25f;
        public float glideSpeed = 1.9f;
        public float glideMin = 0.9f;
        /// <summary>
        /// At the defaults glideSpeed equals glideMax, 1.9.
        /// </summary>
        public float glideMax = 1.9f;
        public float blinkBeyond = 4.2f;
        public float blinkSeconds = 0.16f;
        /// <summary>
        /// blockCentre and blockHalf describe a box with zero height. With the defaults x runs from
        /// -2.5 to 3.3 and z from -2.1 to 0.66.
        /// </summary>
        public Vector3 blockCentre = new Vector3(0.4f, 0f, -0.72f);
        public Vector3 blockHalf = new Vector3(2.9f, 0f, 1.38f);
        /// <summary>
        /// The three exit points lie at ground level (y = 0) in order. The first two share x =
        /// 1.25, so the first leg runs straight along z.
        /// </summary>
        public Vector3[] exitPath =
        {
            new Vector3(1.25f, 0f, -0.85f),
            new Vector3(1.25f, 0f, 1f),
            new Vector3(-1.1f, 0f, 0.95f)
        };
        public float stopDistance = 1.3f;
        public float standSide = 0.3f;
        public float reachDistance = 0.95f;
        /// <summary>
        /// Three ground-level points each. The spare spots lie further out along x, 5.9 to 6.6,
        /// than the watch spots, 4.3 to 5.3.
        /// </summary>
        public Vector3[] watchSpots =
        {
            new Vector3(4.3f, 0f, 2.3f),
            new Vector3(5.3f, 0f, 1.5f),
            new Vector3(4.9f, 0f, 0.3f)
        };
        public Vector3[] spareSpots =
        {
            new Vector3(6.2f, 0f, 2.9f),
            new Vector3(6.6f, 0f, 0.6f),
            new Vector3(5.9f, 0f, 4.2f)
        };
        public float watchClear = 1.2f;
        public Vector3 watchPoint = new Vector3(1.25f, 1.2f, 0.6f);
        public float watchWave = 0.6f;
        public float walkedLine = 0.3f;
        public float legsLine = 0.52f;
        public float lookBias = 0.55f;
        /// <summary>
        /// Head limits are yaw 78 and pitch 42. neckShare is 0.35 at the default.
        /// </summary>
        public float headHeight = 1.5f;
        public float headYaw = 78f;
        public float headPitch = 42f;
        public float neckShare = 0.35f;
        public float lookSharpness = 5f;
        public float holdSharpness = 4.5f;
        /// <summary>
        /// Arm and finger settings: an elbow pole direction, short hand and finger reaches, and
        /// handSharpness for how quickly the hand follows.
        /// </summary>
        public Vector3 elbowPole = new Vector3(0.55f, -0.8f, -0.25f);
        public float handReach = 0.07f;
        public float fingerReach = 0.06f;
        /// <summary>
        /// Tweezers pose as Euler angles, here a 90-degree turn about z, with a scale and a tip
        /// length.
        /// </summary>
        public Vector3 tweezersEuler = new Vector3(0f, 0f, 90f);
        public float tweezersScale = 1.1f;
        public float tweezersTip = 0.1f;
        public float grainInset = 0.006f;
        public float handSharpness = 9f;
        public float leanDegrees = 16f;
        /// <summary>
        /// Each hand pose pairs a point with an aim: present, raise and count here, aside and
        /// ground further down. countSweep, countTap, countRate and countLook are the count pose's
        /// extra settings.
        /// </summary>
        public Vector3 presentPoint = new Vector3(0.2f, 1.36f, 0.3f);
        public Vector3 presentAim = new Vector3(-0.15f, 0.72f, 0.5f);
        public Vector3 raisePoint = new Vector3(0.17f, 1.5f, 0.27f);
        public Vector3 raiseAim = new Vector3(-0.08f, 0.95f, 0.25f);
        public Vector3 countPoint = new Vector3(0.03f, 1.34f, 0.36f);
        public Vector3 countAim = new Vector3(0.45f, -0.1f, 0.85f);
        public Vector3 countSweep = new Vector3(0.05f, 0f, 0.02f);
        public float countTap = 0.07f;
        public float countRate = 2.1f;
        public Vector3 countLook = new Vector3(0.35f, 1.05f, 0.85f);
        public Vector3 eyePoint = new Vector3(0.035f, -0.03f, 0.16f);
        public Vector3 showPoint = new Vector3(0.015f, -0.035f, 0.36f);
        public float reachSeconds = 0.8f;
        public float withdrawSeconds = 0.6f;
        public float flinchClose = 0.12f;
        public float flinchHold = 0.22f;
        public float flinchReopen = 0.42f;
        public string ticCue = "pince_tic";
        public string cardCue = "carte";
        public string tweezersCue = "pince";
        /// <summary>
        /// Fields of view by moment, from 30 for the count to 64 for the card. The first count has
        /// its own 40 over countFirstSeconds.
        /// </summary>
        public float countFov = 30f;
        public float countFirstFov = 40f;
        public float countFirstSeconds = 0.6f;
        public float walkFov = 62f;
        public float reachFov = 50f;
        public float grainFov = 44f;
        public float standFov = 58f;
        public float cardFov = 64f;
        public float grainCore = 0.0055f;
        public float grainHalo = 0.024f;
        public float grainHaloAngle = 0.012f;
        public float grainFlare = 0.055f;
        public float grainLight = 0.14f;
        public float grainLightRange = 0.7f;
        /// <summary>
        /// The grain colours carry channels above one, which Unity's Color allows, so they are
        /// brighter than plain white. The flare colour also has alpha 0.85.
        /// </summary>
        public Color grainColor = new Color(5.5f, 3.7f, 1.3f, 1f);
        public Color grainHaloColor = new Color(1.45f, 1f, 0.36f, 1f);
        public Color grainFlareColor = new Color(1.6f, 1.2f, 0.62f, 0.85f);
        public float cardPrompt = 0.5f;
        public string cardPromptText = "Ranger la carte";
        public float nodDegrees = 14f;
        public float letterbox = 0.122f;
        public float barsSeconds = 0.9f;
        public float wideSeconds = 1.4f;
        public float wideLine = 0.3f;
        /// <summary>
        /// Each named shot is an offset, an aim point and a field of view: wide, push, close-end,
        /// key, pan and close. The key shot also has a duration and a push.
        /// </summary>
        public Vector3 wideOffset = new Vector3(3.5f, 4.5f, 11f);
        public Vector3 wideAim = new Vector3(-1.5f, 2f, 23f);
        public float wideFov = 56f;
        public Vector3 pushOffset = new Vector3(2.5f, 2.3f, 6.4f);
        public Vector3 pushAim = new Vector3(-0.9f, 3.6f, 23f);
        public float pushFov = 50f;
        public float panLeave = 0.9f;
        public float panSeconds = 2.3f;
        public float panHold = 0.2f;
        public float panBack = 0.9f;
        public Vector3 closeEndOffset = new Vector3(1f, 1.5f, 3.3f);
        public Vector3 closeEndAim = new Vector3(-0.3f, 2.9f, 23f);
        public float closeEndFov = 42f;
        public Vector3 keyOffset = new Vector3(0.5f, 1.5f, 1.9f);
        public Vector3 keyAim = new Vector3(-0.02f, 1.5f, 0f);
        public float keyFov = 36f;
        public float keySeconds = 0.9f;
        public float keyPush = 0.25f;
        public Vector3 asidePoint = new Vector3(0.5f, 1.04f, 0.2f);
        public Vector3 asideAim = new Vector3(0.75f, -0.15f, 0.4f);
        public Vector3 asideLook = new Vector3(6f, 0.4f, 2f);
        public Vector3 groundPoint = new Vector3(0.28f, 0.9f, 0.36f);
        public Vector3 groundAim = new Vector3(0f, -1f, 0.2f);
        public Vector3 groundLook = new Vector3(0.3f, 0.1f, 0.7f);
        public float sneezeLean = -7f;
        public float keyLean = 5f;
        public Vector3 panOffset = new Vector3(3.2f, 6.5f, 3.5f);
        /// <summary>
        /// basinAim and basinFar share a height of -5.8 and differ by 18 in x and 20 in z.
        /// </summary>
        public Vector3 basinAim = new Vector3(31f, -5.8f, 17.5f);
        public Vector3 basinFar = new Vector3(13f, -5.8f, 37.5f);
        public float jarAim = 0.55f;
        public float panFov = 56f;
        public Vector3 closeOffset = new Vector3(1.3f, 1.5f, 4.3f);
        public Vector3 closeAim = new Vector3(-0.5f, 3.5f, 23f);
        public float closeFov = 46f;
        public float returnSeconds = 1.2f;
        public float aveuGap = 0.5f;
    }
}
