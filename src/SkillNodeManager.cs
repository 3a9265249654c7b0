using System.Collections.Generic;

namespace Dradavio
{
    /// <summary>
    /// Workshop edits of the player's node trees and inventories. Every edit leaves a detached
    /// node's slot empty, keeps brain connections (and their hub events) right, and rechecks the
    /// brains afterwards.
    /// </summary>
    public class SkillNodeManager : SingletonObj<SkillNodeManager>
    {
        public ConnectCheck ConnectFromInventory(Player player, SkillNode parent, SkillNode child, int slotIndex) =>
            Connect(player, player.SkillNodeInventory, parent, child, slotIndex);

        public ConnectCheck ConnectFromComponentInventory(Player player, SkillNode parent, SkillNode child, int slotIndex) =>
            Connect(player, player.SkillNodeComponentInventory, parent, child, slotIndex);

        /// <summary>
        /// Takes child out of the inventory list it is in and attaches it to parent's slot.
        /// </summary>
        private ConnectCheck Connect(Player player, List<SkillNode> from, SkillNode parent, SkillNode child, int slotIndex)
        {
            var r = SkillNodeEx.CanConnect(parent, child, slotIndex);
            if (r != ConnectCheck.Success) return r;
            from.Remove(child);
            Attach(parent, child, slotIndex);
            AfterEdit(player);
            return r;
        }

        /// <summary>
        /// Moves one map node (its children go to the inventory).
        /// </summary>
        public ConnectCheck ChangeConnectFromMapSkillNodeToSlot(Player player, SkillNode node, EmptyNode slot)
        {
            return MoveToSlot(player, node, slot, false);
        }

        /// <summary>
        /// Moves a map node with its subtree.
        /// </summary>
        public ConnectCheck ChangeConnectFromMapNodeComponentToSlot(Player player, SkillNode node, EmptyNode slot)
        {
            return MoveToSlot(player, node, slot, true);
        }

        private ConnectCheck MoveToSlot(Player player, SkillNode node, EmptyNode slot, bool group)
        {
            var parent = slot.ParentNode;
            if (!group && SkillNodeEx.IsParent(node, parent, false)) return ConnectCheck.AlreadyConnected;
            var r = SkillNodeEx.CanConnect(parent, node, slot.ChildIndex, true);
            if (r != ConnectCheck.Success) return r;
            TakeOut(player, node, group);
            Attach(parent, node, slot.ChildIndex);
            AfterEdit(player);
            return r;
        }

        public bool ReplaceSkillNodeFromInventoryNode(Player player, SkillNode src, SkillNode target, out string failReason)
        {
            return Replace(player, src, target, false, out failReason);
        }

        public bool ReplaceSkillNodeFromInventoryComponentSet(Player player, SkillNode src, SkillNode target, out string failReason)
        {
            return Replace(player, src, target, true, out failReason);
        }

        public bool ReplaceSkillNodeFromMapSkillNode(Player player, SkillNode src, SkillNode target, out string failReason)
        {
            return Replace(player, src, target, false, out failReason);
        }

        public bool ReplaceSkillNodeFromMapNodeComponent(Player player, SkillNode src, SkillNode target, out string failReason)
        {
            return Replace(player, src, target, true, out failReason);
        }

        /// <summary>
        /// src (alone, or with its subtree when group) takes target's slot; target goes to the node
        /// inventory and its children move under src where they fit, else to the inventory.
        /// </summary>
        private bool Replace(Player player, SkillNode src, SkillNode target, bool group, out string failReason)
        {
            failReason = null;
            // A node can't take the place of a node under it; a group can't replace one above it either.
            if (SkillNodeEx.IsParent(src, target, false) || group && SkillNodeEx.IsParent(target, src, false))
            {
                failReason = "parentconflict";
                return false;
            }
            var check = group ? SkillNodeEx.SkillNodeComponentCanReplace(src, target) : SkillNodeEx.SkillNodeCanReplace(src, target);
            if (check == ReplaceableCheck.None)
            {
                var brain = target?.GetBrain();
                bool overCap = group && brain != null && src.GetBrain() != brain && SkillNodeEx.CountNodes(brain) - 2 + SkillNodeEx.CountNodes(src) > SkillNodeEx.BrainNodeCapacity;
                failReason = overCap ? "childcountlimit" : "notcompatible";
                return false;
            }
            TakeOut(player, src, group);
            var parent = target.ParentNode;
            int slot = target.ChildIndex;
            var kids = Children(target);
            foreach (var kid in kids)
            {
                target.DetachFromChildNode(kid);
            }
            parent.DetachFromChildNode(target);
            Attach(parent, src, slot);
            foreach (var kid in kids)
            {
                if (SkillNodeEx.CanConnect(src, kid, kid.ChildIndex) == ConnectCheck.Success) Attach(src, kid, kid.ChildIndex);
                else ToInventory(player, kid);
            }
            ToInventory(player, target);
            AfterEdit(player);
            return true;
        }

