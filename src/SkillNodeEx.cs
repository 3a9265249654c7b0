using System;
using UnityEngine;

namespace Dradavio
{
    /// <summary>
    /// Node-tree rules (what may connect where, replace checks, recycle value) and the helpers
    /// effect nodes use to make buffs, areas and auras.
    /// </summary>
    public static class SkillNodeEx
    {
        /// <summary>
        /// Nodes a brain may hold (the brain itself not counted).
        /// </summary>
        public const int BrainNodeCapacity = 24;

        public static void CreateAndAddBuff(SkillNode node, int buffId, Actor target, Actor sender, float duration, int maxLayer, int layer)
        {
            var csv = CsvManager.Instance.GetCsvActorBuff(buffId);
            if (csv == null || target == null) return;
            var buff = ActorBuff.Create(csv);
            buff.CsvActorBuff = csv;
            buff.ReleaseNode = node;
            buff.Releaser = sender;
            buff.Owner = target;
            buff.Duration = duration;
            buff.MaxLayer = Math.Max(1, maxLayer);
            buff.Layer = Math.Min(buff.MaxLayer, layer);
            SingletonObj<BuffManager>.I.AddBuff(buff);
        }

        /// <summary>
        /// An area at pos (AreaEffect group "area_&lt;id&gt;", shaped by the node's area_shape) hitting the actors inside with the node's buff.
        /// </summary>
        public static AreaSkill CreateAreaskill(SkillNode node, Actor sender, Vector3 pos, int buffId, float duration, int areaEffectId, float range)
        {
            var skill = NewAreaSkill(node, sender, pos, buffId, duration, range);
            skill.AreaShape = node.CsvSkillNode.area_shape;
            SingletonObj<SkillManager>.I.AddAreaSkill(skill, "area_" + areaEffectId);
            return skill;
        }

        /// <summary>
        /// An aura is an area that follows trans (AreaEffect group "aura_&lt;id&gt;").
        /// </summary>
        public static AreaSkill CreateAureole(SkillNode node, Actor sender, Transform trans, int buffId, float duration, int auraId, float range)
        {
            var skill = NewAreaSkill(node, sender, trans.position, buffId, duration, range);
            skill.FollowTrans = trans;
            SingletonObj<SkillManager>.I.AddAreaSkill(skill, "aura_" + auraId);
            return skill;
        }

        static AreaSkill NewAreaSkill(SkillNode node, Actor sender, Vector3 pos, int buffId, float duration, float range)
        {
            var skill = new AreaSkill { ReleaseNode = node, Releaser = sender, Pos = pos, BuffId = buffId, DurationTime = duration };
            skill.SetRange(range);
            return skill;
        }

        /// <summary>
        /// Cells a recycle gives: the table's recycle_cell per node (the brain gives none).
        /// </summary>
        public static int RecycleCellNum(SkillNode node, Player player, bool includeChild)
        {
            if (node == null) return 0;
            if (!includeChild) return CellOf(node);
            int sum = 0;
            node.ForeachNodeFromParent(n => sum += CellOf(n), true);
            return sum;
        }

        static int CellOf(SkillNode n) => n is BrainNode || n.CsvSkillNode == null ? 0 : n.CsvSkillNode.recycle_cell;

        public static int CountNodes(SkillNode head)
        {
            int n = 0;
            head?.ForeachNodeFromParent(_ => n++, true);
            return n;
        }

        /// <summary>
        /// The brain takes triggers it can time (an interval), triggers take effects, effects take the
        /// triggers they can fire (at a position, on a transform or on actor events).
        /// </summary>
        public static bool InterfaceFits(SkillNode parent, SkillNode child)
        {
            if (child.SkillBigNodeType == SkillBigNodeType.Brain) return false;
            return parent.SkillBigNodeType switch
            {
                SkillBigNodeType.Brain => child.SkillBigNodeType == SkillBigNodeType.Trigger && child.GetInterval(parent.Player) > 0,
                SkillBigNodeType.Trigger => child.SkillBigNodeType == SkillBigNodeType.Effect,
                _ => child is IIntervalPosTrigger || child is IIntervalTransTrigger || child is IActorEventTrigger,
            };
        }

