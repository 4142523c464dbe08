/*
 * Holds the research tree and buys nodes from it with shards. A node's status is checked in a
 * fixed order: already owned, then Marcel level, then parent. Only an Available node the player
 * can pay for is buyable. Buying subtracts the cost, records the id in the state, invalidates the
 * bonus cache, announces the change and raises Bought.
 */
using System;
using UnityEngine;

namespace VideUnDesert.Progression
{
    // Medallion progress and acquired technologies.

    // A research node the player can buy. Which branch it belongs to is carried by the node, so the
    // tab adds a branch by being asked for one, not by growing a switch.
    [Serializable]
    public sealed class ResearchNode
    {
        /// <summary>
        /// What the state's research list stores; Find and parent links match it by exact string.
        /// </summary>
        public string id;
        public string title;
        [TextArea] public string description;
        public string effect;          // what it does, as text, for the node itself

        // Which shelf of the tree it hangs on, and where on it.
        public int branch;
        public int row;

        public int cost;
        // Another node, which has to be bought first. Empty: the shelf's entry node.
        public string parent;
        // The stat it raises, and by how much.
        public Stat stat;
        public float amount;

        // Overrides the branch icon on this node alone. Null: the branch's icon.
        public Sprite icon;

        // The Marcel level needed before it can be bought.
        public int level = 2;
    }

    [CreateAssetMenu(menuName = "Vide un désert/Recherche", fileName = "ResearchConfig")]
    public sealed class ResearchConfig : ScriptableObject
    {
        // One name per branch.
        public string[] branches;
        // One mark per branch.
        public Sprite[] branchIcons;
        // One shade per branch.
        public Color[] branchColors;
        public ResearchNode[] nodes;

        /// <summary>
        /// Linear search. It returns null for a null node array, an empty id or an unknown id.
        /// </summary>
        public ResearchNode Find(string id)
        {
            if (nodes == null || string.IsNullOrEmpty(id))
                return null;
            for (int i = 0; i < nodes.Length; i++)
                if (nodes[i].id == id)
                    return nodes[i];
            return null;
        }
    }

    public static class Research
    {
        public static event Action<ResearchNode> Bought;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void ResetStatics()
        {
            Bought = null;
        }

        public static ResearchStatus Status(ResearchNode node)
        {
            var state = Game.State;
            // Ownership is checked first, so a bought node stays Owned whatever the level.
            if (state.research.Contains(node.id))
                return ResearchStatus.Owned;
            // Level comes before the parent, so a node that lacks both reports NeedsLevel.
            if (state.marcelLevel < node.level)
                return ResearchStatus.NeedsLevel;
            if (!string.IsNullOrEmpty(node.parent) && !state.research.Contains(node.parent))
                return ResearchStatus.NeedsParent;
            return ResearchStatus.Available;
        }

        public static bool CanBuy(ResearchNode node)
        {
            // A null node is never buyable, and the cost is compared against the current shards.
            return node != null && Status(node) == ResearchStatus.Available && Game.State.eclats >= node.cost;
        }

        /// <summary>
        /// True as soon as any node in the tree can be bought right now.
        /// </summary>
        public static bool AnyAffordable()
        {
            var tree = Game.Config.research;
            if (tree == null || tree.nodes == null)
                return false;
            for (int i = 0; i < tree.nodes.Length; i++)
                if (CanBuy(tree.nodes[i]))
                    return true;
            return false;
        }

        public static bool Buy(ResearchNode node)
        {
            if (!CanBuy(node))
                return false;
            var state = Game.State;
            state.eclats -= node.cost;
            state.research.Add(node.id);
            // Called after the id is added, so the bonus cache is rebuilt with the new node
            // counted.
            Bonus.Invalidate();
            state.NotifyChanged();
            Bought?.Invoke(node);
            return true;
        }
    }
}
