/*
 * Stores a skill node, and optionally its subtree, in serializable form. CreateReserveByNode keeps
 * only one node's id, seed and level count, while CreateFromHead copies a whole tree and links
 * each record's children by slot. Foreach visits every record of such a tree, and Sync fixes the
 * field order of the binary form.
 */
using System;
using Swift;
using System.Collections.Generic;

namespace Dradavio
{
    public class SkillNodeSaveData : SerializableData
    {
        public int ID;
        public int Seed;
        /// <summary>
        /// Stays -1 unless set from a node.
        /// </summary>
        public int LevelCount = -1;
        public SkillNodeSaveData[] Children;

        public int Hash;
        public int damage_sum;
        public static SkillNodeSaveData CreateReserveByNode(SkillNode node)
        {
            return new SkillNodeSaveData()
            {
                ID = node.ID,
                Seed = node.RandomSeed,
                LevelCount = node.LevelCount,
            };
        }

        /// <summary>
        /// Works in two passes over the tree: the first creates one record per node in a map, and
        /// the second fills each Children array by slot index from that map. Each array therefore
        /// has MaxChildNodeCount entries, with null where a slot is empty. Hash is the node's
        /// GetHashCode at save time.
        /// </summary>
        public static SkillNodeSaveData CreateFromHead(SkillNode head)
        {
            Dictionary<SkillNode, SkillNodeSaveData> saveDic = new Dictionary<SkillNode, SkillNodeSaveData>();
            head.ForeachNodeFromParent(node =>
            {
                SkillNodeSaveData data = new SkillNodeSaveData()
                {
                    ID = node.ID,
                    Seed = node.RandomSeed,
                    LevelCount = node.LevelCount,

                    Hash = node.GetHashCode(),

                    damage_sum = node.LastWaveDamageSum,
                };
                saveDic[node] = data;
            }, true);

            head.ForeachNodeFromParent(node =>
            {
                var thisData = saveDic[node];
                thisData.Children = new SkillNodeSaveData[node.MaxChildNodeCount];
                var childNodes = node.GetChildNode;
                for (int i = 0; i < node.MaxChildNodeCount; i++)
                {
                    var n = childNodes[i];
                    if (!n.IsEmpty())
                    {
                        thisData.Children[i] = saveDic[n];
                    }
                }
            }, true);

            return saveDic[head];
        }


        /// <summary>
        /// Visits each node once, parents before children: for A with children B and C, where B has
        /// child D, the order is A, B, C, D. Recursive calls pass false because each child was
        /// already visited by its parent.
        /// </summary>
        public void Foreach(Action<SkillNodeSaveData> cb, bool includeSelf = true)
        {
            if (includeSelf)
            {
                cb(this);
            }
            foreach (var child in Children)
            {
                if (child != null)
                {
                    cb(child);
                }
            }
            foreach (var child in Children)
            {
                child?.Foreach(cb, false);
            }
        }

        /// <summary>
        /// insure the order
        /// </summary>
        protected override void Sync()
        {
            // Children sits between Seed and Hash in the binary form; reordering these calls
            // breaks existing data.
            BeginSync();
            SyncInt(ref ID);
            SyncInt(ref Seed);
            SyncArrayObj(ref Children);
            SyncInt(ref Hash);
            SyncInt(ref LevelCount);
            SyncInt(ref damage_sum);
            EndSync();
        }

        public override string ToString()
        {
            return $"ID:{ID} Seed:{Seed} LC:{LevelCount} Hash:{Hash}";
        }
    }
}
