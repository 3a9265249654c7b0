using System.Collections.Generic;

namespace Dradavio
{
    /// <summary>
    /// Every buff on every actor: adding (with its effect units on the owner's object and the timer of its
    /// node's interval triggers), stacking, ticking, running out and removal. SkillManager runs it.
    /// </summary>
    public class BuffManager : SingletonObj<BuffManager>
    {
        public List<ActorBuff> AllBuffs { get; } = new List<ActorBuff>();

        /// <summary>
        /// A buff of the same table row and releasing node stacks instead of adding a second one.
        /// </summary>
        public ActorBuff AddBuff(ActorBuff buff)
        {
            foreach (var b in buff.Owner.BuffList)
            {
                if (b.CsvActorBuff == buff.CsvActorBuff && b.ReleaseNode == buff.ReleaseNode)
                {
                    b.Stack(buff.Layer);
                    if (b.EffectCtrl != null) b.EffectCtrl.ActorBuffCount = b.Layer;
                    return b;
                }
            }
            buff.Attach = true;
            buff.TimeLeft = buff.Duration;
            buff.Owner.BuffList.Add(buff);
            AllBuffs.Add(buff);
            buff.OnAttach();
            // Every buff gets its controller (it shows no units when there is nothing to show), so the
            // timer of the node's interval triggers runs for hidden buffs too.
            var obj = MapSceneManager.CurMapScene?.GetActorObj(buff.Owner);
            if (obj != null)
            {
                var ctrl = ObjectPool<ActorEffectCtrl>.I.Get();
                ctrl.InitActorbuffWithOutPostion(buff, obj, buff.CsvActorBuff.buff_effect, obj.transform);
                ctrl.ActorBuffCount = buff.Layer;
                buff.EffectCtrl = ctrl;
                SingletonObj<SkillManager>.I.AddTimer<BuffWithTimeCount>(buff.ReleaseNode, buff.Releaser, ctrl);
            }
            return buff;
        }

        /// <summary>
        /// The buff comes off: its effect units play their death, OnRemoveActorBuff is raised.
        /// </summary>
        public void RemoveBuff(ActorBuff buff) => Detach(buff, false);

        private void Detach(ActorBuff buff, bool clear)
        {
            if (!AllBuffs.Remove(buff)) return;
            buff.Attach = false;
            buff.Owner.BuffList.Remove(buff);
            buff.OnDetach();
            var ctrl = buff.EffectCtrl;
            buff.EffectCtrl = null;
            if (ctrl != null && ctrl.ActorBuff == buff)
            {
                ctrl.ActorBuff = null;
                ctrl.Finsh(clear);
            }
            if (!clear) SingletonObj<EventHub>.I.NotifyRemoveActorBuff(buff);
        }

        /// <summary>
        /// Battle end: every buff comes off at once, without events.
        /// </summary>
        public void Clear()
        {
            foreach (var b in AllBuffs.ToArray())
            {
                Detach(b, true);
            }
        }

        /// <summary>
        /// Buffs of dead owners and buffs that ran out come off; units spawned since the last frame get the alpha.
        /// </summary>
        public void OnUpdate(float dt)
        {
            foreach (var b in AllBuffs.ToArray())
            {
                if (!b.Attach) continue;
                if (b.Owner.IsDead() || !b.OnUpdate(dt))
                {
                    RemoveBuff(b);
                }
                else if (b.EffectCtrl != null && b.EffectCtrl.ActorEffects.Count != b.shownUnits)
                {
                    b.shownUnits = b.EffectCtrl.ActorEffects.Count;
                    b.EffectCtrl.SetAlphaEffect();
                }
            }
        }

        public void SetAlphaEffect()
        {
            foreach (var b in AllBuffs)
            {
                if (b.EffectCtrl != null) b.EffectCtrl.SetAlphaEffect();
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
