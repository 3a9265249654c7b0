using System;
using System.Collections.Generic;
using AnimationDradavio;
using Swift;
using UnityEngine;

namespace Dradavio
{
    /// <summary>
    /// Base of every skill node: one row of the skill-node table plus its place in a node tree.
    /// Each child slot always holds a node; an unused slot holds that slot's EmptyNode.
    /// </summary>
    public class SkillNode
    {
        public int ID { get; set; }
        public int RandomSeed { get; set; }
        public int LevelCount { get; set; }
        public int LastWaveDamageSum { get; set; }
        public CsvSkillNode CsvSkillNode { get; private set; }
        public EnumNodeType NodeType { get; protected set; }
        public SkillNode ParentNode { get; protected set; }
        /// <summary>
        /// Slot index in the parent (kept after a detach, so the node can go back to the same slot).
        /// </summary>
        public int ChildIndex { get; set; }
        public Player Player { get; set; }
        public bool IsConnectWithBrain { get; set; }
        /// <summary>
        /// True outside a battle (StartEffect clears it, EndEffect sets it).
        /// </summary>
        public bool BattleEnd { get; set; } = true;

        /// <summary>
        /// Rolled stats (SetCsvData_Internal).
        /// </summary>
        public float Interval;
        public float RangeValue;
        public float Duration { get; protected set; }
        public float Damage;

        private SkillNode[] childNodes = Array.Empty<SkillNode>();
        private EmptyNode[] emptySlots = Array.Empty<EmptyNode>();

        public SkillNode[] GetChildNode => childNodes;
        public int MaxChildNodeCount => childNodes.Length;
        public int CurChildCount
        {
            get
            {
                int n = 0;
                foreach (var c in childNodes)
                {
                    if (!c.IsEmpty()) n++;
                }
                return n;
            }
        }

        public SkillBigNodeType SkillBigNodeType => NodeType switch
        {
            EnumNodeType.Brain => SkillBigNodeType.Brain,
            EnumNodeType.Trigger or EnumNodeType.DiffuseTrigger or EnumNodeType.Aura or EnumNodeType.EventTrigger => SkillBigNodeType.Trigger,
            _ => SkillBigNodeType.Effect,
        };

        /// <summary>
        /// Relative damage of what this node fires (effect alpha uses the trigger's value).
        /// </summary>
        public float DamageEffectcale
        {
            get
            {
                float d = Damage;
                foreach (var c in childNodes)
                {
                    if (!c.IsEmpty()) d += c.Damage;
                }
                return d * Math.Max(0f, ParameterCal.GetSkillNodeAttenuation(this, Player) + 1f);
            }
        }

        public virtual bool IsEmpty() => false;

        public void SetCsvData(CsvSkillNode csv, SRandom srand)
        {
            CsvSkillNode = csv;
            NodeType = (EnumNodeType)csv.node_type;
            SetSlotCount(csv.child_count);
            SetCsvData_Internal(csv, srand);
        }

        protected virtual void SetCsvData_Internal(CsvSkillNode csv, SRandom srand)
        {
            // The seed spreads damage by +-roll; each level-up adds 10%.
            Interval = csv.interval;
            RangeValue = csv.range;
            Duration = csv.duration;
            Damage = csv.damage * (1f + 0.1f * Math.Max(0, LevelCount)) * srand.NextFloat(1f - csv.roll, 1f + csv.roll);
        }

        protected void SetSlotCount(int count)
        {
            count = Math.Max(0, count);
            childNodes = new SkillNode[count];
            emptySlots = new EmptyNode[count];
            for (int i = 0; i < count; i++)
            {
                childNodes[i] = emptySlots[i] = new EmptyNode(this, i);
            }
        }

        public virtual float GetInterval(Actor actor) => Interval;

        public virtual float Range(Actor actor) => RangeValue;

        /// <summary>
        /// Puts child into slot child.ChildIndex (or the first free slot when that one is taken).
        /// </summary>
        public virtual void AttachChildNode(SkillNode child)
        {
            int idx = child.ChildIndex;
            if (idx < 0 || idx >= childNodes.Length || !childNodes[idx].IsEmpty())
            {
                idx = Array.FindIndex(childNodes, c => c.IsEmpty());
                if (idx < 0) throw new InvalidOperationException($"no free slot in node {ID}");
            }
            child.ParentNode?.DetachFromChildNode(child);
            childNodes[idx] = child;
            child.ParentNode = this;
            child.ChildIndex = idx;
            if (!IsConnectWithBrain) return;
            child.ForeachNodeFromParent(n =>
            {
                n.IsConnectWithBrain = true;
                n.Player = Player;
                // A node moved within the brains in battle shows its organ again.
                if (!n.BattleEnd) n.ShowOrgan();
                SingletonObj<EventHub>.I.NotifyConnectToBrain(Player, n);
            }, true);
        }

