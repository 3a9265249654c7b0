/*
 * Keeps a countdown for each child node that has a positive interval, each held in a pooled
 * NodeCount. UpDate ticks the countdowns by frame time. When one expires it resets it to the
 * child's current interval and fires the child's no-actor trigger with Player. A child attached
 * with an interval of zero or less gets no entry and is never fired from here. Detaching a child
 * returns its counter to the pool.
 */
using System.Collections.Generic;

namespace Dradavio
{
    //脑部神经元
    /// <summary>
    /// Root node: keeps a countdown for each child with a positive interval and fires its
    /// no-actor trigger when it expires.
    /// </summary>
    public class BrainNode : SkillNode, IUpdateNode
    {
        public BrainUnEffectReason UnEffectReason;//当前未生效原因
        Dictionary<SkillNode, NodeCount> CountDic = new Dictionary<SkillNode, NodeCount>();
        public List<BrainUnEffectReason> UnEffectReasons = new List<BrainUnEffectReason>();
        public BrainNode()
        {
            IsConnectWithBrain = true;
        }
        public override void AttachChildNode(SkillNode child)
        {
            base.AttachChildNode(child);
            // The interval is read once, at attach time. A child whose interval is 0 then is never
            // counted, even if its interval becomes positive later.
            if (child.GetInterval(Player) > 0)
            {
                // The countdown starts full, so the first trigger comes after one whole interval
                // rather than at once.
                CountDic[child] = ObjectPool<NodeCount>.I.Get();
                var interval = child.GetInterval(Player);
                CountDic[child].Count = interval;
                CountDic[child].interval = interval;
            }
        }
        public override void DetachFromChildNode(SkillNode child)
        {
            base.DetachFromChildNode(child);
            if (CountDic.TryGetValue(child, out var count))
            {
                ObjectPool<NodeCount>.I.Release(count);
            }
            CountDic.Remove(child);
        }
        public void UpDate(float deltaTime)
        {
            if (Player == null || Player.IsDead()) return;
            foreach (var pair in CountDic)
            {
                //技能间隔时间等属性进行修改
                var interval = pair.Key.GetInterval(Player);
                if (pair.Value.interval != interval)
                {
                    // Keeps the same fraction of the cycle when the interval changes. For example,
                    // 1s left of 4s becomes 0.5s left of 2s.
                    pair.Value.Count = pair.Value.Count / pair.Value.interval * interval;
                    pair.Value.interval = interval;
                }
                pair.Value.Count -= deltaTime;
                if (pair.Value.Count <= 0)
                {
                    // Any overshoot is dropped: with interval 2 and a count of -0.1, the next
                    // count is 2. Each child therefore fires at most once per tick, however long
                    // the frame.
                    pair.Value.Count = interval;
                    pair.Value.interval = interval;
                    if (pair.Key is INoActorTrigger trigger)
                    {
                        trigger.Trigger(Player);
                    }
                }
            }
        }
        /// <summary>
        /// Restarts every countdown at the child's current interval without firing anything. Does
        /// nothing while Player is missing or dead.
        /// </summary>
        public void ClearCount()
        {
            if (Player == null || Player.IsDead()) return;
            foreach (var pair in CountDic)
            {
                var interval = pair.Key.GetInterval(Player);
                pair.Value.Count = interval;
                pair.Value.interval = interval;
            }
        }
    }
    /// <summary>
    /// A pooled timer entry. OnGet zeroes both fields, so the attach code must fill them in.
    /// </summary>
    public class NodeCount : IPoolItem
    {
        public class Pool : ObjectPool<NodeCount>
        {
            protected override NodeCount CreateNewOne()
            {
                return new NodeCount();
            }
        }
        public float Count;//当前计时计数器
        public float interval;//记录间隔
        public void OnGet()
        {
            Count = 0;
            interval = 0;
        }

        public void OnRelease()
        {
        }
    }
}
