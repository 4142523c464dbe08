/*
 * Editor-created asset for one container the player can buy. It holds an id, display text, a tier,
 * a capacity in liters, a price and an icon, and has no behaviour of its own.
 */
using UnityEngine;

namespace VideUnDesert.Progression
{
    [CreateAssetMenu(menuName = "Vide un désert/Contenant", fileName = "Container")]
    public sealed class ContainerDefinition : ScriptableObject
    {
        public string id;
        public string displayName;
        [TextArea] public string description;
        public int tier;
        public float capacityLiters;
        public double price;
        public Sprite icon;
    }
}