        /// <summary>
        /// Empties child's slot; a subtree that was on a brain raises a disconnect for each node.
        /// </summary>
        public virtual void DetachFromChildNode(SkillNode child)
        {
            int idx = Array.IndexOf(childNodes, child);
            if (idx < 0) return;
            childNodes[idx] = emptySlots[idx];
            child.ParentNode = null;
            if (!child.IsConnectWithBrain) return;
            var brain = GetBrain();
            child.ForeachNodeFromParent(n =>
            {
                n.IsConnectWithBrain = false;
                n.HideOrgan();
                SingletonObj<EventHub>.I.NotifyDisconnectFromBrain(Player, n, brain);
            }, true);
        }

        public BrainNode GetBrain()
        {
            var n = this;
            while (n.ParentNode != null) n = n.ParentNode;
            return n as BrainNode;
        }

        /// <summary>
        /// Parents before children; EmptyNodes are skipped.
        /// </summary>
        public void ForeachNodeFromParent(Action<SkillNode> cb, bool includeSelf)
        {
            if (includeSelf) cb(this);
            foreach (var c in childNodes)
            {
                if (!c.IsEmpty()) c.ForeachNodeFromParent(cb, true);
            }
        }

        /// <summary>
        /// Direct children implementing T (trigger or effect interfaces).
        /// </summary>
        protected IEnumerable<T> GetTrigggerChildNodes<T>()
        {
            foreach (var c in childNodes)
            {
                if (c is T t) yield return t;
            }
        }

        /// <summary>
        /// Layout of the subtree: index = depth (x), y = row; each leaf or slot takes one row and a
        /// parent sits in the middle of its children. The head is at y 0.
        /// </summary>
        public List<(SkillNode node, float x, float y)>[] CalculateSkillMap()
        {
            var rows = new List<List<(SkillNode node, float x, float y)>>();
            float next = 0;
            Place(this, 0, ref next, rows);
            float y0 = rows[0][0].y;
            var result = new List<(SkillNode node, float x, float y)>[rows.Count];
            for (int i = 0; i < rows.Count; i++)
            {
                result[i] = rows[i].ConvertAll(d => (d.node, d.x, d.y - y0));
            }
            return result;
        }

        private static float Place(SkillNode n, int depth, ref float next, List<List<(SkillNode node, float x, float y)>> rows)
        {
            if (rows.Count <= depth) rows.Add(new List<(SkillNode node, float x, float y)>());
            int at = rows[depth].Count;
            rows[depth].Add((n, depth, 0));
            float y;
            if (n.childNodes.Length == 0)
            {
                y = next;
                next += 1;
            }
            else
            {
                float first = Place(n.childNodes[0], depth + 1, ref next, rows);
                float last = first;
                for (int i = 1; i < n.childNodes.Length; i++)
                {
                    last = Place(n.childNodes[i], depth + 1, ref next, rows);
                }
                y = (first + last) / 2;
            }
            rows[depth][at] = (n, depth, y);
            return y;
        }

        /// <summary>
        /// Battle start / end hooks (effect nodes subscribe to the hub here).
        /// </summary>
        public virtual void StartEffect()
        {
            BattleEnd = false;
            ShowOrgan();
        }

        public virtual void EndEffect()
        {
            BattleEnd = true;
            HideOrgan();
        }

        /// <summary>
        /// The organ a node on the brain shows on its player's view in battle (its row's organ; a summon node's
        /// organ is its summon instead).
        /// </summary>
        private OrganObj organ;

        private void ShowOrgan()
        {
            var csv = CsvManager.Instance.GetCsvSkillNodeEffect(CsvSkillNode.organ);
            var owner = MapSceneManager.CurMapScene == null ? null : MapSceneManager.CurMapScene.GetActorObj(Player);
            var mount = owner == null ? null : owner.transform.Find("Organs");
            var ani = owner == null ? null : owner.GetComponentInChildren<Animator>();
            if (csv == null || mount == null || ani == null || !IsConnectWithBrain || this is SummonEffectNode) return;
            HideOrgan();
            organ = AssetManager.LoadPrefab<OrganObj>("Organ/" + csv.prefab, true, mount);
            organ.Init(ani, Player, this, csv);
            organ.AdjustLayer(AnimationDirection.Front);
            organ.SyncAni(null, false, Vector3.up, owner.transform.position);
        }

        private void HideOrgan()
        {
            if (organ != null) organ.End();
            organ = null;
        }

        public override string ToString() => $"{GetType().Name}({ID})";
    }
}
