/*
 * Holds the serialized tuning for the closing cutscenes of the last grain and the hour after it:
 * the hand gesture, the grain drop and payment, the ride along a keyed camera rail, the fall and
 * landing ring, the stuck-clock title, the crane shots and the sunset. Every field is a plain
 * value for other code to read. The only logic is Sunset, which maps normalised time through the
 * sunsetTimes and sunsetShares nodes with a monotone cubic curve, using Slope for the inner
 * tangents.
 */
using System;
using UnityEngine;

namespace VideUnDesert.Progression
{
    [Serializable]
    public sealed class HourLook
    {
        public float handSeconds = .55f; // la main gantée ouverte descend au premier plan
        public Vector3 handPoint = new Vector3(.16f, -.2f, .52f); // le geste du grain — le reste est dans l'étui
        public float handHold = .5f; // le geste du ramassage, par-dessus l'idle
        public float tipInset = .004f;
        public float reminderSeconds = 20f;
        public float reminderAgain = 20f;
        public float tetherRadius = 7.5f; // le cordon lâche : faux positifs plutôt que le mur avec Marcel
        public float tetherSharpness = 3f; // il suit sans s'ancrer — juste derrière le parcours
        public float actorBubble = .8f; // assez pour le pied d'un grand pilier
        public float dropRange = 9f;
        public float dropNear = 1.3f; // en bord de trou, au-delà il marche — pas sur place
        public float dropAim = 35f;
        public float dropSeconds = .8f;
        public float dropArc = .22f;
        public float sinkSeconds = .32f;
        public float sinkDepth = .5f;
        public float payLook = .2f;
        public float payFov = 42f;
        public float payDrop = .34f;
        public float beaconLift = .36f;
        public float mouthLift = .3f;
        public float beaconGlow = 1.15f;
        public float beaconHalo = 1.3f;
        public float beaconLight = 1.6f;
        public float beaconRange = 3.2f;
        public float beaconPulse = 1.7f;
        public string handCue = "pince";
        public string dropCue = "grain_entonnoir";
        public string payCue = "vente";
        public string landCue = "ting_verre";
        public float leaveSeconds = 1.25f;
        // Preuve numérique : la vitesse au sol devient distance ; chaque tronçon a sa propre souplesse.
        public float railStart = .4f; // le premier tiers de seconde : elle prend le boyau
        public float railLift = .16f; // ils la sortent du socle déjà près du sol
        public float startSpeed = 1.1f; // depuis le repos — sinon le chariot est derrière elle un instant
        public float exitSpeed = 4.4f; // maximum nu : aux virages le cadre y ajoute encore
        public float accelMeters = 30f;
        public float brakeMeters = 7f;
        public float rideShake = .05f;
        public float rideFovKick = 12f;
        public float windRate = 110f;
        /// <summary>
        /// rideAt, rideSeat, rideAim, rideFov and rideRoll each hold five entries here, one per key
        /// along the ride, and rideAt runs from 0 to 1 across them.
        /// </summary>
        public float[] rideAt = { 0f, .1f, .32f, .74f, 1f };
        public Vector3[] rideSeat = { new Vector3(1.5f, .75f, -.3f), new Vector3(.35f, 1.5f, -1.9f), new Vector3(4.2f, 3.6f, 1f), new Vector3(4.8f, 5f, 2f), new Vector3(3.8f, 1.6f, 1f) }; // la première sortie est un virage : on le voit venir
        public Vector3[] rideAim = { new Vector3(0f, .5f, 1.2f), new Vector3(0f, 1.5f, 2f), new Vector3(0f, .1f, .3f), new Vector3(0f, -.3f, 0f), new Vector3(0f, 0f, .5f) }; // ce qu'elle longe se voit passer
        public float[] rideFov = { 78f, 88f, 68f, 64f, 60f }; // tasse le paysage à l'arrivée
        // Roulis contré : la pelle vrille dans les virages. Un dernier virage tombe exprès avant le trou.
        public float[] rideRoll = { 0f, 0f, -5f, -3f, 0f };
        public float rideBoost = 8.5f; // un seul, au devant de la dernière vitesse
        public float slowAt = .93f;
        public float slowTip = .16f;
        public float slowFall = .7f;
        public float slowBlend = .45f;
        public float tipSeconds = .3f;
        public Vector3 fallSeat = new Vector3(4.6f, 2.6f, 2.2f);
        public float fallFollow = .3f;
        public float fallFov = 46f;
        public float fallBoost = 6f; // assez pour durer le temps de la chute
        public float ringLift = .28f;
        public float landPush = .14f;
        public float ringSize = 5.5f;
        public float ringSeconds = 2.2f;
        public float ringLight = 9f;
        public float ringRange = 14f;
        public float grainLinger = .7f;
        public float counterAt = .35f;
        public float turnSeconds = 1f; // la caméra retourne — par-dessous l'horloge roule
        public float flashHold = .4f;
        public float counterOut = .2f;
        public float rideBars = .9f;
        public float silence = .4f;
        public float titleIn = .6f;
        /// <summary>
        /// Shown before hourTitle; EndingConfig.stuckHour, 13.6667, formats through
        /// EndingConfig.Clock to this same 13 h 40.
        /// </summary>
        public string titleBefore = "13 h 40";
        public string tickCue = "tic_montre"; // le ressort de cuivre qui frappe
        public float flipSeconds = .34f; // les lamelles tombent à l'impact
        public float tickKick = 2.6f;
        public float tickJolt = .07f;
        public float tickDamping = 6.5f;
        public float titleHold = 1.2f;
        public float titleOut = .9f;
        // Décrochage : le dernier quart d'heure va plus vite que le rail d'horloge.
        public float lurchHours = .2f;
        public float lurchSeconds = .45f;
        public string musicId = "berceuse";
        public float musicAt = .7f;
        public float musicFade = 3f;
        public float craneIn = 1.8f;
        public float expandSeconds = 1.15f;
        // Derniers plans : deux rails au-dessus de l'horizon — Marcel petit, tout le désert revient.
        public float craneLift = 12f;
        public Vector3 craneFrom = new Vector3(7.5f, 6.2f, 9f);
        public Vector3 craneTo = new Vector3(12f, 19f, 20f);
        public float craneAimFrom = .42f;
        public float craneAimTo = .5f;
        public float craneFov = 52f;
        public float craneEndFov = 47f;
        // Le soir : la lanterne part et une trace monte au ciel.
        public float[] sunsetTimes = { 0f, .18f, .5f, .86f, 1f };
        public float[] sunsetShares = { 0f, .5f, .74f, .95f, 1f };
        public float igniteAt = .5f;
        public float igniteSeconds = 3f;
        public string igniteCue = "lanterne";
        public float returnSeconds = 1.5f;
        public float endAim = .36f;
        // L'allumette pose le feu à deux mètres du monticule, un geste de l'idle tenu.
        public float matchAt = .55f;
        public Vector3 matchPoint = new Vector3(0f, .12f, 0f);
        public float matchReach = .55f;
        public string matchCue = "allumette";
        public float lampDelay = .15f; // le feu part l'instant d'après, pas une seconde après
        public float eveningWait = .1f;

