/*
 * Base class for pooled timers that tie a spawned buff, bullet, area, actor or beam object back to
 * the skill node that reported it. Counts holds one pooled GameObjNodeCount for each interval node
 * added through AddInterNode. UpDate ticks them, and on expiry calls the subclass Trigger, which
 * passes reportNode, the interval node, sender and MonoObj (cast to its type) to the matching hub
 * notify. While taken from the pool the object listens for brain connect and disconnect events and
 * sets NeedUpDate when they touch its nodes. Releasing unsubscribes, returns the counters and
 * clears reportNode and sender.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dradavio
{


    public abstract class GameObjCount : IPoolItem
    {
        public abstract class Pool<T> : ObjectPool<T> where T : GameObjCount, new()
        {
            protected override T CreateNewOne()
            {
                return new T();
            }
        }

        //计时的通知节点
        public SkillNode reportNode;

        //发送者
        public Actor sender;

        //当前挂载对象
        public MonoBehaviour MonoObj;

        //通知脚本分离
        public bool NeedUpDate = false;

        public List<GameObjNodeCount> Counts = new List<GameObjNodeCount>();//记录循环事件的计时器
        public abstract void Trigger(SkillNode intervalNode);
        public void UpDate(float dt)
        {
            foreach (var entry in Counts)
            {
                // The interval is read fresh on each tick with sender, so buffs that change it
                // take effect on the next frame.
                var interval = entry.intervalNode.GetInterval(sender);
                if (entry.interval != interval)
                {
                    // Rescales the remaining time to keep the same fraction of the cycle, e.g. 1s
                    // left of 4s becomes 0.5s left of 2s. A zero old interval has no fraction: a
                    // full new interval starts.
                    entry.Count = entry.interval == 0 ? interval : entry.Count / entry.interval * interval;
                    entry.interval = interval;
                }
                entry.Count -= dt;
                if (entry.Count <= 0)
                {
                    // The count restarts at a full interval and any overshoot is dropped, so each
                    // node fires at most once per tick.
                    entry.Count = interval;
                    entry.interval = interval;
                    Trigger(entry.intervalNode);
                }
            }
        }
        /// <summary>
        /// The first Trigger comes one full interval after adding. Adding the same node twice gives
        /// it two separate counters.
        /// </summary>
        public void AddInterNode(SkillNode node)
        {
            var cnt = ObjectPool<GameObjNodeCount>.I.Get();
            cnt.intervalNode = node;
            var interval = node.GetInterval(sender);
            cnt.Count = interval;
            cnt.interval = interval;
            Counts.Add(cnt);
        }
        /// <summary>
        /// Each counter goes back to the pool before it leaves the list, always taking index 0
        /// until the list is empty.
        /// </summary>
        public void ClearCount()
        {
            while (Counts.Count > 0)
            {
                var cnt = Counts[0];
                ObjectPool<GameObjNodeCount>.I.Release(cnt);
                Counts.Remove(cnt);
            }

        }

        /// <summary>
        /// Only sets the flag when one of the counters uses the detached node. The counters
        /// themselves stay as they are.
        /// </summary>
        private void OnDisconnectFromBrain(Actor arg1, SkillNode node, BrainNode brainNode)
        {
            // 挂载的节点会脱离brain
            foreach (var item in Counts)
            {
                if (item.intervalNode == node)
                {
                    NeedUpDate = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Sets the flag when the connected node's parent is the node this timer reports to.
        /// </summary>
        private void OnConnectToBrain(Actor arg1, SkillNode node)
        {
            // 挂载的父节点会连接brain
            if (node.ParentNode == reportNode)
            {
                NeedUpDate = true;
            }
        }

        //缓存状态
        private bool released = true;

        /// <summary>
        /// released starts true, so the first Get passes quietly. A second Get without a Release in
        /// between logs an error but still subscribes again.
        /// </summary>
        public void OnGet()
        {
            if (!released) Debug.LogError("not released");
            released = false;
            SingletonObj<EventHub>.I.OnConnectToBrain += OnConnectToBrain;
            SingletonObj<EventHub>.I.OnDisconnectFromBrain += OnDisconnectFromBrain;

        }

        /// <summary>
        /// A second Release logs an error and still runs the cleanup.
        /// </summary>
        public void OnRelease()
        {
            if (released) Debug.LogError("released");
            released = true;
            SingletonObj<EventHub>.I.OnConnectToBrain -= OnConnectToBrain;
            SingletonObj<EventHub>.I.OnDisconnectFromBrain -= OnDisconnectFromBrain;
            reportNode = null;
            ClearCount();
            sender = null;
        }

        /// <summary>
        /// Sends a base-typed instance back to the pool of its concrete type. An unknown subclass
        /// is only logged and is not pooled.
        /// </summary>
        public static void Release(GameObjCount c)
        {
            switch (c)
            {
                case BuffWithTimeCount buff: ObjectPool<BuffWithTimeCount>.I.Release(buff); break;
                case BulletWithTimeCount bullet: ObjectPool<BulletWithTimeCount>.I.Release(bullet); break;
                case AreaWithTimeCount area: ObjectPool<AreaWithTimeCount>.I.Release(area); break;
                case ActorWithTimeCount actor: ObjectPool<ActorWithTimeCount>.I.Release(actor); break;
                case BeamWithTimeCount beam: ObjectPool<BeamWithTimeCount>.I.Release(beam); break;
                default: Debug.LogError($"trying to release unknown type GameObjCount:{c.GetType()}"); break;
            }
        }
    }
    //buff挂载的节点
    public class BuffWithTimeCount : GameObjCount
    {
        public class Pool : GameObjCount.Pool<BuffWithTimeCount> { }
        public override void Trigger(SkillNode intervalNode)
        {
            //buff计时节点通知触发scene修改properties属性
            SingletonObj<EventHub>.I.NotifyOnGameobjectReportBuff(reportNode, intervalNode, sender, MonoObj as ActorEffectCtrl);
        }
    }

    //子弹的计时器
    public class BulletWithTimeCount : GameObjCount
    {
        public class Pool : GameObjCount.Pool<BulletWithTimeCount> { }
        public override void Trigger(SkillNode intervalNode)
        {
            SingletonObj<EventHub>.I.NotifyOnGameobjectReportBullet(reportNode, intervalNode, sender, MonoObj as BulletObj);
        }
    }

    //范围的计数器
    public class AreaWithTimeCount : GameObjCount
    {
        public class Pool : GameObjCount.Pool<AreaWithTimeCount> { }
        public override void Trigger(SkillNode intervalNode)
        {
            SingletonObj<EventHub>.I.NotifyOnGameobjectReportArea(reportNode, intervalNode, sender, MonoObj as AreaEffect);
        }
    }

    //actor计数器
    public class ActorWithTimeCount : GameObjCount
    {
        public class Pool : GameObjCount.Pool<ActorWithTimeCount> { }
        public override void Trigger(SkillNode intervalNode)
        {
            // Actor and beam timers notify only while a map scene exists. Otherwise the tick
            // passes silently.
            if (MapSceneManager.CurMapScene != null)
                SingletonObj<EventHub>.I.NotifyOnGameobjectReportActor(reportNode, intervalNode, sender, MonoObj as ActorObj);
        }
    }
    //光束计数器
    public class BeamWithTimeCount : GameObjCount
    {
        public class Pool : GameObjCount.Pool<BeamWithTimeCount> { }
        public override void Trigger(SkillNode intervalNode)
        {
            if (MapSceneManager.CurMapScene != null)
            {
                SingletonObj<EventHub>.I.NotifyOnGameobjectReportBeam(reportNode, intervalNode, sender, MonoObj as BeamObj);
            }
        }
    }
}
