/*
 * Holds the serialized tuning for everything after the last grain: how the receipt prints line by
 * line, the dawn wake-up shots, and the clock bands that pick greetings and night music. It
 * carries no logic of its own. EndingConfig keeps one instance in its after field, and its
 * Greeting and NightMusic methods read the hour bands below.
 */
using System;
using UnityEngine;

namespace VideUnDesert.Progression
{
    /// <summary>
    /// L'après : le reçu, puis l'aube.
    /// </summary>
    [Serializable]
    public sealed class AfterLook
    {
        public float blackBefore = 1.1f;
        public float paperIn = .9f;
        public float paperWidth = 860f;
        public float paperMargin = 62f;
        public float printHeight = 232f;
        public float lineSeconds = .09f;
        public float headSeconds = .3f;
        public float ruleSeconds = .22f;
        public float totalSeconds = .5f;
        public float noteSeconds = .3f;
        public float signSeconds = .4f;
        public float fastFactor = 5f;
        public float feedSharpness = 13f; // le papier suit le rouleau au vu des dents, sans retard
        public float stampSeconds = .16f;
        public float stampScale = 1.06f;
        public float readSeconds = .8f; // le temps de lever les yeux
        public float leaveSeconds = .9f;
        public float logoSeconds = .7f;
        public float logoAt = .4f; // dans l'imprimé, pas en attente après
        public float thanksAt = .5f;
        public float creditGap = .5f;
        public float autoClose = 26f;
        public float outSeconds = .8f;
        public float promptLift = 26f;
        public string paperCue = "recu";
        public string lineCue = "recu_ligne";
        public string totalCue = "vente";
        public string tearCue = "carte";
        // L'aube par le rail des rideaux, lent — un seul geste que le joueur regarde
        public float dawnHour = 6.25f;
        public float wakeBlack = 1.3f;
        public float musicOut = 4f;
        public float dawnJarFrom = .75f;
        public float dawnJarTo = .3f;
        public float dawnJarSeconds = 12f;
        public float peek = .42f; // le rideau à la main : l'aube par le trou
        public float peekSeconds = .55f;
        public float peekHold = .25f; // une fraction de seconde, pas un choix — l'eau pousse déjà
        public float blinkSeconds = .26f; // fermer puis rouvrir
        public float wideSeconds = .9f;
        public float lieHold = .7f;
        public float lieAmount = .74f; // mi-redressé
        public float standSeconds = 2.3f;
        public float wakeFov = 62f;
        public float talkFov = 56f;
        public float ahFov = 49f;
        public float ahFovAgain = 42f;
        public float panicFov = 74f;
        public float panicSeconds = .28f; // le recul à l'eau : déjà le ton de la crue
        public float ahLean = -7f;
        public float ahLeanAgain = -19f;
        public Vector3 ahLook = new Vector3(0f, 2.5f, .9f);
        public Vector3 ahLookAgain = new Vector3(0f, 3.6f, .2f);
        public float ahSeconds = .9f;
        public float ahGap = .55f;
        public float panicAt = .75f; // du cri à l'élan cuisse–tibia
        public float holdSeconds = 1.7f; // le bras encore ouvert : il a serré
        public float reliefSeconds = .5f; // les doigts lâchent un à un
        public float reliefWait = .45f;
        public float blessWait = .3f; // le visage reste à l'eau avant de se retourner
        public float walkAfter = .5f;
        public float freeAfter = 1.1f;
        public float sharpness = 5f;
        public float panicSharpness = 9f;
        public float panicShare = .5f;
        public float replayBlack = .25f;
        public float replayOpen = .8f;
        public float clockFade = .6f;
        public float splashDepth = .02f; // les premiers pas dans l'eau : à peine mouillé
        public string splashCue = "pas_eau";
        // Les bandes du salut de nuit : entre 21 h 30 et 06 h 00 il n'y a pas de bonjour
        public float morningFrom = 6f;
        public float afternoonFrom = 12f;
        public float eveningFrom = 18.5f;
        public float nightFrom = 21.5f;
        // La musique suit la nuit, pas l'après seul
        public float musicNightFrom = 19.9f;
        public float musicNightTo = 5.9f;
        public float musicFade = 6f;
    }
}