        /// <summary>
        /// includeInside: the node and every node under it go to the node inventory one by one;
        /// otherwise the node with its subtree goes to the component inventory as one entry.
        /// </summary>
        public void DisconnectSkillNode(Player player, SkillNode node, bool includeInside)
        {
            node.ParentNode?.DetachFromChildNode(node);
            if (includeInside) Flatten(player, node);
            else ToInventory(player, node);
            AfterEdit(player);
        }

        public void RecycleConnectedSkillNode(Player player, SkillNode node, bool includeChild)
        {
            int cells = SkillNodeEx.RecycleCellNum(node, player, includeChild);
            node.ParentNode?.DetachFromChildNode(node);
            if (!includeChild)
            {
                foreach (var kid in Children(node))
                {
                    node.DetachFromChildNode(kid);
                    ToInventory(player, kid);
                }
            }
            Forget(player, node);
            AddCells(player, cells);
            AfterEdit(player);
        }

        public void RecycleSkillNodeInInventory(Player player, SkillNode node)
        {
            int cells = SkillNodeEx.RecycleCellNum(node, player, false);
            player.SkillNodeInventory.Remove(node);
            Forget(player, node);
            AddCells(player, cells);
        }

        public void RecycleSkillNodeInComponentInventory(Player player, SkillNode node)
        {
            int cells = SkillNodeEx.RecycleCellNum(node, player, true);
            player.SkillNodeComponentInventory.Remove(node);
            Forget(player, node);
            AddCells(player, cells);
        }

        /// <summary>
        /// Breaks a component into single nodes in the node inventory.
        /// </summary>
        public void SplitNodeComponent(Player player, SkillNode node)
        {
            if (!player.SkillNodeComponentInventory.Remove(node)) return;
            Flatten(player, node);
        }

        private static void Attach(SkillNode parent, SkillNode child, int slot)
        {
            child.ChildIndex = slot;
            parent.AttachChildNode(child);
        }

        private static List<SkillNode> Children(SkillNode node)
        {
            var list = new List<SkillNode>();
            foreach (var c in node.GetChildNode)
            {
                if (!c.IsEmpty()) list.Add(c);
            }
            return list;
        }

        /// <summary>
        /// Takes node out of the inventories or off the map; alone, its children go to the inventory.
        /// </summary>
        private static void TakeOut(Player player, SkillNode node, bool group)
        {
            if (player.SkillNodeInventory.Remove(node) || player.SkillNodeComponentInventory.Remove(node)) return;
            if (!group)
            {
                foreach (var kid in Children(node))
                {
                    node.DetachFromChildNode(kid);
                    ToInventory(player, kid);
                }
            }
            node.ParentNode?.DetachFromChildNode(node);
        }

        /// <summary>
        /// A detached node goes to the node inventory, a detached subtree to the component inventory.
        /// </summary>
        private static void ToInventory(Player player, SkillNode node)
        {
            if (node.CurChildCount > 0)
            {
                player.SkillNodeComponentInventory.Add(node);
                player.NewComponentTip = true;
                SingletonObj<EventHub>.I.NotifyGetSkillNodeComponentInventory(node);
            }
            else
            {
                player.SkillNodeInventory.Add(node);
                SingletonObj<EventHub>.I.NotifyGetSkillNodeInventory(node);
            }
        }

        private static void Flatten(Player player, SkillNode head)
        {
            var nodes = new List<SkillNode>();
            head.ForeachNodeFromParent(nodes.Add, true);
            for (int i = nodes.Count - 1; i > 0; i--)
            {
                nodes[i].ParentNode.DetachFromChildNode(nodes[i]);
            }
            foreach (var n in nodes)
            {
                player.SkillNodeInventory.Add(n);
            }
            SingletonObj<EventHub>.I.NotifyGetSkillNodeInventory(head);
        }

        /// <summary>
        /// The node (and anything still under it) leaves the player.
        /// </summary>
        private static void Forget(Player player, SkillNode node)
        {
            node.ForeachNodeFromParent(n => player.AllSkillNodes.Remove(n), true);
        }

        private static void AddCells(Player player, int cells)
        {
            player.Cell += cells;
            SingletonObj<EventHub>.I.NotifyPlayerCellNumUpdated();
        }

        /// <summary>
        /// Rechecks every brain: over capacity paralyses it.
        /// </summary>
        public void AfterEdit(Player player)
        {
            foreach (var brain in player.Brains)
            {
                var reason = SkillNodeEx.CountNodes(brain) - 1 > SkillNodeEx.BrainNodeCapacity
                    ? BrainUnEffectReason.BrainNodeCapacityLimit : BrainUnEffectReason.NormalEffect;
                brain.UnEffectReasons.Clear();
                if (reason != BrainUnEffectReason.NormalEffect) brain.UnEffectReasons.Add(reason);
                if (reason == brain.UnEffectReason) continue;
                brain.UnEffectReason = reason;
                if (reason == BrainUnEffectReason.NormalEffect) SingletonObj<EventHub>.I.NotifyBrainReEffect(brain);
                else SingletonObj<EventHub>.I.NotifyBrainUnEffect(brain, reason);
            }
        }
    }
}
