using UnityEngine;

namespace Dradavio
{
    /// <summary>
    /// Fires its effect children on an interval: under a brain from the brain's timer (Trigger), under an
    /// effect node from the timer of the object that node made (a buff, area or beam: TriggerWithPos/Trans).
    /// </summary>
    public class IntervalTriggerNode : SkillNode, INoActorTrigger, IIntervalPosTrigger, IIntervalTransTrigger
    {
        public void Trigger(Actor sender)
        {
            if (BattleEnd) return;
            foreach (var e in GetTrigggerChildNodes<INoActorEffect>())
            {
                e.Effect(sender);
            }
        }

        /// <summary>
        /// A report from a timed object reaches each child once: a position report the children that take only a
        /// position, a transform report the children that take a transform.
        /// </summary>
        public virtual void TriggerWithPos(Actor sender, Vector3 pos)
        {
            if (BattleEnd) return;
            foreach (var c in GetChildNode)
            {
                if (c is IEffectWithPos e && !(c is IEffectWithTrans)) e.Effect(sender, pos);
            }
        }

        public void TriggerWithTrans(Actor sender, Transform trans)
        {
            if (BattleEnd || trans == null) return;
            foreach (var e in GetTrigggerChildNodes<IEffectWithTrans>())
            {
                e.Effect(sender, trans);
            }
        }
    }
}
