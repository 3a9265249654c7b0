using System.Collections.Generic;

namespace Dradavio
{
    // Every buff on every actor: adding, stacking, running out and removal.
    public class BuffManager : SingletonObj<BuffManager>
    {
        public List<ActorBuff> AllBuffs { get; } = new List<ActorBuff>();

        // A buff of the same table row and releasing node stacks instead of adding a second one.
        public ActorBuff AddBuff(ActorBuff buff)
        {
            foreach (var b in buff.Owner.BuffList)
            {
                if (b.CsvActorBuff == buff.CsvActorBuff && b.ReleaseNode == buff.ReleaseNode)
                {
                    b.Stack(buff.Layer);
                    return b;
                }
            }
            buff.Attach = true;
            buff.TimeLeft = buff.Duration;
            buff.Owner.BuffList.Add(buff);
            AllBuffs.Add(buff);
            return buff;
        }

        public void RemoveBuff(ActorBuff buff)
        {
            if (!AllBuffs.Remove(buff)) return;
            buff.Attach = false;
            buff.Owner.BuffList.Remove(buff);
            SingletonObj<EventHub>.I.NotifyRemoveActorBuff(buff);
        }

        public void OnUpdate(float dt)
        {
            foreach (var b in AllBuffs.ToArray())
            {
                if (!b.OnUpdate(dt) || b.Owner.IsDead()) RemoveBuff(b);
            }
        }

        public bool CheckActorBuffExit<T>(Actor actor, out T buff) where T : ActorBuff
        {
            foreach (var b in actor.BuffList)
            {
                if (b is T t)
                {
                    buff = t;
                    return true;
                }
            }
            buff = null;
            return false;
        }
    }
}
