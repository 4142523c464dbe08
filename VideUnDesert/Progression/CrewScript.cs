/*
 * Editor asset holding the diggers' spoken lines, one string array per situation. It also holds
 * the numbers that govern when they speak: reach and view angle, delays and gaps between lines,
 * quiet time, greeting frequency and chance, special-line chance, machine range, and how long a
 * speech bubble lasts as a base plus a per-letter figure.
 */
using UnityEngine;

namespace VideUnDesert.Progression
{
    [CreateAssetMenu(menuName = "Vide un désert/Répliques de l'équipe",
        fileName = "CrewScript")]
    public sealed class CrewScript : ScriptableObject
    {
        /// <summary>Short salutes, said to you when you walk up to one of them.</summary>
        public string[] hello;
        /// <summary>Usually said when you stop one digging.</summary>
        public string[] dig;
        /// <summary>And when you stop one who is carrying a load off somewhere.</summary>
        public string[] carry;
        /// <summary>And when you stop one walking back empty-handed.</summary>
        public string[] back;
        public string[] dump;
        public string[] wait;
        public string[] machine;
        public string[] vacuum;
        public string[] arrive;

        public float talkRange = 7.5f;
        public float viewAngle = 44f;

        public float firstDelay = 0.35f;
        public float minGap = 1.8f;
        public float maxGap = 3.6f;

        public float workerQuiet = 11f;

        public float helloEvery = 50f;
        public float helloChance = 0.7f;

        public float specialChance = 0.4f;

        public float machineRange = 13f;

        public float bubbleSeconds = 1.5f;
        public float bubbleSecondsPerLetter = 0.045f;
    }
}