        // Interpolation cubique monotone entre les nœuds du coucher.
        public float Sunset(float t)
        {
            // Only the shorter array's length counts, and a null array gives 0. With fewer than
            // two nodes the method returns the clamped t unchanged.
            int n = sunsetTimes != null && sunsetShares != null ? Mathf.Min(sunsetTimes.Length, sunsetShares.Length) : 0;
            t = Mathf.Clamp01(t);
            if (n < 2) return t;
            int seg = 0;
            while (seg < n - 2 && t > sunsetTimes[seg + 1]) seg++;
            // The .0001 floor on dx keeps two nodes at the same time from dividing by zero.
            float x0 = sunsetTimes[seg], x1 = sunsetTimes[seg + 1], dx = Mathf.Max(.0001f, x1 - x0);
            float secant = (sunsetShares[seg + 1] - sunsetShares[seg]) / dx;
            // previous and next are the slopes of the neighbouring segments, used only to shape
            // this segment's end tangents.
            float previous = seg > 0 ? (sunsetShares[seg] - sunsetShares[seg - 1]) / Mathf.Max(.0001f, x0 - sunsetTimes[seg - 1]) : 0f;
            float next = seg < n - 2 ? (sunsetShares[seg + 2] - sunsetShares[seg + 1]) / Mathf.Max(.0001f, sunsetTimes[seg + 2] - x1) : secant;
            // The curve leaves the very first node flat and ends the last segment on that
            // segment's own secant; inner tangents blend neighbouring slopes through Slope.
            float m0 = seg > 0 ? Slope(previous, secant) : 0f;
            float m1 = seg < n - 2 ? Slope(secant, next) : secant;
            // Cubic Hermite in u from 0 to 1, giving sunsetShares[seg] at u = 0 and
            // sunsetShares[seg + 1] at u = 1. For t = .5 with the defaults, seg is 1, u is 1 and
            // the result is .74.
            float u = (t - x0) / dx, u2 = u * u, u3 = u2 * u;
            return (2f * u3 - 3f * u2 + 1f) * sunsetShares[seg]
                + (u3 - 2f * u2 + u) * dx * m0
                + (-2f * u3 + 3f * u2) * sunsetShares[seg + 1]
                + (u3 - u2) * dx * m1;
        }

        // Moyenne harmonique : 0 aux changements de signe ou sur un palier, nulle part ailleurs.
        private static float Slope(float before, float after)
        {
            // A zero tangent wherever the slopes disagree in sign or one is flat keeps the curve
            // from overshooting a node. Otherwise it is the harmonic mean, which leans toward the
            // smaller slope: 2.78 and .75 give about 1.18.
            return before * after <= 0f ? 0f : 2f * before * after / (before + after);
        }
    }
}
