/*
 * One named stage of the day's appearance, serialized inline in DayCycleConfig's looks array. Each
 * stage carries an hour and strengths for the dusk and opposite glows. It then sets night values,
 * direct light, ambient colours, fog, sky and cloud colours, the drawn sun disc with its glow and
 * corona, and finishing touches. It holds values only.
 */
using System;
using UnityEngine;

namespace VideUnDesert.Progression
{
    [Serializable]
    public sealed class DayLook
    {
        public string name;
        public float hour;
        public float duskStrength;
        public float antiStrength;

        [Header("Nuit")]
        public float stars;
        public float moon;
        public float duskGrade;
        public float nightGrade;

        [Header("Lumière directe")]
        public Color lightColor = Color.white;
        public float lightIntensity = 1.0f;
        public float shadowStrength = 0.9f;

        [Header("Ambiance")]
        public Color ambientSky = Color.grey;
        public Color ambientEquator = Color.grey;
        public Color ambientGround = Color.grey;

        [Header("Brume")]
        public Color horizon = Color.grey;
        public float fogDensity = 0.0032f;

        [Header("Ciel")]
        public float photo = 1f;
        public Color skyTop = Color.blue;
        public Color skyMid = Color.blue;
        public Color duskGlow = Color.black;
        public Color antiGlow = Color.black;
        public Color cloudColor = Color.white;
        public Color cloudShade = Color.grey;
        public Color cloudRim = Color.black;
        public float cloudOpacity = 1f;
        public float skyExposure = 1.2f;

        [Header("Soleil dessiné")]
        public Color discColor = Color.white;
        public float discIntensity = 60f;
        public float discSize = 0.011f;
        public float glowIntensity = 0.12f;
        public float glowWidth = 0.22f;
        public float coronaIntensity = 1.2f;
        public float coronaWidth = 0.022f;

        [Header("Finitions")]
        public float flare = 1f;
        public float heatHaze = 1f;
    }
}