        /// <summary>
        /// Can child (a node, or a component head with its subtree) go into parent's slot?
        /// fromMap: child is already on the map and moves (it must not move into its own subtree,
        /// and on the same brain it is not counted again).
        /// </summary>
        public static ConnectCheck CanConnect(SkillNode parent, SkillNode child, int childIndex, bool fromMap = false)
        {
            if (parent == null || child == null || parent.IsEmpty() || child.IsEmpty()) return ConnectCheck.ErrorInterface;
            if (child.ParentNode == parent && !fromMap) return ConnectCheck.AlreadyConnected;
            if (IsParent(child, parent, true)) return ConnectCheck.AlreadyConnected;
            if (childIndex < 0 || childIndex >= parent.MaxChildNodeCount) return ConnectCheck.ErrorInterface;
            if (!parent.GetChildNode[childIndex].IsEmpty()) return ConnectCheck.ChildExisted;
            if (child.NodeType == parent.NodeType) return ConnectCheck.SameNodeType;
            if (!InterfaceFits(parent, child)) return ConnectCheck.ErrorInterface;
            var brain = parent.GetBrain();
            if (brain != null)
            {
                int add = fromMap && child.GetBrain() == brain ? 0 : CountNodes(child);
                if (CountNodes(brain) - 1 + add > BrainNodeCapacity) return ConnectCheck.ChildCountLimit;
            }
            return ConnectCheck.Success;
        }

        /// <summary>
        /// Can src (alone) take target's place? Children of target that src can't hold go to the
        /// inventory.
        /// </summary>
        public static ReplaceableCheck SkillNodeCanReplace(SkillNode src, SkillNode target)
        {
            if (!ReplaceFits(src, target)) return ReplaceableCheck.None;
            return ChildrenStay(src, target, false) ? ReplaceableCheck.TotallyReplaced : ReplaceableCheck.ReplacedToInventory;
        }

        /// <summary>
        /// The same for src with its whole subtree.
        /// </summary>
        public static ReplaceableCheck SkillNodeComponentCanReplace(SkillNode src, SkillNode target)
        {
            if (!ReplaceFits(src, target)) return ReplaceableCheck.None;
            if (IsParent(src, target, false) || IsParent(target, src, false)) return ReplaceableCheck.None;
            var brain = target.GetBrain();
            if (brain != null && src.GetBrain() != brain && CountNodes(brain) - 2 + CountNodes(src) > BrainNodeCapacity) return ReplaceableCheck.None;
            return ChildrenStay(src, target, true) ? ReplaceableCheck.TotallyReplaced : ReplaceableCheck.ReplacedToInventory;
        }

        static bool ReplaceFits(SkillNode src, SkillNode target)
        {
            if (src == null || target == null || src == target || src.IsEmpty() || target.IsEmpty()) return false;
            if (src is BrainNode || target is BrainNode || target.ParentNode == null) return false;
            return InterfaceFits(target.ParentNode, src);
        }

        /// <summary>
        /// Would every child of target find its slot free and fitting under src?
        /// </summary>
        static bool ChildrenStay(SkillNode src, SkillNode target, bool srcKeepsChildren)
        {
            foreach (var kid in target.GetChildNode)
            {
                if (kid.IsEmpty() || kid == src) continue;
                int i = kid.ChildIndex;
                if (i >= src.MaxChildNodeCount || !InterfaceFits(src, kid)) return false;
                if (srcKeepsChildren && !src.GetChildNode[i].IsEmpty()) return false;
            }
            return true;
        }

        /// <summary>
        /// Is parent an ancestor of child (or child itself when includeSelf)?
        /// </summary>
        public static bool IsParent(SkillNode parent, SkillNode child, bool includeSelf)
        {
            if (parent == null || child == null) return false;
            for (var n = includeSelf ? child : child.ParentNode; n != null; n = n.ParentNode)
            {
                if (n == parent) return true;
            }
            return false;
        }
    }
}
