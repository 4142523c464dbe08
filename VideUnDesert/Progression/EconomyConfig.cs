/*
 * Starting economy settings: total grains to clear, sous earned per grain, battery duration and
 * idle recharge, the grain rate of picking, and the ids of the tool and container the player
 * starts with.
 */
using UnityEngine;

namespace VideUnDesert.Progression
{
    [CreateAssetMenu(menuName = "Vide un désert/Économie", fileName = "EconomyConfig")]
    public sealed class EconomyConfig : ScriptableObject
    {
        public double totalGrains = 8e12;
        public double sousPerGrain = 1d;
        public float batterySeconds = 30f;
        public float batteryIdleRechargePerSecond = 0.02f;
        public double pickGrainsPerSecond = 2d;
        public string startingToolId = "pince";
        public string startingContainerId = "gobelet";
    }
}
